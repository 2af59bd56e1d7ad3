// Stand-ins for PlayerPrefsX (Unify wiki helper: bools in PlayerPrefs) and BTButton (a bordered, resizable button sprite).
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool GetBool(string name, bool defaultValue)
	{
		return PlayerPrefs.GetString(name, defaultValue ? "1" : "0") == "1";
	}

	public static void SetBool(string name, bool value)
	{
		PlayerPrefs.SetString(name, value ? "1" : "0");
	}
}

public class BTButton : MonoBehaviour
{
	public Vector2 sizePerTexel = new Vector2(1f, 1f);
	public Vector2 topLeftBorder;
	public Vector2 bottomRightBorder;
	public float width = 1f;
	public float height = 1f;

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}
}
