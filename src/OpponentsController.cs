/*
 * Manages the table of Defs.MAX_PLAYER seats, each a MinimizedCardController, and keeps them in
 * step with room data and network events. InitAllCards and SetOpponent fill the seats from the
 * room's player list; the local player's seat gets its ball groups from the player's own card
 * controller, and other seats start with none. The card change and number change handlers find a
 * seat by player id and redraw it. A parallel status array follows whether each seat is entering
 * or ready, and RecalcHousePot adds up buy-ins over the enabled cards.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class OpponentsController : BingoGameComponentBase, IPlayerFlowHandler
{
	public const int OPPONENT_STATUS_ENTERING 	= 0;
	public const int OPPONENT_STATUS_READY		= 1;

	public MinimizedCardController[] m_vOpponents = new MinimizedCardController[Defs.MAX_PLAYER];

	[HideInInspector]
	public int[] m_bOpponentStatus = new int[Defs.MAX_PLAYER];

	
	
	public void Log(string text)
	{
		Defs.Log("[OpponentsController]" + text);
	}

	protected void Start()
	{	
		int numInRow = 3;
		for (int i = 0; i < Defs.MAX_PLAYER; ++i)
		{
            // Seats 0 to 2 form a left column at x -0.75 and the rest a right column at 0.75, with
            // y = 1.6 - (i % 3) * 1.1; for example seat 4 sits at (0.75, 0.5).
            Vector3 pos = new Vector3((i < numInRow) ? -0.75f : 0.75f, 1.6f + (i % 3) * (-1.1f), 0);
		    m_vOpponents[i].transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Contains no yield, so all the work runs during the call and the returned enumerator is null.
	/// </summary>
	public override IEnumerator Init()
	{
		base.Init();

		

		m_bOpponentStatus[0] = OpponentsController.OPPONENT_STATUS_READY;

		for (int i = 1; i < Defs.MAX_PLAYER; i++)
		{
			// A seat already marked ready keeps that status through a re-init, though SetOpponent
			// still empties it.
			if (m_bOpponentStatus[i] != OpponentsController.OPPONENT_STATUS_READY)
			{
				m_bOpponentStatus[i] = OpponentsController.OPPONENT_STATUS_ENTERING;
			}
			SetOpponent(i, null, null);
		}

		UpdateAllButtons();
		return null;
	}

	public override IEnumerator Deinit()
	{
		base.Deinit();
		StopAllCoroutines();
		return null;
	}

	public IEnumerator CreateViews()
	{
		for (int i=0; i < Defs.MAX_PLAYER; i++)
		{
			m_vOpponents[i].m_MinimizedCard.CreateViews();
			// Builds one seat's grid per frame to spread the instantiation cost.
			yield return null;
		}
	}

	public IEnumerator InitAllCards(GameRoomItemData roomData)
	{
		int iOthersCount = 1;
		string sBuff = string.Empty;
		
		for (int x = 0; x < Defs.MAX_PLAYER; x++)
		{
			yield return null;
			GameRoomPlayerData player = roomData.vPlayers[x];
			if (player == null)
			{
				SetOpponent(x, null, null);
				sBuff += "[null]  ";
			}
			else if (player.iPlayerId == Player.m_data.iPlayerId)
			{
				SetOpponent(x, Player.m_data, gamePlayMenu.playerCardController);
				sBuff += " PLAYER["+x+", "+player.sName+"]   ";
			}
			else
			{
				SetOpponent(x, player, null);
				sBuff += " ["+x+", "+player.sName+"]   ";
			}			
		}
	}

	public void SetOpponent(int iIndex, GameRoomPlayerData player, IBingoCardController cardController)
	{
		if (iIndex < 0 || iIndex >= Defs.MAX_PLAYER)
			return;

		MinimizedCardController opponentCard = m_vOpponents[iIndex];
		opponentCard.Init(player);


		for (int i = 0; i < Defs.MAX_CARDS; ++i)
		{
			// References are copied, not cloned, so the local seat shares ball data with the
			// player's card; with no controller, all slots are cleared.
			BallGroupData ballGroups = (cardController != null) ? cardController.GetBallGroupData(i) : null;
			if (ballGroups != null)
			{
				opponentCard.m_vBallGroupData[i] = ballGroups;
			}
			else
			{
		    	opponentCard.m_vBallGroupData[i] = null;
			}
		}
		opponentCard.UpdateButtonState();
	}	

	/// <summary>
	/// Unlike SetOpponent, missing groups leave the existing slots as they are, so partial data
	/// only adds.
	/// </summary>
	public void SetOpponentCard(int iPlayerID, IBingoCardController cardController)
	{		
		if (cardController == null)
			return;

		MinimizedCardController opponentCard = GetMinimizedCardByPlayerId(iPlayerID);

		if (opponentCard == null)
			return;

		for (int i = 0; i < Defs.MAX_CARDS; ++i)
		{
			BallGroupData ballGroups = cardController.GetBallGroupData(i);
			if (ballGroups != null)
			{
				opponentCard.m_vBallGroupData[i] = ballGroups;
			}
		}
	}

	public void OnPlayerCardChanged(int iPlayerID, int iCardIndex)
	{
		OnPlayerCardChanged(GetMinimizedCardByPlayerId(iPlayerID), iCardIndex);
	}

	public void OnPlayerCardChanged(MinimizedCardController miniController, int iCardIndex)
	{
		if (miniController == null)
			return;

		miniController.SetCurrentCardIndex(iCardIndex);
	}

	public void OnPlayerCardNumberChanged(int iPlayerID, int iCardNumber, int row, int col, int iState)
	{
		if (!BingoGameUtility.IsValidCoord(row, col))
			return;

		MinimizedCardController opponentCard = GetMinimizedCardByPlayerId(iPlayerID);

		if (opponentCard == null)
			return;

		bool bIsCurrentCard = (opponentCard.iCurrentIndex == iCardNumber);

		bool bOpponentIsMe = opponentCard.m_PlayerData.iPlayerId == Player.m_data.iPlayerId;
		

		// Other players' seats always jump to the changed card; the local seat is redrawn only
		// when the change is on the card it already shows.
		if (!bOpponentIsMe || (bOpponentIsMe && bIsCurrentCard))
		{
			OnPlayerCardChanged(opponentCard, iCardNumber);

			opponentCard.MarkCardNumber(iCardNumber, row, col, (BallData.STATES)iState);
		}
	}

	protected MinimizedCardController GetMinimizedCardByPlayerId(int iPlayerID)
	{
		foreach (MinimizedCardController card in m_vOpponents)
		{
			if (card.m_PlayerData != null && card.m_PlayerData.iPlayerId == iPlayerID)
				return card;
		}

		return null;
	}



	public bool IsAllOpponentsReady()
	{
		// An empty table never counts as ready.
		if (GetOpponentAmout() <= 0)
		{
			return false;
		}

		string sOut = string.Empty;

		// Empty seats are skipped, so the result is true only when every occupied seat from 1 up
		// is ready.
		for (int i = 1; i < Defs.MAX_PLAYER; ++i)
		{
			if (m_vOpponents[i] == null || m_vOpponents[i].m_PlayerData == null)
			{
				sOut += "[null]   ";
			}
			else
			{
				if (m_bOpponentStatus[i] != OpponentsController.OPPONENT_STATUS_READY)
				{
					Log("IsAllOpponentsReady: " + sOut);
					return false;
				}
			}
		}
		Log("IsAllOpponentsReady: " + sOut);
		return true;
	}

	public int GetOpponentAmout()
	{
		string temp = string.Empty;
		int iOpponentAmount = 0;
		for (int i = 0; i < Defs.MAX_PLAYER; i++)
		{
			temp += ("[" + i);
			if (m_vOpponents[i] == null || m_vOpponents[i].m_PlayerData == null)
			{
				temp += ":null]  ";
			}
			else
			{
				temp += ":" + m_vOpponents[i].m_PlayerData.sName + "]  ";
				iOpponentAmount++;
			}
		}

		return iOpponentAmount;
	}

	public void ClearStatus()
	{
		// Resets occupied seats to entering and leaves seat 0 alone.
		for (int i = 1; i < Defs.MAX_PLAYER; i++)
		{
			if (m_vOpponents[i] == null || m_vOpponents[i].m_PlayerData == null)
			{
				continue;
			}
			m_bOpponentStatus[i] = OpponentsController.OPPONENT_STATUS_ENTERING;
		}
	}

	public void SetOpponentStatus(int iPlayerID, int iStatus)
	{
		
		for (int i = 0; i < Defs.MAX_PLAYER; i++)
		{
			// Every seat with a matching id is updated, not only the first.
			if (m_vOpponents[i] != null && m_vOpponents[i].m_PlayerData != null && m_vOpponents[i].m_PlayerData.iPlayerId == iPlayerID)
			{
				m_bOpponentStatus[i] = iStatus;
			}
		}			

	}

	public bool IsEnabled()
	{
		return (this.gameObject.active && gamePlayMenu.gameObject.active);
	}

	#region IPlayerFlowHandler implementation

	public void OnUserJoin(GameRoomPlayerData user)
	{
		if (gamePlayMenu.GetRoomData() == null)
		{
			Defs.W("[OpponentsController.OnUserJoin]gamePlayMenu.GetRoomData() is null");
			return;
		}

		// The join is ignored if the room data already lists the player.
		if (gamePlayMenu.GetRoomData().HasPlayer(user))
		{
			//sometimes we might got a duplicate OnUserJoin messages eg: NewRoom + JoinUser = same notification
			return;
		}

		int iFirstEmptySlot = gamePlayMenu.GetRoomData().GetFirstEmptySlot();
		SetOpponent(iFirstEmptySlot, user, null);
	}

	public void OnUserLeft(GameRoomPlayerData user)
	{
		if (gamePlayMenu.GetRoomData() == null)
		{
			Defs.W("room data is null");
			return;
		}


		// The seat is cleared only if the room data still lists the leaving player.
		if (gamePlayMenu.GetRoomData().HasPlayer(user))
		{
			int iPlayerStationIndex = BingoGameUtility.GetPlayerViewIndexByPlayerId(user.iPlayerId);
			SetOpponent(iPlayerStationIndex, null, null);
		}

	}
	#endregion

	/////////////////////////////////////////////////
	//HOUSE POT
	public int RecalcHousePot()
	{
		// Each enabled card in an active, occupied seat adds one buy-in; with a buy-in of 10 and
		// seats with two and one enabled cards, the result is 30.
		int potCounter = 0;
		int potBase = gamePlayMenu.GetRoomData().iBuyinAmount;
		foreach (MinimizedCardController opponent in m_vOpponents)
		{
			if (opponent == null || !opponent.gameObject.active || opponent.m_PlayerData == null)
				continue;

			foreach (bool cardEnabled in opponent.m_vEnabledCards)
			{
				if (cardEnabled)
				{
					potCounter += potBase;
				}
			}
		}

		int currentPot = gamePlayMenu.GetRoomData().GetCurrentPot();
		// The stored pot only grows; a lower count is returned but not saved or shown.
		if (currentPot < potCounter)
		{
			gamePlayMenu.GetRoomData().SetCurrentPot(potCounter);
			gamePlayMenu.moneyController.SetHousePotInfo(potCounter);
		}
		
		return potCounter;		
	}

	public void UpdateAllButtons()
	{
		foreach (MinimizedCardController controller in m_vOpponents)
		{
			if (controller.gameObject.active)
				controller.UpdateButtonState();
		}
	}

	public void UpdateAllCards()
	{
		for (int x = 0; x < Defs.MAX_PLAYER; ++x)
		{
			// bForce redraws card 0 on every seat, even where 0 is already the current index.
			m_vOpponents[x].SetCurrentCardIndex(0, false, true);
		}
	}
}
