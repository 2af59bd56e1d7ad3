/*
 * Destroys every object in ObjectsToDelete during Awake; one second after Start, it moves each
 * object in ObjectsToDisable to local position (999,999,999) and deactivates it along with its
 * children. Null entries in either array are skipped.
 */
using UnityEngine;
using System.Collections;

public class DisableOnStart : MonoBehaviour
{
	public GameObject[]	ObjectsToDisable;
	public GameObject[]	ObjectsToDelete;
	
	protected void Awake()
	{
		DeleteObjects();
	}

	// Use this for initialization
	public IEnumerator Start()
	{
				
		yield return new WaitForSeconds(1f);
		Vector3	vInfinite = new Vector3(999, 999, 999);
		foreach (GameObject go in ObjectsToDisable) {
			if (go) {
				go.transform.localPosition = vInfinite;
				if(go.active)
				{
					go.SetActiveRecursively (false);
				}
			}
		}
	}
	
	protected	void	DeleteObjects()
	{
		foreach (GameObject go in ObjectsToDelete) {
			if (go) {
				Destroy(go);
			}
		}
	}
}
