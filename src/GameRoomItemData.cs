/*
 * Models one game room: its level, a buy-in taken from the level's settings, id, state, start
 * countdown, pot, play count and a fixed array of Defs.MAX_PLAYER player slots. Slot 0 is kept for
 * the real player; AddPlayer puts that player there and moves any current occupant to a free slot.
 * Other players fill slots from 1 upward. The countdown holds a value only in the CountingDown
 * state, so the state must be set before the remaining time, as the full constructor does.
 */
using UnityEngine;

public class GameRoomItemData
{
	public enum ROOM_STATE
    {
        Waiting,
        CountingDown,
        StartingGame,
        Playing,
        Ending ,
    }
    public enum PLAYER_STATE
    {
        Waiting,
        Done,
        Passed,
		Playing,
        NoMoney,
        WaitingPurchaseMoney,
    }
	
    /// <summary>
    /// Set only through iType so the buy-in stays in step; the parameterless constructor leaves
    /// both at their defaults.
    /// </summary>
    private Defs.ROOM_LEVEL
	m_iType ;

    // DB에서 캐러오는 실제 정보는 아니다. 디자인상 표현방식은 다음과 같다.
    // 방의 타입에 바인되는 최고 바이인 값이 무엇인지!! 에 대해서..

    private int
    m_iBuyinAmount ;

    public int
    m_iRoomNumberId ;

    protected GameRoomItemData.ROOM_STATE
    m_RoomState ;

    /// <summary>
    /// Holds Time.time, rounded to whole seconds, from when the countdown value was last set.
    /// </summary>
    protected float
    m_StartedTime ;

	protected int
	m_iRemainingTimeToStart ;

    protected int
    m_iCurrentPot ;

	protected int
	m_iRoomPlayCount ;
	
	/// <summary>
	/// Indexed by slot; a null entry is an empty slot.
	/// </summary>
	private GameRoomPlayerData[]
	m_vPlayers = new GameRoomPlayerData[Defs.MAX_PLAYER];

    public GameRoomItemData(){}
    public GameRoomItemData( Defs.ROOM_LEVEL iType ){ this.iType = iType ; }
    public GameRoomItemData( Defs.ROOM_LEVEL iType,
                             int iRoomNumberId,
                             GameRoomItemData.ROOM_STATE roomState, int iRemainingTimeToStart )
    {
        this.iType = iType ;
        this.m_iRoomNumberId = iRoomNumberId ;
        this.roomState = roomState ;
        this.iRemainingTimeToStart = iRemainingTimeToStart ;
		m_iRoomPlayCount = 0;
    }
	
	public void Log( string msg )
	{
		Defs.Log( "[GameRoomItemData] " + msg );
	}
    public Defs.ROOM_LEVEL iType
    {
        get{ return m_iType ; }
        set 
        {
            m_iType = value;
            // Each level reads its highest buy-in from Defs.RoomSetting, indexed by the level's
            // enum value.
            m_iBuyinAmount = Defs.RoomSetting[(int)value].GetHighestBuyIn();
        }
    }
	
    public int iBuyinAmount { get{ return m_iBuyinAmount; } }

    public GameRoomPlayerData[] vPlayers{ get{ return m_vPlayers; } }
    public GameRoomItemData.ROOM_STATE roomState
    {
        get{ return m_RoomState ; }
        set{ m_RoomState = value; }
    }
    public int iRemainingTimeToStart
    {
		get
		{
			if( roomState == ROOM_STATE.CountingDown )
            {
                // Elapsed whole seconds are subtracted from the stored value, and the result never
                // drops below zero. Set to 30 at Time.time 10.4, the start is stored as 10; at
                // Time.time 25.9 the remaining time is 30 - 15 = 15.
                return Mathf.Max( 0, m_iRemainingTimeToStart - (int)(Time.time - m_StartedTime) );
            }
            return 0;
		}
		set
		{
            if( roomState == ROOM_STATE.CountingDown )
            {
                m_StartedTime = Mathf.Round( Time.time );
                m_iRemainingTimeToStart = value;
            }
            else
            {
                // Outside CountingDown, the given value is discarded and 0 is stored.
                Log( "remaining time set to 0, because current state is not " + ROOM_STATE.CountingDown );
                m_iRemainingTimeToStart = 0;
            }
		}
	}

	public int iRoomPlayCount{ get{ return m_iRoomPlayCount; } }
	
    public GameRoomPlayerData GetPlayerById( int id )
    {
        for( int i=0 ; i<Defs.MAX_PLAYER ; ++i )
        {
            if(m_vPlayers[i] != null && m_vPlayers[i].iPlayerId == id)
            {
                return m_vPlayers[i] ;
            }
        }

        return null;
    }

    public void SetPlayer( GameRoomPlayerData player, int iSlot )
    {
		// Passing null empties the slot; a non-null player also gets its iSlot updated so it knows
		// where it sits.
		m_vPlayers[iSlot] = player ;
		
		if(player != null)
		{
			player.iSlot = iSlot ;
		}
	}
	public void ClearPlayerList()
	{
		for( int i=0 ; i<Defs.MAX_PLAYER ; ++i )
		{
			m_vPlayers[i] = null ;
		}
	}

    public bool AddPlayer( GameRoomPlayerData player )
    {
        return AddPlayer(player, false);
    }

