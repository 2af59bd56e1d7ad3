/*
 * Base class for game components: gives static access to the GamePlayMenu instance and default
 * Init and Deinit that return null.
 */
using System.Collections;
using UnityEngine;

public class BingoGameComponentBase : MonoBehaviour 
{
	public	static	 GamePlayMenu	gamePlayMenu {
		get {
			return GamePlayMenu.GetInstance();
		}
	}

	public virtual IEnumerator Init()
	{
		return null;
	}

	public virtual IEnumerator Deinit()
	{
		return null;
	}
}
