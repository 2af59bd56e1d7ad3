using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The token log has three slots: index 0 is the current holder, and 1 and 2 are earlier holders.
/// -1 marks an empty slot, and the times array runs parallel.
/// </summary>
class	TokenManager
{
	
	//List players that was token
	public	int[]						TokenLogList = new int[]{-1,-1,-1};
	public	float[]						TokenLogListTimeSetted = new float[]{-1,-1,-1};
	public	int[]						PossibleTokenIds;
	
	
	public TokenManager()
	{		
	}
	
	public	static TokenManager m_pSelf = new TokenManager();
	public	static	TokenManager	GetSelf()
	{
		if( m_pSelf == null )
		{
			m_pSelf = new TokenManager();	
		}
		
		return m_pSelf;
	}
	
	public	static	void	MakeMeToken()
	{
		SetToken(Player.m_data.iPlayerId);
	}
	
	public	static	bool	IsPlayerToken()
	{
		return GetTokenId() == Player.m_data.iPlayerId;
	}
	
	public	void	FillTokenList( ArrayList vTokenList )
	{
		// The list needs at least three parseable entries. Only the current slot gets a timestamp.
		for (int i = 0; i < 3; ++i)
		{
			TokenLogList[i] = int.Parse(vTokenList[i].ToString());
			TokenLogListTimeSetted[i] = -1;
		}
		
		TokenLogListTimeSetted[0] = Time.time;
	}
	
	public	static	void	SetToken( int iPlayerId)
	{
		//Keep in safe place if player is already token
		if( GetSelf().TokenLogList[0] != iPlayerId )
		{
			for (int i = ( GetSelf().TokenLogList.Length - 1 ); i > 0; --i)
			{
				GetSelf().TokenLogList[i] = GetSelf().TokenLogList[i-1];
				GetSelf().TokenLogListTimeSetted[i] = GetSelf().TokenLogListTimeSetted[i-1];
			}
			
			GetSelf().TokenLogList[0] = iPlayerId;
			GetSelf().TokenLogListTimeSetted[0] = Time.time;
		}
	}
	
	public	static	bool	IsToken( int iId)
	{
		return GetTokenId () == iId;
	}
		
	public	static	int	GetTokenId()
	{
		return GetSelf().TokenLogList[0];
	}
	
	public	static	void	ClearToken()
	{
		for (int i = 0; i < GetSelf().TokenLogList.Length; ++i)
		{
			GetSelf().TokenLogList[i] = -1;
			GetSelf().TokenLogListTimeSetted[i] = -1;
		}
	}	
	
	/// <summary>
	/// This also matches the current holder in slot 0.
	/// </summary>
	public	bool	PlayerAlreadyWasToken( int iId)
	{
		for (int i = 0; i < TokenLogList.Length; ++i)
		{
			if( TokenLogList[i] == iId )
			{
				return true;
			}
		}	
		
		return false;
	}
	
	//Remove ID in Case some player leave de room
	public	void	RemoveIDFromLog(int iPlayerId)
	{
		// Matching slots become empty holes without compacting. Clearing slot 0 makes GetTokenId
		// return -1.
		for (int i = 0; i < TokenLogList.Length; ++i)
		{
			if( TokenLogList[i] == iPlayerId )
			{
				TokenLogList[i] = -1;
				TokenLogListTimeSetted[i] = -1;
			}
		}
	}
	
	/// <summary>
	/// Refreshing the time also drops the candidate list built by GetAnotherToken.
	/// </summary>
	public	static	void	UpdateTokenNotificationTime()
	{
		if( GetTokenId() >= 0 )
		{
			GetSelf().TokenLogListTimeSetted[0] = Time.time;
			GetSelf().PossibleTokenIds = null;
		}
	}
	
	public	static	float	GetTokenUpdateDiff()
	{
		if( GetTokenId() >= 0 )
		{
			return Time.time - GetSelf().TokenLogListTimeSetted[0];
		}
		
		return -1;
	}
	