	public bool AddPlayer( GameRoomPlayerData player, bool bRealPlayer)
	{
        int iEmptySlot = -1;
        // The search starts at slot 1, so slot 0 is never offered to an ordinary player.
        for (int i = 1; i < Defs.MAX_PLAYER; ++i)
        {
            if (m_vPlayers[i] == null)
            {
                iEmptySlot = i;
                break;
            }
        }

        if( bRealPlayer )
        {
            if (iEmptySlot >= 0)
            {
                for (int i = 0; i < Defs.MAX_PLAYER; ++i)
                {
                    // The player is found by its iSlot value, not by its array index, and moved
                    // into the free slot before the real player takes slot 0. With no free slot,
                    // nobody is moved and slot 0 is overwritten.
                    if (m_vPlayers[i] != null && m_vPlayers[i].iSlot == 0)
                    {
                        SetPlayer(m_vPlayers[i], iEmptySlot);
                        m_vPlayers[i] = null;
                        break;
                    }
                }
            }
            iEmptySlot = 0;
        }
        
		if( iEmptySlot >= 0 )
        {
			// Every added player starts in the Waiting state.
			player.m_State = PLAYER_STATE.Waiting ;
            SetPlayer( player, iEmptySlot );

			return true ;
        }
        else
        {
            Log( "iEmptySlot <= 0... " + player.sName );
			return false ;
        }
    }

    private void PRINT()
    {
        string sPrint = string.Empty;

        for (int i = 1; i < Defs.MAX_PLAYER; ++i)
        {
            if (m_vPlayers[i] != null)
            {
               sPrint += "[" + m_vPlayers[i].sName + "," +m_vPlayers[i].iPlayerId + "]  "; 
            }
            else
            {
                sPrint += "[null]  ";
            }

        }
    }
	
    public bool RemovePlayer( GameRoomPlayerData player )
    {
        bool bResult = false;

        for (int i = 0; i < Defs.MAX_PLAYER; ++i)
        {
            if (m_vPlayers[i] != null 
                && m_vPlayers[i].iPlayerId == player.iPlayerId )
            {
                // Only the first slot with a matching id is cleared, and the removed player's
                // iSlot keeps its old value.
                m_vPlayers[i] = null;
                bResult = true;
                break;
            }
        }

        return bResult;
    }
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public int GetCurrentPot()
	{
		return m_iCurrentPot ;
	}
	
    public void SetCurrentPot( int iValue )
    {
        m_iCurrentPot = iValue ;
    }
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public int GetCurrentPotPercentage( float fPercent )
	{
		fPercent = Mathf.Clamp01( fPercent );
		
		// The percentage is clamped to 0..1 and the result is rounded up; a pot of 101 at 0.5
		// gives 51.
		int iPotPercent = (int)Mathf.Ceil( m_iCurrentPot * fPercent );
		return iPotPercent ;
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public bool IsFull()
	{
        foreach (GameRoomPlayerData playerData in vPlayers)
        {
            if (playerData == null)
            {
                return false;
            }
        }
        return true;
	}

    public int GetActivePlayerAmount()
    {
        int iAmount = 0;
        foreach (GameRoomPlayerData playerData in vPlayers)
        {
            if (playerData != null)
            {
                ++iAmount;
            }
        }

        return iAmount;
    }

    public bool HasPlayer( GameRoomPlayerData player )
    {
        if (player != null)
        {
            foreach (GameRoomPlayerData roomPlayerData in m_vPlayers)
            {
                if (roomPlayerData != null 
                    && roomPlayerData.iPlayerId == player.iPlayerId)
                {
                    return true;
                }
            }
        }

        return false;
    }
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public int GetFirstEmptySlot()
	{
		int iResult = -1 ;
		for( int i=0 ; i<Defs.MAX_PLAYER ; ++i )
		{
			// Unlike AddPlayer, this search includes slot 0.
			if(m_vPlayers[i] == null)
			{
				iResult = i ;
				break;
			}
		}
		return iResult ;
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public bool HasPlayerEnough()
	{
		return GetActivePlayerAmount() >= Defs.MIN_PLAYER ;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public bool HasEnoughPlayerWithCard()
	{
		Log (">>> HasEnoughPlayerWithCard >>>  HasPlayerEnough(): " +  HasPlayerEnough() )  ;
		if( !HasPlayerEnough() )
		{
			return false ;
		}
		else
		{
			return true ;
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public void IncreasePlayCount()
	{
		m_iRoomPlayCount++;
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public bool IsFirstTime()
	{
		// Still true after the first IncreasePlayCount, since the count is then 1.
		return m_iRoomPlayCount <= 1 ;
	}
	
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public bool IsGameStartedStatus()
	{
		return roomState == GameRoomItemData.ROOM_STATE.Playing;
	}
	//////////////////////////////////////////////////////////////////////////////////////////////
	
	public bool StateAllowEnter()
	{
		if(roomState == GameRoomItemData.ROOM_STATE.CountingDown)
		{
			return true;				
		}
		
		return false ;
	}
	
    public void Reset()
    {
        // A new array replaces the old one, so arrays taken earlier from vPlayers keep the old
        // players. Type, room id and countdown are left as they were.
        m_vPlayers = new GameRoomPlayerData[Defs.MAX_PLAYER];
        m_iCurrentPot = 0;
        m_RoomState = ROOM_STATE.Waiting ;
		m_iRoomPlayCount = 0;
    }
}
