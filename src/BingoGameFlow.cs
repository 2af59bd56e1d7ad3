/*
 * Holds the state of a multiplayer round and moves it in response to events such as countdown end,
 * a player leaving, timeout and bingo. SetState runs an entry action for a new state, or a restart
 * action when the state is unchanged. Entering synchronizing starts synchronization; entering
 * game-running starts the game or cancels it. The token holder publishes each new state to a room
 * cookie as a room state.
 */
using UnityEngine;

public class BingoGameFlow
{
	private GameMultiplayerScript m_pMultiplayerScript;
	private GamePlayMenu m_pGamePlayMenu;
	private StateFlow_e m_eStateFlow = StateFlow_e.ST_NONE;
	/// <summary>
	/// State before the latest SetState call, updated even when the call keeps the same state.
	/// </summary>
	private StateFlow_e m_eLastState = StateFlow_e.ST_NONE;

	public BingoGameFlow(GamePlayMenu pGamePlayMenu, GameMultiplayerScript pMultiplayerScript)
	{
		m_pGamePlayMenu = pGamePlayMenu;
		m_pMultiplayerScript = pMultiplayerScript;
		m_eStateFlow = StateFlow_e.ST_NONE;
	}

	public void Log(string msg)
	{
		Defs.Log( "[BingoGameFlow] " + msg );
	}

	public void SetState( StateFlow_e eState )
	{
		m_eLastState = m_eStateFlow;

		if (m_eStateFlow == eState)
		{
			RestartState();
		}else{
			m_eStateFlow = eState;
			OnChangeState();
		}
	}

	public StateFlow_e GetState()
	{
		return m_eStateFlow;
	}

	#region Interfaces
	public void OnCountDownStart()
	{
		SetState( StateFlow_e.ST_COUNTDOWN );
	}

	public void OnCountDownFinish()
	{
		m_pMultiplayerScript.Log("OnCountDownFinish()");
		// The end of the countdown uses the same player-count decision as a player leaving during
		// synchronization.
		ChoiceMinimunPlayer();
	}
	public void OnChangeToken()
	{
		OnPlayerLeft();
	}

	public void OnPlayerLeft()
	{
		Log("Bingo Game Flow.. OnPlayerLeft()... !!" + m_eStateFlow);

		// Any state not listed here ignores a player leaving.
		switch( m_eStateFlow )
		{
		case StateFlow_e.ST_SYNCRONIZING:
			ChoiceMinimunPlayer();
			break;
		case StateFlow_e.ST_GAMERUNNING:
			CoiceHasEnoughPlayer();
			break;
		case StateFlow_e.ST_WAITING_SERVER:
			if ( !m_pGamePlayMenu.GetRoomData().HasPlayerEnough() )
			{
				m_pGamePlayMenu.ShowRestartCountDownDialog();
				SetState( StateFlow_e.ST_COUNTDOWN );
			}else {
				// With enough players, only the token holder restarts the countdown; other players
				// stay in their current state.
				if (Player.m_data.Token)
				{
					SetState( StateFlow_e.ST_COUNTDOWN );
					m_pGamePlayMenu.ContinueCountdown();
				}
			}
			break;
		}		
	}

	public void OnTimeOut()
	{
		SetState( StateFlow_e.ST_CHECKTOKEN );
	}


	public void OnFinishSyncronization()
	{
		SetState( StateFlow_e.ST_GAMERUNNING );
	}

	public void OnBingo()
	{
		SetState( StateFlow_e.ST_SYNCRONIZING_BINGO );
	}

	public void OnSyncronizationFinish()
	{
		SetState(StateFlow_e.ST_BINGO);
	}

	#endregion

	/**
	 * CHOICE MINIMUN PLAYER 
	 * 
	 */
	private void ChoiceMinimunPlayer()
	{
		Log("ChoiceMinimunPlayer PLayer left when syncronizing...");
		m_pMultiplayerScript.Log("ChoiceMinimunPlayer PLayer left when syncronizing...");
		// Too few players: restart dialog and countdown. Enough players but the token holder sees
		// too few with cards: countdown with minimum time. Otherwise: synchronize, which restarts
		// synchronization if it is already running.
		if ( m_pGamePlayMenu.GetRoomData().HasPlayerEnough()) 
		{
			if (Player.m_data.Token && !m_pMultiplayerScript.HasEnoughPlayerWithCards())
			{
				SetState(StateFlow_e.ST_COUNTDOWN);
				m_pGamePlayMenu.ResetTimerWithMinTime();
			}else{
				
				SetState(StateFlow_e.ST_SYNCRONIZING);
				m_pMultiplayerScript.Log("has enough player.. start syncronization again");
				Log("has enough player.. start syncronization again");
			}
		}else{							
			m_pGamePlayMenu.ShowRestartCountDownDialog();
			SetState(StateFlow_e.ST_COUNTDOWN);
			Log("hasn't enough player, so Start countdown");
		}
	}