	/// <summary>
	/// A one-entry list returns the local player id whatever that entry is.
	/// </summary>
	public	int	GetAnotherToken(int[] iPlayerIdList, bool bChangeByLog)
	{
		Log("--- GetAnotherToken( list... ," + bChangeByLog + ")");
		
		int iGoodNewToken = -1;
		
		//Only one player in the list
		if( iPlayerIdList.Length == 1 )
		{
				PossibleTokenIds = null;
				
				Log("1");
				
				return Player.m_data.iPlayerId;
		}			
		
		
		if( iGoodNewToken < 0 )
		{
			//Get players that wasn't the owner of the token... and that wasn't token before
			Log("3");
			//We CAN NOT EXPECT player Id be the position
			System.Array.Sort(iPlayerIdList);	
			
			int iMaxPlayers = iPlayerIdList.Length;
			Log("GetAnotherToken start   max:" + iMaxPlayers);
			for (int i = 0; i < iMaxPlayers; i++)
			{
				Log(i + ".  PL:" + iPlayerIdList[i]);
				
				//Player was token... jump him!...
				if( iPlayerIdList[i] == GetTokenId() )
				{
					Log("Token found... jump him");
					continue;	
				}
				
				//so, player was token? This is a new round?
				if( (bChangeByLog == true) && !PlayerAlreadyWasToken(iPlayerIdList[i]) )
				{
					Log("5");
					iGoodNewToken = iPlayerIdList[i];
					return iGoodNewToken;
				}
				//so, take the first one
				else if( bChangeByLog == false )
				{
					Log("6");
					iGoodNewToken = iPlayerIdList[i];
					return iGoodNewToken;	
				}
				//So, player was cycled again... Keep the list and go on
				else
				{
					Log("7");
					if( i != iMaxPlayers - 1)
					{
						Log(iPlayerIdList[i] + "had already token the token.... so continue");
						continue;	
					}
				}
			}
			
			Log("8");
			//We still not find a token!!! So, take one from the token log
			if( iGoodNewToken < 0 )
			{
				Log("9");
				//we have an empty place... so newer ones first...
				if( TokenLogList[2] > 0 && TokenLogList[2] != GetTokenId())
				{
					iGoodNewToken = TokenLogList[2];
				}
				//consider the second...
				else if( TokenLogList[1] > 0)
				{
					iGoodNewToken = TokenLogList[1];
				}	
				else
				{
					iGoodNewToken = TokenLogList[2];
				}
			}
		}
		
		// The array holds every list id except the chosen one, so the chosen id must appear in the
		// list exactly once.
		PossibleTokenIds = new int[iPlayerIdList.Length - 1];
		int c = 0;
		for (int i = 0; i < iPlayerIdList.Length; i++)
		{
			Log(">> " + i);
			//exclude this owner...
			if( iPlayerIdList[i] != iGoodNewToken )
			{
				Log(">> counter: " + c);
				PossibleTokenIds[c] = iPlayerIdList[i];
				c++;
			}
		}
		
		string str = string.Empty;
		for (int i = 0; i < PossibleTokenIds.Length; ++i)
		{
			str +="["+ PossibleTokenIds[i] +"]  ";
		}
		
		Log("ok... now that is next possible IDS " + str);
		
		

		Log("-------------- iGoodNewToken: " + iGoodNewToken );
		//we have a new token id... now store him...
		return iGoodNewToken;
	}
	
	public	bool	CheckTokenTimeout()
	{
		//Is any player is token if so, check timeout!...
		if( (GetTokenId() <= 0) || ( Time.time - TokenLogListTimeSetted[0] >= 15 ) )
		{
			//So, player didn't colaborate in game!//Change token to another player if they are
			Log(" PLEASE! CHANGE!!!" );
			return true;
		}
		else
		{
			Log(" DON'T CHANGE!!!" );
			return false;
		}
	}
	
	public	static	string	GetTokenListString()
	{
		string	str = string.Empty;
		for (int i = 0; i < GetSelf().TokenLogList.Length; ++i )
		{
			str +="["+ GetSelf().TokenLogList[i] +":"+ GetSelf().TokenLogListTimeSetted[i] +"]  ";
		}	
		
		return str;
	}	
	
	public	static	string	GetTokenStoredString()
	{
		if( GetSelf().PossibleTokenIds == null )
		{
			return "null";
		}
		
		string	str = string.Empty;
		for (int i = 0; i < GetSelf().PossibleTokenIds.Length; ++i )
		{
			str +="["+ GetSelf().PossibleTokenIds[i] +"]";
		}	
		
		return str;
	}		
	
	public	void	Log(string str)
	{
		Defs.Log("[Token]" + str);	
	}
}
