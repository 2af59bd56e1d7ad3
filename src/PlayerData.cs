/*
 * Holds the local player's state in static fields: the display name, the room player record
 * m_data, a friend list and the raw user JSON. Assigning UserData copies name, gold, points, guest
 * flag, avatar and ID into m_data, asks the server for the cookies-created flag and sets Logged.
 * This happens only when m_data already exists and the JSON is initialized; otherwise Logged
 * becomes false. FriendsController keeps friend IDs in a list without duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Player
{
	public	static string	m_sPlayerName = "Player";
	public static GameRoomPlayerData		m_data;
	
	public static	FriendsController	m_Friends = new	FriendsController();
	public static JsonObjectHelper m_UserData;
	
	//Player logged info
	public static bool m_bLogged = false;
	public static bool Logged
	{
		set{ m_bLogged = value;}
		get{ return m_bLogged;}
	}
	
	public static	JsonObjectHelper UserData
	{
		get
		{
			return m_UserData;
		}
		set
		{
			m_UserData = value;
			
			// Order matters: m_data must be assigned before UserData, otherwise nothing is copied
			// and the player stays marked as not logged in, even with valid JSON.
			if( m_data != null && m_UserData != null && m_UserData.IsInitialized() )
			{
				m_sPlayerName = m_UserData.GetString("name");
				m_data.sName = m_sPlayerName;
				m_data.iMoney = m_UserData.GetInt("bingoGold");
				m_data.m_iGamePoints = m_UserData.GetInt("gamePoints");
				m_data.m_bGuest = m_UserData.GetBool("guest");
				m_data.m_sImage = m_UserData.GetString("avatarUrl");
				//IDs
				m_data.iPlayerId = m_UserData.GetInt("id");
				
				CheckCookies();
				
				Logged = true;
			}
			else
			{
				Logged = false;			
			}
		}
	}
	
	public	static	bool	HasMoney(int iAmount)
	{
		// The comparison is inclusive: 100 gold against a cost of 100 gives true. m_data must be
		// set before this is called.
		return ( m_data.iMoney >= iAmount );
	}
	
	public	static	void	CheckCookies()
	{
		// Requests only the created flag; the six counters are requested separately by
		// RequestUserCookies.
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_COOKIES_CREATED);
	}
	
	public	static	void	ResetCookies()
	{
		// The six counters are zeroed first, and the created flag is written as "1" last.
		LordaRioFacade.SetUserData(Defs.UCOOKIES_BINGOS_WON,"0");				
		LordaRioFacade.SetUserData(Defs.UCOOKIES_ROUNDS_PLAYED,"0");				
		LordaRioFacade.SetUserData(Defs.UCOOKIES_TIME_PLAYED,"0");				
		LordaRioFacade.SetUserData(Defs.UCOOKIES_SLOT_MACHINE_WON,"0");				
		LordaRioFacade.SetUserData(Defs.UCOOKIES_GOLD_PLAYER,"0");				
		LordaRioFacade.SetUserData(Defs.UCOOKIES_LAST_DAILY_REWARD,"0");	
		
		LordaRioFacade.SetUserData(Defs.UCOOKIES_COOKIES_CREATED,"1");				
	}
	
	public	static	void	RequestUserCookies()
	{
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_BINGOS_WON);				
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_ROUNDS_PLAYED);				
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_TIME_PLAYED);				
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_SLOT_MACHINE_WON);				
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_GOLD_PLAYER);				
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_LAST_DAILY_REWARD);		
	}
}

public	class	FriendsController
{
	protected List<int>	m_vFriendsId = new List<int>();
	
	public	FriendsController()
	{
		
	}
	
	public	void	Clear()
	{
		m_vFriendsId.Clear();
	}
	
	public	bool	HasFriend( int iPlayerId )
	{
		return m_vFriendsId.Contains( iPlayerId );
	}
	
	public	bool	HasFriend( GameRoomPlayerData	player )
	{
		return m_vFriendsId.Contains( player.iPlayerId );
	}
	
	public	void	AddAsFriend( int iPlayerId )
	{
		// Contains scans the whole list, so an ID already present is not added a second time.
		if( HasFriend(iPlayerId) == false )
		{				
			m_vFriendsId.Add( iPlayerId );
		}
	}	
	
	public	void	AddAsFriend( GameRoomPlayerData player)
	{
		AddAsFriend( player.iPlayerId );
	}	
}