	/**
	 * CHOICE HAS ENOUGH PLAYER
	 * 
	 */
	private void CoiceHasEnoughPlayer()
	{
		// During a running game, too few players with cards makes this player call bingo and end
		// the round.
		if ( m_pGamePlayMenu.GetRoomData().HasEnoughPlayerWithCard() )
		{
			SetState( StateFlow_e.ST_GAMERUNNING );
		}else{
			m_pGamePlayMenu.CallBingoToWin();
			SetState(StateFlow_e.ST_BINGO);
		}
	}

	#region States
	public void RestartState()
	{
		Log("RestartState to:" + GetCurrentStateName());
		m_pMultiplayerScript.Log("RestartState to:" + GetCurrentStateName());

		// Only synchronizing has a restart action, which starts synchronization again.
		switch (m_eStateFlow)
		{
		case StateFlow_e.ST_SYNCRONIZING:
			m_pMultiplayerScript.Log("Start Sync from GameFlow RestartState");
			m_pGamePlayMenu.StartSyncronization();
			break;
		}
 	}

	public void OnChangeState()
	{
		Log("OnChangeState to:" + GetCurrentStateName());
		m_pMultiplayerScript.Log("OnChangeState to:" + GetCurrentStateName());
		switch(m_eStateFlow)
		{

		case StateFlow_e.ST_COUNTDOWN:
			break;
		
		case StateFlow_e.ST_SYNCRONIZING:
			m_pMultiplayerScript.Log("Start sync from GameFlow");
			m_pGamePlayMenu.StartSyncronization();
			break;
		
		case StateFlow_e.ST_GAMERUNNING:
			// Checks the players with cards again on entry. If there are too few, the start is
			// cancelled and OnReadyToStart is skipped. Otherwise the token holder also asks Unity
			// to call SendPotBonus on the multiplayer script 1.5 s later.
			if ( GamePlayMenu.GetInstance().GetRoomData().HasEnoughPlayerWithCard() )
			{
				if ( Player.m_data.Token )
				{
					m_pMultiplayerScript.Invoke ("SendPotBonus", 1.5f);
				}
			}else{
				GamePlayMenu.GetInstance().CancelGameStart();
				break;
			}
			
			m_pGamePlayMenu.OnReadyToStart();
			break;
		
		case StateFlow_e.ST_BINGO:
			break;
		case StateFlow_e.ST_CHECKTOKEN:
			break;
		
		case StateFlow_e.ST_NONE:
			break;

		}
		
		// Runs after every state change, including the cancel branch. The room state is stored as
		// its integer value in text form. RestartState never publishes.
		if ( Player.m_data.Token )
		{
			RoomCookieManager.SetCookie( Defs.GAME_ROOM_GAME_STATUS, ( ( (int)ToRoomState( m_eStateFlow ) )).ToString(), true );
		}
	}
	#endregion

	public string GetCurrentStateName()
	{
		return GetStateName(m_eStateFlow);	
	}

	public string GetStateName( StateFlow_e eState )
	{
		switch(eState)
		{
		case StateFlow_e.ST_COUNTDOWN: 			return "ST_COUNTDOWN";
		case StateFlow_e.ST_SYNCRONIZING: 		return "ST_SYNCRONIZING";
		case StateFlow_e.ST_GAMERUNNING: 		return "ST_GAMERUNNING";
		case StateFlow_e.ST_BINGO: 				return "ST_BINGO";
		case StateFlow_e.ST_CHECKTOKEN: 		return "ST_CHECKTOKEN";
		case StateFlow_e.ST_SYNCRONIZING_BINGO:	return "ST_SYNCRONIZING_BINGO";
		case StateFlow_e.ST_WAITING_SERVER:		return "ST_WAITING_SERVER";
		case StateFlow_e.ST_SERVER_BUILDING: 	return "ST_SERVER_BUILDING";
		// Any unlisted state, ST_SERVER_BUILDING included, gets the name "ST_NONE".
		default:								return "ST_NONE";
		}
	}

	public static GameRoomItemData.ROOM_STATE ToRoomState( StateFlow_e eState )
	{
		// Several flow states share a room state: countdown and waiting for server map to
		// CountingDown, synchronizing and check token map to StartingGame, bingo and bingo
		// synchronizing map to Ending, and every other state maps to Waiting.
		switch(eState)
		{
		case StateFlow_e.ST_COUNTDOWN:
		case StateFlow_e.ST_WAITING_SERVER: 	return GameRoomItemData.ROOM_STATE.CountingDown;
		case StateFlow_e.ST_SYNCRONIZING: 		return GameRoomItemData.ROOM_STATE.StartingGame;
		case StateFlow_e.ST_GAMERUNNING: 		return GameRoomItemData.ROOM_STATE.Playing;
		case StateFlow_e.ST_BINGO:
		case StateFlow_e.ST_SYNCRONIZING_BINGO:	return GameRoomItemData.ROOM_STATE.Ending;
		case StateFlow_e.ST_CHECKTOKEN:			return GameRoomItemData.ROOM_STATE.StartingGame;
		default:								return GameRoomItemData.ROOM_STATE.Waiting;
		}
	}
}	
