/*
 * A friend entry built on the player view. It stores an id, an online flag, the full name, an
 * avatar image and JSON data. It shows only the first word of the name and the money in
 * abbreviated form, and onClick opens the friend's profile popup.
 */
using UnityEngine;

public class FriendItem : BingoPlayerBase
{
	public string FullName
	{
		get { return m_sFullName; }
		set { m_sFullName = value; }
	}

	public int PlayerID
	{
		get { return playerId; }
		set { playerId = value; }
	}

	public JsonObjectHelper	Data 
	{
		get { return m_Data; }
		set { m_Data = value; }
	}

	public override string Name
	{
		get { return base.Name; }
		set 
		{
			// Keeps the full name here while the base view gets only the first word.
			FullName = value;
			base.Name = UtilityScript.GetFirstWord(value);
		}
	}

    [HideInInspector]
	public bool m_bIsOnline = false;

	protected string m_sFullName;
	protected int playerId;
	
	protected JsonObjectHelper m_Data = null;

	public string m_sImage = "";

	public PopupProfile PopupMenu = null;
	public SpriteText MoneyLabel = null;

	public void UpdateInfo(int id, bool bIsOnline, string sName, int iMoney, string sImage)
	{
		playerId = id;
		// Goes through the Name setter, so FullName is updated too.
		Name = sName;
		m_bIsOnline = bIsOnline;

		UpdateMoney( iMoney );

		SetPlayerImage( sImage );
		// The image path is recorded after SetPlayerImage has been given it.
		m_sImage = sImage;
	}
	
	public void UpdateInfo(int id, bool bIsOnline, string sName, int iMoney)
	{
		// Uses an empty image path when none is given.
		UpdateInfo( id, bIsOnline, sName, iMoney, string.Empty );
	}

	void onClick()
	{
		PopupMenu.ShowPlayerProfile( this );
	}

	public void UpdateMoney(int iMoney)
	{
		MoneyLabel.Text = UtilityScript.CurrencyFormatAbbreviated( iMoney );
	}
}
