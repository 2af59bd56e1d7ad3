/*
 * Holds one player's identity, slot, avatar, state, money and play statistics, and pushes changes
 * outward. Setting iMoney notifies registered MoneyUpdate handlers. SpendMoney and EarnMoney also
 * send the change and the new gold total through LordaRioFacade, and spent amounts build up as
 * pending money that RestorePendingMoney can give back. Statistics setters store each value
 * locally and as user data, and CreatePlayer and ToHashtable read and write the same four JSON
 * keys.
 */
using System.Collections;

using UnityEngine;

public class GameRoomPlayerData
{
	public delegate void MoneyUpdate( int iCurrentMoney, int iBeforeChange );

    private int
	m_iId ;			    // 전용 Player ID.

    private int
    m_iFsId ;

    private int
    m_iSlot ;
	
    public string
    m_sImage ;

    private bool
    m_bToken ;

    public int
    m_iGamePoints ;

    public GameObject
    m_ProfileImage ;
	
    public GameRoomItemData.PLAYER_STATE
    m_State ;

    public bool
    m_bGuest ;
		
	private int
	m_iPendingMoney ;
	
	private string
	m_sName ;
	
	public GameRoomPlayer
	m_Parent ;
	
	private int
	m_iMoney ;
	
	private GameRoomPlayerData.MoneyUpdate
	m_pOnUpdateMoney ;

	/// <summary>
	/// Statistics start at -1 until a setter stores a value.
	/// </summary>
	public int
	m_iRoundsPlayed = -1 ;
	
	public int
	m_iBingoWon = -1 ;
	
	public int
	m_iTimePlayed = -1 ;
	
	public int
	m_iSlotMachineWon = -1 ;
	
	public long
	m_lLastReward = -1 ;
	
	public GameRoomPlayerData(){}
	
	public GameRoomPlayerData( GameRoomPlayer parent )
    {
        m_Parent = parent;
    }

    public int iPlayerId
    {
		get { return m_iId; }
		set { m_iId = value ; }
    }

    public int iPlayerFsId
    {
		get { return m_iFsId; }
		set { m_iFsId = value ; }
    }

    public int iSlot
    {
		get { return m_iSlot; }
		set { m_iSlot = value; }
    }

    public bool Token
    {
        // Both the getter and the setter go through TokenManager rather than this instance, and
        // setting false does nothing.
        get { return TokenManager.IsPlayerToken(); }
        set { if( value ) TokenManager.MakeMeToken(); }
    }
	
    public bool IsGuest()
    {
        return m_bGuest;
    }

    public void ResetPendingMoney()
    {
        m_iPendingMoney = 0;
    }

    public int RestorePendingMoney()
    {
        // Earning comes before the reset so the pending amount is still there to add; after
        // spending 30 and then 20, this adds 50 and returns 50.
        EarnMoney( m_iPendingMoney );
        int iRestored = m_iPendingMoney;
        ResetPendingMoney();

        return iRestored;
    }
	
	////////////////////////////////////////////////////////////////////////
	public string sName
	{
		get { return m_sName; }
        set
        {
            m_sName = value;
            // The name is also pushed to the parent GameRoomPlayer when one is set.
            if(m_Parent)
                m_Parent.Name = value;
        }

	}
	
	public int iMoney
	{
		get {return m_iMoney;}
		set 
		{ 
			int before = m_iMoney;
			m_iMoney = value;
			
			// Handlers get the new value first and the old one second. They fire on every
			// assignment, even when the value is unchanged.
			if( m_pOnUpdateMoney != null )
				m_pOnUpdateMoney( m_iMoney, before );
		}
	}
	
	//////////////////////////////////////////////////////////////////////// Money Delegate
	public void AddMoneyDelegate( GameRoomPlayerData.MoneyUpdate pDelegate )
	{
		m_pOnUpdateMoney += pDelegate;
	}
	
	public void RemoveMoneyDelegate( GameRoomPlayerData.MoneyUpdate pDelegate )
	{
		m_pOnUpdateMoney -= pDelegate;
	}
	////////////////////////////////////////////////////////////////////////
	
