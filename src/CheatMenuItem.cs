/*
 * Lays out immediate-mode GUI buttons for a cheat menu on a fixed pixel grid and keeps each item's
 * on/off toggle, calling the item's callback on every GUI pass while it is on.
 */
using UnityEngine;

public class CheatMenuItem 
{
	public delegate void ShowMeDelegate(int iColumn);

	public ShowMeDelegate delegateCallback;

	public string title;
	public int column;
	public int line;
	public bool bEnabled;

	public static int iStartPosition = 50;
	public static int iButtonHeight = 40;
	public static int iButtonWidth = 120;

	public CheatMenuItem(string sTitle, int iColumns, ShowMeDelegate pDelegate)
	{
		this.delegateCallback = pDelegate;
		this.title = sTitle;
		column = iColumns;
		this.bEnabled = false;
	}

	public static bool CreateButton(string sText, int iLine, int iColumn)
	{
		return GUI.Button(GetRect(iColumn, iLine), sText);
	}

	public static bool CreateButton(string sText, int iLine)
	{
		return CreateButton(sText, iLine, 0);
	}

	public static Rect GetRectText(int iColumn, int iLine)
	{
		return new Rect(GetPosX(iColumn), GetPosY(iLine), iButtonWidth * 3, iButtonHeight);
	}

	public static Rect GetRect(int iColumn, int iLine)
	{
		return new Rect(GetPosX(iColumn), GetPosY(iLine), iButtonWidth, iButtonHeight);
	}

	public static int GetPosX(int iCount)
	{
		return (iCount * iButtonWidth) + iStartPosition;
	}

	public static int GetPosY(int iLine)
	{
		return 110 + (iLine * iButtonHeight);
	}

	public bool OnGui(int iLine)
	{
		bool bHasClicked = false;

		// Returns true only on the click, but while the item is toggled on, the callback runs with
		// 1 on every call.
		if (CreateButton((bEnabled) ? title + " >>>" : title, iLine) == true)
		{
			bEnabled = !bEnabled;
			bHasClicked = true;
		}

		if (bEnabled && delegateCallback != null)
		{
			delegateCallback(1);
		}

		return bHasClicked;
	}
}