	public void SpendMoney( int iPositiveMoney )
	{
		iMoney -= iPositiveMoney ;
        // Item id 1 receives the negative amount; it is the same item that EarnMoney credits.
        LordaRioFacade.AddItemToPlayerInventoryById( 1, -iPositiveMoney );
		
		LordaRioFacade.SetUserData( Defs.UCOOKIES_GOLD_PLAYER, iMoney.ToString() ) ;
		
		// Every spent amount is kept here until ResetPendingMoney or RestorePendingMoney clears
		// it.
		m_iPendingMoney += iPositiveMoney;
	}
	
	public void EarnMoney( int iPositiveMoney )
	{
		iMoney += iPositiveMoney ;
        LordaRioFacade.AddItemToPlayerInventoryById( 1, iPositiveMoney );

		LordaRioFacade.SetUserData( Defs.UCOOKIES_GOLD_PLAYER, iMoney.ToString() ) ;
	}
	
	///////////////////////////////////////////////////////////////////////////////////////
	public static GameRoomPlayerData CreatePlayer( string jsonString )
    {
        JsonObjectHelper jsonObj = new JsonObjectHelper( jsonString );
        return CreatePlayer( jsonObj.ToHashtable() );
    }

    public static GameRoomPlayerData CreatePlayer( object jsonObj )
    {
        // Built with the parameterless constructor, so no parent exists and setting sName does not
        // reach a GameRoomPlayer.
        GameRoomPlayerData data = new GameRoomPlayerData();

        JsonObjectHelper player = new JsonObjectHelper( jsonObj );
		data.iPlayerFsId	= player.GetInt( "sfid" );
        data.iPlayerId 		= player.GetInt( "id" );
        data.sName 	        = player.GetString( "name" );
		data.m_sImage		= player.GetString( "avatarUrl" );
		
		return data ;
    }
	
	public Hashtable ToHashtable()
	{
		Hashtable data = new Hashtable() ;
		data[ "sfid"		] = iPlayerFsId ;
		data[ "id"			] = iPlayerId ;
		data[ "name"		] = sName ;
		data[ "avatarUrl" 	] = m_sImage ;
		return data ;
	}
	
	public void SetRoundsPlayed( int iRounds )
	{
		m_iRoundsPlayed = iRounds;
		LordaRioFacade.SetUserData( Defs.UCOOKIES_ROUNDS_PLAYED, iRounds.ToString() );
	}
	
	public void SetBingoWon( int iWon )
	{
		m_iBingoWon = iWon;
		LordaRioFacade.SetUserData( Defs.UCOOKIES_BINGOS_WON, iWon.ToString() );
	}
	
	public void SetTimePlayed( int iTime )
	{
		m_iTimePlayed = iTime;
		LordaRioFacade.SetUserData( Defs.UCOOKIES_TIME_PLAYED, iTime.ToString() );
	}
	
	public void SetSlotMachineWon( int iWon )
	{
		m_iSlotMachineWon = iWon;
		LordaRioFacade.SetUserData( Defs.UCOOKIES_SLOT_MACHINE_WON, iWon.ToString() );
	}
	
	public void SetLastReward( long lLast )
	{
		m_lLastReward = lLast;
		LordaRioFacade.SetUserData( Defs.UCOOKIES_LAST_DAILY_REWARD, lLast.ToString() );
	}
	
	public void AddRoundsPlayed( int iRounds )
	{
		// The increment is added to the current field, including its -1 start value if no setter
		// has run, and stored through SetRoundsPlayed; the other Add methods work the same way.
		SetRoundsPlayed( (iRounds + m_iRoundsPlayed) );
	}
	
	public void AddBingoWon( int iWon )
	{
		SetBingoWon( (iWon + m_iBingoWon) );
	}
	
	public void AddTimePlayed( int iTime )
	{
		SetTimePlayed( (iTime + m_iTimePlayed) );
	}
	
	public void AddSlotMachineWon( int iWon )
	{
		SetSlotMachineWon( (iWon + m_iSlotMachineWon) );
	}
}
