/*
 * Runs the networked side of a bingo round: each event is wrapped in a JSON envelope of sender id,
 * numeric type and an inner JSON payload, sent through LordaRioFacade and, when asked, passed
 * straight to OnMessageReceived so the sender handles it like its peers. The player holding the
 * token keeps every player's bet in m_UserCardChecker, recomputes the house pot and broadcasts it
 * with a serialized bet table, which other players store so a newly chosen token can reload it.
 * Invoke timers watch the token: its messages reschedule UpdateTokenChecker, and a lapse lets
 * AnalyseToken pick a successor from the sorted player ids.
 */
using UnityEngine;
using System.Collections;

public class GameMultiplayerScript : MonoBehaviour
{
	/// <summary>
	/// Message type codes carried in the envelope's "type" field; OnMessageReceived branches on
	/// them, and a type with no branch there (such as MESSAGE_TYPE_CHECK_PLAYER) only refreshes the
	/// token watchdog.
	/// </summary>
	public const int MESSAGE_TYPE_READY = 0;
	public const int MESSAGE_TYPE_BALL_MARKED = 1;
	public const int MESSAGE_TYPE_BINGO = 2;
	public const int MESSAGE_TYPE_BALL_LIST = 3;
	public const int MESSAGE_TYPE_CHAT = 4;
	public const int MESSAGE_TYPE_ARE_YOU_READY = 5;
	public const int MESSAGE_TYPE_CARD_UPDATE = 6;
	public const int MESSAGE_TYPE_TOKEN_NOTIFICATION = 7;
	public const int MESSAGE_TYPE_COUNTDOWN = 8;
	public const int MESSAGE_TYPE_HOUSEPOT = 9;
	public const int MESSAGE_TYPE_CHECK_BALL = 10;
	public const int MESSAGE_TYPE_CHECK_PLAYER = 11;
	public const int MESSAGE_TYPE_BINGO_FINISH = 12;
	public const int MESSAGE_TYPE_SUMMARY = 13;
	public const int MESSAGE_TYPE_TIME_REMAINING = 14;

	/// <summary>
	/// Negative sentinels sent in a payload's "iUserId" field in place of a real player id.
	/// CHECK_EVERYBODY asks receivers to compare or accept a broadcast value, SET_EVERYBODY makes
	/// everyone restart the countdown, and NEW_TIME is only an input to SendTimeRemainingMessage,
	/// which may turn it into SET_EVERYBODY.
	/// </summary>
	public const int COUNTDOWN_CHECK_EVERYBODY = -1;
	public const int COUNTDOWN_SET_EVERYBODY = -2;
	public const int COUNTDOWN_NEW_TIME = -3;

	public GamePlayMenu m_GamePlayMenu;
	public bool m_DebugEnable = true;
	/// <summary>
	/// Seconds used to schedule the token watchdog; Start sets 15 and SetServerWaitTime raises it
	/// to 15 plus this player's rank among the sorted player ids, so clients time out one second
	/// apart.
	/// </summary>
	public float m_fTimeToCheckToken;

	/// <summary>
	/// Ids of players that acknowledged the current stage, with -1 marking a free slot; CheckUser
	/// fills it, ClearChecker empties it and AllUserHadChecked reads it.
	/// </summary>
	public int[] m_iUserChecker = { -1, -1, -1, -1, -1, -1 };

	/// <summary>
	/// Per-player bet table used to compute the house pot; a UserId of -1 marks a free slot and
	/// only positive UserIds count toward the pot in RefreshPotValue.
	/// </summary>
	public UserCardInfo[] m_UserCardChecker = new UserCardInfo[Defs.MAX_PLAYER];
	/// <summary>
	/// Last bet table received from the token in a CHECK_EVERYBODY house-pot message; shown in the
	/// debug overlay and loaded by AnalyseToken when this player becomes the token.
	/// </summary>
	protected string m_sUserCardJsonString = string.Empty;

	public void ResetUserCardChecker()
	{
		for (int i = 0; i < Defs.MAX_PLAYER; i++)
		{			
			m_UserCardChecker[i].Reset();
		}
	}

	/// <summary>
	/// Goes through GetUserCardInfoIndex, so an id not yet in the table first claims a free slot
	/// (or lands on slot 0 when none is free) before that slot is reset.
	/// </summary>
	public void ResetUserCard(int userId)
	{
		int i = GetUserCardInfoIndex(userId);
		m_UserCardChecker[i].Reset();
	}

	/// <summary>
	/// Works as lookup-or-insert: the first pass returns the slot holding the id, the second claims
	/// the first slot whose UserId is -1 by writing the id into it. For example with UserIds [5,
	/// -1, ...], asking for 9 writes 9 into slot 1 and returns 1. When the id is absent and no slot
	/// is free, it returns 0, so the caller then reads or changes slot 0's entry.
	/// </summary>
	public int GetUserCardInfoIndex(int iUserId)
	{
		for (int i = 0; i < Defs.MAX_PLAYER; i++)
		{
			if (m_UserCardChecker[i].UserId == iUserId)
			{
				Log("found");
				return i;
			}

		}
		for (int i = 0; i < Defs.MAX_PLAYER; i++)
		{
			if (m_UserCardChecker[i].UserId == -1)
			{
				m_UserCardChecker[i].UserId = iUserId;
				return i;
			}

		}

		Log("new");
		return 0;
	}
	
	/// <summary>
	/// Zero and negative amounts are ignored, which is what ends the OnHousePotChange(0) call
	/// chain. RefreshPotValue passes bRefresh false because a refresh here would call
	/// RefreshPotValue again from inside itself.
	/// </summary>
	public void AddUserBet(int iUserId, int iValue, bool bRefresh)
	{
		if (iValue <= 0)
			return ;
		int index = GetUserCardInfoIndex(iUserId);
		m_UserCardChecker[index].AddBet(iValue);
		if (bRefresh)
		{
			RefreshPotValue();
		}
	}

	/// <summary>
	/// Keys are slot indices written as strings, and each value is that slot's own JSON text, so
	/// the result nests JSON strings inside JSON; LoadUserInfo expects exactly this layout.
	/// </summary>
	public string UserInfoToJson()
	{
		Hashtable hashtable = new Hashtable();
		for(int i = 0; i < Defs.MAX_PLAYER ; i ++)
		{
			hashtable[i.ToString()] = m_UserCardChecker[i].ToJson();
		}

		string sJsonString = MiniJSON.JsonEncode(hashtable);
		return sJsonString;
	}

	/// <summary>
	/// Keeps the raw text as well, then decodes each slot key as a nested JSON string and copies
	/// only userId and bet into the matching slot.
	/// </summary>
	public void LoadUserInfo(string json)
	{
		m_sUserCardJsonString = json;
		JsonObjectHelper jHelper = new JsonObjectHelper(json);
		for (int i = 0; i < Defs.MAX_PLAYER; i ++)
		{
			JsonObjectHelper j2 = new JsonObjectHelper(jHelper.GetString(i.ToString()));
			m_UserCardChecker[i].UserId = j2.GetInt("userId");
			m_UserCardChecker[i].Bet = j2.GetInt("bet");
		}
	}

	public int m_CurrentPlayer;
	public int CurrentPlayer{
		get{
			return m_CurrentPlayer;
		}
		set{
			m_CurrentPlayer = value;
		}
	}

	public string m_sJsonMessage;
	public string Message{
		get{
			return m_sJsonMessage;
		}
		set{
			m_sJsonMessage = value;
		}
	}

	/// <summary>
	/// Default watchdog interval until SetServerWaitTime staggers it by player rank.
	/// </summary>
	protected void Start(){
		CurrentPlayer = 2;
		m_fTimeToCheckToken = 15.0f;
	}

	public void SetTokenId(int iPlayerId)
	{		
		TokenManager.SetToken(iPlayerId);
	}

	/// <summary>
	/// Debug buttons share one row at y 60; GetPosX spaces them 200 pixels apart from x 50, so the
	/// third button (index 2) starts at x 450.
	/// </summary>
	bool CreateButton(int iCount, string sText){
		return GUI.Button(new Rect(GetPosX(iCount), 60, 200,40), sText);
	}

	public void OnConfirmExit()
	{
		Deinit();
	}

	/// <summary>
	/// CancelInvoke matches by method name, so these strings must stay equal to the names of the
	/// three self-scheduling methods or their loops keep running after exit.
	/// </summary>
	public void Deinit()
	{
		TokenManager.ClearToken();
		CancelInvoke("UpdateTokenChecker");
		CancelInvoke("CheckFirstWait");
		CancelInvoke("SendTokenNotificationMessage");
		TimeoutSystem.StopTimeout();
	}

	int GetPosX(int iCount){
		int p = 200;
		return iCount*p + 50;
	}

	/// <summary>
	/// Debug overlay drawn only while m_DebugEnable is set. The label shows the live bet table when
	/// this player holds the token, otherwise the last copy received from the token.
	/// </summary>
	void OnGUI () {

		if (m_DebugEnable == false)
		return ;

		int iY = 0;
		if (CreateButton(iY ++, "time 1"))
		{
			GamePlayMenu.GetInstance().prepareGame.SetRemainingTime(1);
		}
		// Forces this client to become the token with 120 seconds left, announces itself and makes
		// every peer restart its countdown at that value.
		if (CreateButton(iY ++, "token 120"))
		{
			GamePlayMenu.GetInstance().prepareGame.SetRemainingTime(120);
			TokenManager.ClearToken();
			TokenManager.MakeMeToken();
			SendTokenNotificationMessage();
			SendTimeRemainingMessage(GameMultiplayerScript.COUNTDOWN_SET_EVERYBODY);
		}

		if (CreateButton(iY ++, "ChangeToken"))
		{
			ChangeToken();			  
		}
		if (CreateButton(iY ++, "RefreshPot"))
		{
			RefreshPotValue();
		}
		string message = "[Pot]" + m_sUserCardJsonString;
		if (Player.m_data != null 
		    && Player.m_data.Token)
		{
			message = "[RealPot] " + UserInfoToJson();
		}
		GUI.Label(new Rect(35, 30, 1000, 80), message);
	}

	/// <summary>
	/// Without an explicit flag, local loopback follows m_DebugEnable, so turning debug off also
	/// stops this client from handling its own messages of these types.
	/// </summary>
	public void SendGameMessage(string messageData, int type)
	{
		SendGameMessage(messageData, type, m_DebugEnable);
	}
	
	/// <summary>
	/// The payload is already JSON and is stored as a string under "data", so receivers decode
	/// twice. Message keeps the last envelope sent, and the loopback runs only after the network
	/// send.
	/// </summary>
	public void SendGameMessage(string messageData, int type, bool sendToMyself)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["userId"] = Player.m_data.iPlayerId;
		hashtable["type"] = type;
		hashtable["data"] = messageData;

		string sJsonString = MiniJSON.JsonEncode(hashtable);
		Message = sJsonString;
		LordaRioFacade.SendGameMessage(Message);
		if (sendToMyself)
			OnMessageReceived(Message);
	}	

	/// <summary>
	/// Counts players with a positive bet, starting with this player and then the room seats from
	/// index 1 that hold someone else, and returns true as soon as the count reaches 2. For
	/// example, if this player's bet is 0 and seats 2 and 4 each bet 10, it returns true at seat 4.
	/// Slots are looked up through GetUserCardInfoIndex, so unseen ids claim table slots. Both
	/// branches log the pot and the per-seat trace.
	/// </summary>
	public bool HasEnoughPlayerWithCards()
	{
		string p = "Pot>> " + m_sUserCardJsonString;
		if (Player.m_data.Token)
		{
			p = "[RealPot] " + UserInfoToJson();
		}
		LordaRioFacade.LogPopup(p);

		string s = "Enough card? ";
		int iCount = 0;
		if (m_UserCardChecker[GetUserCardInfoIndex(Player.m_data.iPlayerId)].Bet > 0)
			iCount ++;
		for(int i = 1; i < Defs.MAX_PLAYER ; i ++)
		{
			s += "["+i+":";

			if (m_GamePlayMenu.GetRoomData().vPlayers[i] != null
				&& m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId != Player.m_data.iPlayerId)
			{				
				s += m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId + ",";
				int userIndex = GetUserCardInfoIndex(m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId);
				if (m_UserCardChecker[userIndex].Bet > 0)
				{
					iCount ++;
					s += "++";
					if (iCount >= 2)
					{
						s += "]  ";
						LordaRioFacade.LogPopup(s);
						return true;
					}
				}
				else
				{
					s += "--";
				}
			}
			s += "]  ";
		}
		LordaRioFacade.LogPopup(s);
		return false;		
	}
	
	/// <summary>
	/// Coroutine started by the game flow. The token marks itself ready, asks every peer for its
	/// cards, polls ArePlayersReady once a second up to 10 times, repeating the question on the
	/// sixth pass, then sends the ball list whether or not everyone answered and clears the
	/// acknowledgement list. A non-token player with no enabled cards leaves the game; otherwise it
	/// starts a timeout that the ball-list handler stops.
	/// </summary>
	public IEnumerator StartSyncronization()
	{		
		if (Player.m_data.Token)
		{		
			CheatSystem.QuitIfIndex(12);
			m_GamePlayMenu.opponentsController.ClearStatus();
			m_GamePlayMenu.opponentsController.SetOpponentStatus(Player.m_data.iPlayerId, OpponentsController.OPPONENT_STATUS_READY);
			SendAreYouReadyMessage();
			int i = 0;
			while(!CheckPlayers() && i < 10)
			{
				if (i == 5)
				{
					SendAreYouReadyMessage();
				}
				i ++;
				yield return new WaitForSeconds(1.0F);
			}
			SendStartGameMessage();
			ClearChecker();
		}
		else
		{
			Log("Player Card Amout:" + m_GamePlayMenu.playerCardController.GetEnabledCardAmount());
			if ( (m_GamePlayMenu.playerCardController.GetEnabledCardAmount() <= 0) )
			{
				PopupInputDialog.ShowConfirm(Lokaki.GetText(168));
				m_GamePlayMenu.m_pGameFlow.SetState(StateFlow_e.ST_COUNTDOWN);
				m_GamePlayMenu.OnConfirmExit();
			}else{
				TimeoutSystem.StartTimeout(OnTimeOutGuiClose, OnTimeOutGuiOpen, true);	
			}			
		}
	}
	/// <summary>
	/// Empty close callback handed to TimeoutSystem; only the open callback below acts, leaving the
	/// game.
	/// </summary>
	public void OnTimeOutGuiClose()
	{
	}
	
	public void OnTimeOutGuiOpen()
	{
		m_GamePlayMenu.OnConfirmExit();
	}

	/// <summary>
	/// Runs after the ball list is received; KickUnusedPlayers only logs at present.
	/// </summary>
	public void OnFinishSyncronization()
	{
		KickUnusedPlayers();
		m_GamePlayMenu.OnFinishSyncronization();
	}

	public void KickUnusedPlayers()
	{		
		Log ("Some player will be kicked!!");
	}

	public bool CheckPlayers()
	{
		return (m_GamePlayMenu.ArePlayersReady());
	}

	/// <summary>
	/// The payload carries this player's cards under card0, card1 and so on; each receiver stores
	/// them and answers with a READY message carrying its own cards.
	/// </summary>
	public void SendAreYouReadyMessage()
	{
		Hashtable hashTable = MakeCardHash();
		hashTable["message"] = "r u Rdy?";
		//send for other players..
		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_ARE_YOU_READY);
		CheatSystem.QuitIfIndex(1);
	}

	public void SendReadyMessage()
	{
		Hashtable hashTable = MakeCardHash();
		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_READY);
	}

	/// <summary>
	/// Waits one tenth of a second before leaving the game.
	/// </summary>
	public IEnumerator TestExitWhenReady()
	{
		yield return new WaitForSeconds(0.1f);
		m_GamePlayMenu.OnConfirmExit();
	}

	/// <summary>
	/// Always loops back so the sender's own chat panel shows the message too.
	/// </summary>
	public void SendChatMessage(string message)
	{
		Hashtable hashTable = new Hashtable();
		hashTable["message"] = message;
		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_CHAT, true);
		CheatSystem.QuitIfIndex(4);
	}

	/// <summary>
	/// Point's row and col become the "row" and "col" fields, which the receiver reads back as y
	/// and x.
	/// </summary>
	public void SendTicketNumberChangedMessage(int iCardNumber, Point p, BallData.STATES state)
	{
		Hashtable hashTable = MakeCardNumberChangeMsg(iCardNumber, (int)state, p.row, p.col);
		//send data for other players..
		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_BALL_MARKED);
	}

	public static Hashtable MakeCardNumberChangeMsg(int iCardNumber, int state, int iRow, int iCol)
	{
		Hashtable hashTable = new Hashtable();
		hashTable["cardNumber"] = iCardNumber;
		hashTable["state"] = state;
		hashTable["row"] = iRow;
		hashTable["col"] = iCol;
		return hashTable;
	}

	/// <summary>
	/// Vibrates the device before the bingo is sent; sequence and full-card bingos then each pass a
	/// different index to CheatSystem.QuitIfIndex.
	/// </summary>
	public void SendBingoMessage(BingoChecker.BINGO_MODE eBingoMode)
	{
		Hashtable hashTable = new Hashtable();
		hashTable["bingoMode"] = (int)eBingoMode;

		string sJsonString = MiniJSON.JsonEncode(hashTable);

		ApplicationCallback.DoVibration();
		SendGameMessage(sJsonString, MESSAGE_TYPE_BINGO);
		
		if (eBingoMode == BingoChecker.BINGO_MODE.Sequence)
			CheatSystem.QuitIfIndex(2);

		if (eBingoMode == BingoChecker.BINGO_MODE.FullCard)
			CheatSystem.QuitIfIndex(3);
	}

	/// <summary>
	/// Loopback is on only for the token, so the token starts its own round through
	/// OnMessageReceived like everyone else. It then recalculates the pot and, through
	/// OnHousePotChange(0), broadcasts it.
	/// </summary>
	public void SendBallListMessage(int[] ballList)
	{
		Hashtable hashTable = new Hashtable();
		hashTable["list"] = ballList;

		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_BALL_LIST, Player.m_data.Token);
		m_GamePlayMenu.opponentsController.RecalcHousePot();
		OnHousePotChange(0);

		CheatSystem.QuitIfIndex(11);
	}
	
	/// <summary>
	/// The round starts from a fresh permutation built by GetRandomizedBallList.
	/// </summary>
	public void SendStartGameMessage()
	{
		SendBallListMessage(GetRandomizedBallList());
	}

	/// <summary>
	/// Repeats every 5 seconds: cancelling before Invoke keeps a single pending call, and the loop
	/// stops only when a notification from another token arrives or Deinit runs. The game state is
	/// included so receivers can move their flow to match.
	/// </summary>
	public void SendTokenNotificationMessage()
	{
		Hashtable hashtable = new Hashtable();
		hashtable["tokenList"] = TokenManager.GetSelf().TokenLogList;			
		hashtable["gameState"] = (int)( m_GamePlayMenu.m_pGameFlow.GetState() );

		string sJsonString = MiniJSON.JsonEncode(hashtable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_TOKEN_NOTIFICATION);		
		Log ("AAAAAAAAAA I AM THE MASTER TOKEN! EVERYBODY MUST KNOW IT!!!");
		CancelInvoke ("SendTokenNotificationMessage");
		Invoke ("SendTokenNotificationMessage", 5.0f);
	}

	public void SendTimeRemainingMessage()
	{
		SendTimeRemainingMessage(GameMultiplayerScript.COUNTDOWN_CHECK_EVERYBODY);
	}

	/// <summary>
	/// Acts only in the three pre-game waiting states and never with a negative remaining time. A
	/// NEW_TIME request below Defs.MIN_TIME_TO_USER_BUY is raised to that minimum and re-addressed
	/// to everybody; for example 4 seconds left becomes the minimum sent with SET_EVERYBODY, and
	/// the local countdown restarts there too. The token also rebroadcasts the pot and stores the
	/// time in a room cookie.
	/// </summary>
	public void SendTimeRemainingMessage(int iUserId)
	{
		StateFlow_e eCurState = m_GamePlayMenu.m_pGameFlow.GetState();
		if (eCurState != StateFlow_e.ST_WAITING_RESOURCES
		    && eCurState != StateFlow_e.ST_SERVER_BUILDING
		    && eCurState != StateFlow_e.ST_WAITING_SERVER)
			return ;

		Hashtable hashtable = new Hashtable();
		int iRemaining = m_GamePlayMenu.prepareGame.GetRemainingTime();
		if (iRemaining < 0)
			return ;
		if (iUserId == COUNTDOWN_NEW_TIME
		    && iRemaining < Defs.MIN_TIME_TO_USER_BUY)
		{
			iRemaining = Defs.MIN_TIME_TO_USER_BUY;			
			iUserId = COUNTDOWN_SET_EVERYBODY;
		}
		hashtable["timeRemaining"] = iRemaining;			
		hashtable["iUserId"] = iUserId;
		
		string sJsonString = MiniJSON.JsonEncode(hashtable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_TIME_REMAINING);
		
		if (Player.m_data.Token)
		{			
			SendHousePotChangeMessage(m_GamePlayMenu.GetRoomData().GetCurrentPot(), COUNTDOWN_CHECK_EVERYBODY);	
			RoomCookieManager.SetCookie(Defs.GAME_ROOM_TIME, iRemaining + "", true);	
		}
		// The token skips its own TIME_REMAINING loopback in OnMessageReceived, so a SET_EVERYBODY
		// countdown has to be applied locally here.
		if (iUserId == COUNTDOWN_SET_EVERYBODY)
		{//change local time
			m_GamePlayMenu.StartCountDown(iRemaining);			
		}

		CheatSystem.QuitIfIndex(10);
	}

	/// <summary>
	/// Asks the token for the countdown, starts the GUI timeout and schedules CheckFirstWait 15
	/// seconds later; if no token id is known by then, that call starts an election.
	/// </summary>
	public void SendRequestTimeRemainingMessage()
	{
		Hashtable hashtable = new Hashtable();			
		hashtable["message"] = "Giveme the time!";
		
		string sJsonString = MiniJSON.JsonEncode(hashtable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_COUNTDOWN);		
		TimeoutSystem.StartTimeout(OnTimeOutGuiClose, OnTimeOutGuiOpen, true);		
		CheatSystem.BlinkText("AEEEEEEEEEEEEEEEEEEEEEE");
		CancelInvoke ("CheckFirstWait");
		Invoke ("CheckFirstWait", 15.0f);
	}	
	
	/// <summary>
	/// Never looped back. The payload holds the amount, the target id, the acknowledgement list and
	/// the whole bet table; only a token broadcast addressed to everybody also updates the
	/// house-pot cookie.
	/// </summary>
	public void SendHousePotChangeMessage(int iGoldAmount, int iUserId)
	{
		Hashtable hashtable = MakeHouosePotMsg(iGoldAmount, iUserId);
		hashtable["userCheck"] = m_iUserChecker;
		hashtable["iUserId"] = iUserId;
		hashtable["userCardJsonString"] = UserInfoToJson();
		string sJsonString = MiniJSON.JsonEncode(hashtable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_HOUSEPOT, false);

		if (iUserId == COUNTDOWN_CHECK_EVERYBODY
		    && Player.m_data.Token)
		{
			RoomCookieManager.SetCookie(Defs.GAME_ROOM_HOUSE_POT, iGoldAmount + "", true);	
		}
	}

	/// <summary>
	/// Only the token sends the presence check.
	/// </summary>
	public void SendCheckPlayer()
	{
		if (Player.m_data.Token)
		{			
			Hashtable hashtable = new Hashtable();
			hashtable["message"] = "Are you there?";
			SendGameMessage(MiniJSON.JsonEncode(hashtable), GameMultiplayerScript.MESSAGE_TYPE_CHECK_PLAYER);
		}
	}

	/// <summary>
	/// Clears this player's own acknowledgement list first, so acknowledgements for this stage
	/// start from empty. The token's copy of this message prompts each non-token player to answer
	/// with the same type, and the token records each sender through CheckUser.
	/// </summary>
	public void SendBingoFinishMessage()
	{
		ClearChecker();
		Hashtable hashtable = new Hashtable();
		hashtable["message"] = "ok man.. I'm ready to receive bingo..";		
		SendGameMessage(MiniJSON.JsonEncode(hashtable), GameMultiplayerScript.MESSAGE_TYPE_BINGO_FINISH);
		CheatSystem.QuitIfIndex(9); //Cheat 9
	}

	/// <summary>
	/// Looped back so this client shows the summary along with its peers.
	/// </summary>
	public void SendSummaryMessage()
	{
		Hashtable hashtable = new Hashtable();
		hashtable["message"] = "";		
		SendGameMessage(MiniJSON.JsonEncode(hashtable), GameMultiplayerScript.MESSAGE_TYPE_SUMMARY, true);
		CheatSystem.QuitIfIndex(8);
	}

	public static Hashtable MakeHouosePotMsg(int iGoldAmount, int iUserId)
	{
		Hashtable hashtable = new Hashtable();
		hashtable["iGold"] = iGoldAmount;
		hashtable["iUserId"] = iUserId;
		return hashtable;
	}

	/// <summary>
	/// Not looped back; peers align their drawn-ball index to this player's current ball.
	/// </summary>
	public void SendCurrentBallMessage()
	{
		Hashtable hashTable = new Hashtable();
		hashTable["iCurrentBall"] = m_GamePlayMenu.GetCurrentBall();
		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_CHECK_BALL, false);		
		CheatSystem.QuitIfIndex(6); //Cheat 6
	}

	/// <summary>
	/// The token adds the amount to its own bet and then broadcasts the full pot to everybody.
	/// Traced with 50: AddUserBet(50, refresh) runs RefreshPotValue, which calls
	/// OnHousePotChange(0); there AddUserBet ignores 0 and the pot is sent, then control returns
	/// here and the pot is sent again. A non-token player instead sends the raw amount addressed to
	/// the token id, and the token's house-pot handler adds it to that sender's bet.
	/// </summary>
	public void OnHousePotChange(int iGoldDiff)
	{
		int iUserId = COUNTDOWN_CHECK_EVERYBODY;
		if (Player.m_data.Token)//Token to change house pot info
		{
			AddUserBet(Player.m_data.iPlayerId, iGoldDiff, true);
			iGoldDiff = m_GamePlayMenu.GetRoomData().GetCurrentPot();
			iUserId = COUNTDOWN_CHECK_EVERYBODY;
			CheatSystem.QuitIfIndex(7);
		}else{
			iUserId = TokenManager.GetTokenId();			
		}
		Log ("SetPot from OnHousePotChange(" + iGoldDiff + ")");
		SendHousePotChangeMessage(iGoldDiff, iUserId);
	
	}

	/// <summary>
	/// The player whose id matches replies with a READY message carrying its cards.
	/// </summary>
	public void RequestCardDataMessage(int iUserId)
	{
		Hashtable hashTable = new Hashtable();
		hashTable["iUserId"] = iUserId;
		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_CARD_UPDATE, false);
		CheatSystem.QuitIfIndex(5);
	}

	//To start we send message to check token, then if this user doesnt see any other token, check about the token, if not.. wait some time to check again
	public void CheckFirstWait()
	{		
		Log("####################################CheckFirstWait: curent token" + TokenManager.GetTokenId());
		CheatSystem.BlinkText("####################CheckFirstWait");
		// A token id of zero or below means no token is known yet, and only then does an election
		// run.
		if (TokenManager.GetTokenId() <= 0)
		{
			CheckToken();
			CheatSystem.BlinkText("####################CheckFirstWait####################");
		}
		
	}

	/// <summary>
	/// Cancels first so only one watchdog call stays pending; when the token has not been heard
	/// within its timeout, a new token is chosen, and the check is scheduled again one second after
	/// the staggered interval.
	/// </summary>
	public void UpdateTokenChecker()
	{//Ping Pong to ask for your friend
		CancelInvoke ("UpdateTokenChecker");
		if (TokenManager.GetSelf().CheckTokenTimeout())
		{			
			ChangeToken();
		}
		Invoke ("UpdateTokenChecker", m_fTimeToCheckToken + 1.0f);
	}

	/// <summary>
	/// Every message from the current token, whatever its type, pushes the watchdog back and
	/// records the time, so a silent token is detected only when all its messages stop.
	/// </summary>
	public void OnMessageReceived(string messageData)
	{
		JsonObjectHelper jHelper = new JsonObjectHelper(messageData);
		int type = jHelper.GetInt("type");
		int userId = jHelper.GetInt("userId");
		JsonObjectHelper jDataHelper = new JsonObjectHelper(jHelper.GetString("data"));

		if (TokenManager.IsToken(userId))
		{
			CancelInvoke ("UpdateTokenChecker");
			Invoke ("UpdateTokenChecker", m_fTimeToCheckToken + 1.0f);
			TokenManager.UpdateTokenNotificationTime();
		}		

		if (type == MESSAGE_TYPE_BALL_MARKED) 
		{
			int y = jDataHelper.GetInt("row");
			int x = jDataHelper.GetInt("col");
			int state = jDataHelper.GetInt("state");
			int iCardNumber = jDataHelper.GetInt("cardNumber");
			m_GamePlayMenu.opponentsController.OnPlayerCardNumberChanged(userId, iCardNumber, y, x, state);
		} 
		else if (type == MESSAGE_TYPE_BINGO)
		{
			BingoChecker.BINGO_MODE eBingoMode = (BingoChecker.BINGO_MODE)jDataHelper.GetInt("bingoMode");
			m_GamePlayMenu.OnBingoReceived(userId, eBingoMode);
		}
		else if (type == MESSAGE_TYPE_BALL_LIST)
		{
			// A player with no enabled cards leaves instead of joining the round. Otherwise the
			// timeout started while waiting is stopped, and the list is copied into a fixed array
			// of Defs.MAX_DRAWN_BALLS entries, so a shorter list leaves zeros at the end.
			Log("Player Card Amout:" + m_GamePlayMenu.playerCardController.GetEnabledCardAmount());
			if ((m_GamePlayMenu.playerCardController.GetEnabledCardAmount() <= 0) )
			{
				PopupInputDialog.ShowConfirm(Lokaki.GetText(168));
				m_GamePlayMenu.m_pGameFlow.SetState(StateFlow_e.ST_COUNTDOWN);
				m_GamePlayMenu.OnConfirmExit();
				return ;
			}
			
			TimeoutSystem.StopTimeout();	
			int[] ballList = new int[Defs.MAX_DRAWN_BALLS];
			ArrayList avBalls = jDataHelper.ToArray("list");
			for (int i = 0; i < avBalls.Count; i++ )
				ballList[i] = int.Parse(avBalls[i].ToString());	
			m_GamePlayMenu.OnBallListReceived(ballList);
			OnFinishSyncronization();
		}
		else if (type == MESSAGE_TYPE_CHAT)
		{
			m_GamePlayMenu.chatController.AddMessage(userId, jDataHelper.GetString("message"));		
		}
		else if (type == MESSAGE_TYPE_READY)
		{
			// Marks the sender ready and copies its cards into that opponent's miniature view.
			m_GamePlayMenu.opponentsController.SetOpponentStatus(userId, OpponentsController.OPPONENT_STATUS_READY);			
			FillCardsFromJson(jDataHelper, userId);		
		}
		else if (type == MESSAGE_TYPE_ARE_YOU_READY)
		{
			// Stores the asker's cards and answers with this player's own cards.
			FillCardsFromJson(jDataHelper, userId);
			SendReadyMessage();		
		}
		else if (type == MESSAGE_TYPE_TIME_REMAINING)
		{
			Log ("received...MESSAGE_TYPE_TIME_REMAINING!!!");
			// Ignored until loading finishes, and by the token for its own loopback since
			// SendTimeRemainingMessage already applied it. A CHECK_EVERYBODY value is only
			// compared with the local countdown; a value addressed to this player or to everybody
			// closes the waiting popup, restarts the countdown and restages the watchdog. Any
			// other target id is ignored.
			if (m_GamePlayMenu.m_bLoadFinished == false)
				return ;
			if (Player.m_data.Token && Player.m_data.iPlayerId == userId)
				return ;
			int remainingTime = jDataHelper.GetInt("timeRemaining");
			int iUserId = jDataHelper.GetInt("iUserId");
			Log ("received... t:" +remainingTime + " id:" + iUserId);
			if (iUserId == COUNTDOWN_CHECK_EVERYBODY)
			{
				m_GamePlayMenu.CheckCountDown(remainingTime);
			}else if (iUserId == Player.m_data.iPlayerId
			    	  || iUserId == COUNTDOWN_SET_EVERYBODY)
			{
				if (m_GamePlayMenu.m_pWaitingPlayersPopup != null)
				{
					m_GamePlayMenu.m_pWaitingPlayersPopup.ClosePanel();
					m_GamePlayMenu.m_pWaitingPlayersPopup = null;
				}				
				m_GamePlayMenu.StartCountDown(remainingTime);
				SetServerWaitTime ();
			}
		
		}
		else if (type == MESSAGE_TYPE_TOKEN_NOTIFICATION)
		{
			// Adopts the sender as token: copies its token log and game state, stops this client's
			// own notification loop so only one player keeps announcing, and restarts the
			// watchdog.
			if (m_GamePlayMenu.m_bLoadFinished == false)
				return ;
			if (Player.m_data.Token && Player.m_data.iPlayerId == userId)
			{
				return ;
			}
			Log ("aeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee!!! TOKEN UPDATES!!");
			ArrayList avTokenList = jDataHelper.ToArray("tokenList");			
			TokenManager.GetSelf().FillTokenList(avTokenList);			

			int iGameState = jDataHelper.GetInt("gameState");

			//change state
			m_GamePlayMenu.OnTokenMessageReceived(iGameState);
			SetTokenId(userId);			
			CancelInvoke ("SendTokenNotificationMessage");
			CancelInvoke ("UpdateTokenChecker");
			Invoke ("UpdateTokenChecker", m_fTimeToCheckToken + 1.0f);
		}
		else if (type == MESSAGE_TYPE_COUNTDOWN)
		{
			// The token, while waiting for resources, answers a request with its notification and
			// a time message addressed to the requester. Any receiver that already knows a token
			// cancels the pending first-wait election.
			if (Player.m_data.Token
			    && m_GamePlayMenu.m_pGameFlow.GetState() == StateFlow_e.ST_WAITING_RESOURCES)
			{
				SendTokenNotificationMessage();
				SendTimeRemainingMessage(userId);			
			}
			if (TokenManager.GetTokenId() > 0)//If there's a token before 15 seconds, so we stop the timer
				CancelInvoke ("CheckFirstWait");			
			TimeoutSystem.StopTimeout();
		}
		else if (type == MESSAGE_TYPE_HOUSEPOT)
		{
			// A value addressed to everybody is the token's final total and carries its bet table,
			// which is stored for a later takeover. Other targets are handled only by the token:
			// it records the sender, adds the amount to that sender's bet and rebroadcasts the new
			// total. A non-token player receiving such a message leaves iNewValue at -1, and a
			// total of zero or less is never written to the pot or display.
			if (m_GamePlayMenu == null || m_GamePlayMenu.GetRoomData() == null)
				return ;
			int iUserId = jDataHelper.GetInt("iUserId");
			int iGold = jDataHelper.GetInt("iGold");
			int iNewValue = -1;
			if (iUserId == COUNTDOWN_CHECK_EVERYBODY)
			{//token change
				iNewValue = iGold;
				m_sUserCardJsonString = jDataHelper.GetString("userCardJsonString");
			}else if (Player.m_data.Token)
			{
				CheckUser(userId);
				AddUserBet(userId, iGold, true);
				RefreshPotValue();
				iNewValue = m_GamePlayMenu.GetRoomData().GetCurrentPot();
				SendHousePotChangeMessage(iNewValue, COUNTDOWN_CHECK_EVERYBODY);
			}

			if (iNewValue > 0)
			{
				m_GamePlayMenu.GetRoomData().SetCurrentPot(iNewValue);
				m_GamePlayMenu.moneyController.SetHousePotInfo(iNewValue, true);			
			}
		}		
		else if (type == MESSAGE_TYPE_CARD_UPDATE)
		{
			// Only the player named in the request replies with its cards.
			int userID = jDataHelper.GetInt("iUserId");
			if (userID == Player.m_data.iPlayerId)
			{
				SendReadyMessage();		
			}			
		}
		else if (type == MESSAGE_TYPE_CHECK_BALL)
		{
			int iBallIndex = jDataHelper.GetInt("iCurrentBall");
			m_GamePlayMenu.OnReceiveBallIndexFromServer(iBallIndex);
		}
		else if (type == MESSAGE_TYPE_BINGO_FINISH)
		{
			// The token records who has finished; other players answer only when the message comes
			// from the token, which completes the handshake read later by AllUserHadChecked.
			if (Player.m_data.Token)
			{
				CheckUser(userId);
			}
			else
			{
				if (userId == TokenManager.GetTokenId())
					SendBingoFinishMessage();
			}
		}
		else if (type == MESSAGE_TYPE_SUMMARY)
		{
			StartCoroutine (m_GamePlayMenu.ShowSummary());			
		}
	}

	/// <summary>
	/// Linear scan of the acknowledgement list; -1 never matches a real positive id.
	/// </summary>
	bool UserHadChecked(int iUserId)
	{
		for (int i = 0; i < Defs.MAX_PLAYER; i ++)
		{
			if (m_iUserChecker[i] == iUserId)
			{				
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Adds an id once, into the first free slot; when none is free the id is silently not
	/// recorded. The whole list is then logged.
	/// </summary>
	void CheckUser(int iUserId)
	{
		if (UserHadChecked(iUserId))
			return ;
		for (int i = 0; i < Defs.MAX_PLAYER; i ++)
		{
			if (m_iUserChecker[i] == -1)
			{
				Log("Checking USER:" + iUserId);
				m_iUserChecker[i] = iUserId;
				break;
			}
		}
		string p = string.Empty;
		for (int i = 0; i < Defs.MAX_PLAYER ; i ++)
		{			
			p += "["+i+":" + m_iUserChecker[i] + "]  ";
		}
		Log ("CheckUser result:  " + p);
	}

	void ClearChecker()
	{
		for (int i = 0; i < Defs.MAX_PLAYER; i ++)
		{			
			m_iUserChecker[i] = -1;
		}
	}

	/// <summary>
	/// Returns false at the first opponent view with player data whose id has not acknowledged.
	/// Empty views are skipped, so with no opponents present it returns true.
	/// </summary>
	public bool AllUserHadChecked()
	{
		OpponentsController oc = m_GamePlayMenu.opponentsController;
		int iMax = oc.GetOpponentAmout();
		string sSecond = string.Empty;
		Log ("AMOUNT: " + iMax);
		string ss = string.Empty;
		for (int i = 0; i < Defs.MAX_PLAYER ; i ++)
		{			
			ss += "["+i+":" + m_iUserChecker[i] + "]  ";
		}
		Log("m_iUserChecker:  " + ss);
		for (int i = 0; i < Defs.MAX_PLAYER ; i ++)
		{
			if (oc.m_vOpponents[i] == null
			    || oc.m_vOpponents[i].m_PlayerData == null)
			    continue;			
			sSecond += "[" + i + ":" + oc.m_vOpponents[i].m_PlayerData.iPlayerId + "," + oc.m_vOpponents[i].m_PlayerData.sName + "]  ";
			
			if (UserHadChecked(oc.m_vOpponents[i].m_PlayerData.iPlayerId) == false)
			{
				Log ("AllUserHadChecked?? NO! " + sSecond);
				return false;
			}
		}
		
		Log ("AllUserHadChecked?? YES! " + sSecond);
		return true;
	}

	/// <summary>
	/// Finds the sender's miniature view and does nothing if it is missing. For each card key, null
	/// or the text "null" (which MakeCardHash writes for a disabled card) disables that card; any
	/// other value creates the data if needed, fills it and enables the card. The centre cell at
	/// [2][2] is then set to the LordaRio state for each enabled card.
	/// </summary>
	public void FillCardsFromJson(JsonObjectHelper jDataHelper, int userId)
	{
		int iMyIndex = BingoGameUtility.GetPlayerViewIndexByPlayerId(userId);

		MinimizedCardController card = GamePlayMenu.GetInstance().opponentsController.m_vOpponents[iMyIndex];
		
		if (card == null)			
			return ;
		
		for (int cardIndex = 0; cardIndex < Defs.MAX_CARDS; cardIndex ++)
		{			
			string s = jDataHelper.GetString("card"+cardIndex);
			if (s == null || s == "null")
			{
				card.m_vBallGroupData[cardIndex] = null;
				card.SetCardEnabled(cardIndex, false);
			}
			else if (GamePlayMenu.GetInstance().opponentsController != null)
			{
				if (card.m_vBallGroupData[cardIndex] == null)
				    card.m_vBallGroupData[cardIndex] = new BallGroupData();

				card.m_vBallGroupData[cardIndex].FillBallGroupByJson(s);
				card.SetCardEnabled(cardIndex, true);
				card.m_vBallGroupData[cardIndex].m_vBallData[2][2].m_State = BallData.STATES.LordaRio;
			}
		}
	}

	/// <summary>
	/// Cards that are disabled or have no data are written as the text "null", which
	/// FillCardsFromJson reads as disabled.
	/// </summary>
	Hashtable MakeCardHash()
	{		
		Hashtable hashTable = new Hashtable(); 
		int iMyIndex = 0;//Always use the first card
		MinimizedCardController card = GamePlayMenu.GetInstance().opponentsController.m_vOpponents[iMyIndex];		
		for (int i = 0; i < Defs.MAX_CARDS; i ++)
		{
			string s = "null";
			if (card != null 
			    && card.IsCardEnabled(i) 
			    && card.m_vBallGroupData[i] != null)
			{
				s = card.m_vBallGroupData[i].ToJson();
			}
				
			hashTable["card"+i] = s;
			
		}
		return hashTable;
	}

	/// <summary>
	/// Draws without replacement, so the result is a permutation of 1 to Defs.MAX_DRAWN_BALLS; the
	/// int overload of Random.Range excludes its upper bound, keeping the index inside the
	/// shrinking list. For example with three balls: [1,2,3] and index 1 gives 2, then [1,3] and
	/// index 0 gives 1, then 3.
	/// </summary>
	public static int[] GetRandomizedBallList()
	{
		ArrayList avBallList = new ArrayList();
		int[] avRandomBallList = new int[Defs.MAX_DRAWN_BALLS];
		
		for (int i = 0; i < Defs.MAX_DRAWN_BALLS; i ++)
			avBallList.Add( (i+1) );
		
		for (int i = 0; i < Defs.MAX_DRAWN_BALLS; i ++)
		{
			int iRandomNumber = Random.Range(0, avBallList.Count);
			avRandomBallList[i] = (int)avBallList[iRandomNumber];
			avBallList.RemoveAt(iRandomNumber);
		}
		return avRandomBallList;
	}
	
	public void CheckToken()
	{
		AnalyseToken(false);		
	}
	
	public void ChangeToken()
	{
		AnalyseToken(true);
	}

	/// <summary>
	/// The current token only reasserts itself. Other players build a list of active ids, own id
	/// first then other seated players, and sort it so the order no longer depends on seat layout
	/// before TokenManager picks the next token. Only the picked player continues: it reloads the
	/// stored bet table, in the waiting state clears the bet of the id TokenManager reports as
	/// token at that moment, writes the room cookies and announces itself.
	/// </summary>
	public void AnalyseToken(bool bChange)
	{
		Log (">>>>>>>>>> CheckToken() entered");

		if (Player.m_data.Token) //I'm the one
		{
			Log ("I already am the token, so Ignore it!");
			SetTokenId(Player.m_data.iPlayerId);
			return ;
		}
		if(m_GamePlayMenu.GetRoomData() == null)			
			return ;
		Log(">>>>>>>>>> CheckToken() entered");
		
		int[] arAllPlayersIDs = null;
		arAllPlayersIDs = new int[m_GamePlayMenu.GetRoomData().GetActivePlayerAmount()];
		int iID = 0;

		//First of all, the player
		arAllPlayersIDs[iID] = Player.m_data.iPlayerId;
		Log (">>> Added: " + Player.m_data.sName);
		iID ++;
		
		//Then the opponents
		for (int i = 0; i < Defs.MAX_PLAYER ; i ++)
		{			
			if (m_GamePlayMenu.GetRoomData().vPlayers[i] != null
			    && m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId != Player.m_data.iPlayerId)
			{
				
				Log(">>> Added: " + m_GamePlayMenu.GetRoomData().vPlayers[i].sName);
				arAllPlayersIDs[iID] = m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId;
				iID ++;
			}
		}
		
		string resultDebug = string.Empty;
		for (int i = 0; i < arAllPlayersIDs.Length; i ++)
		{
			resultDebug += "["+arAllPlayersIDs[i]+"]  ";
		}
		Log("Change TOKEN list: " + resultDebug);
		System.Array.Sort(arAllPlayersIDs);
		
		int iNextToken = TokenManager.GetSelf().GetAnotherToken(arAllPlayersIDs, bChange); //get another ID to put as token
		Log("Selected: " + iNextToken);
			if (Player.m_data.iPlayerId != iNextToken) 			{
			return ; //hey.. wait man i'm not the token
		}		
		else
		{
			Log("Selected: " + iNextToken + " as a new token");

			CheatSystem.BlinkText(">>>>>>>>>> I'M TOKEEEEEEEN!!!!!!");
			LoadUserInfo(m_sUserCardJsonString);
			if (GamePlayMenu.GetInstance().m_pGameFlow.GetState() == StateFlow_e.ST_WAITING_RESOURCES) //set Token as zero because he can change his card
			{
				int iIndex = GetUserCardInfoIndex(TokenManager.GetTokenId());
				m_UserCardChecker[iIndex].Reset();
				RefreshPotValue();
			}
			// Defaults to the running-game state, which is also used when the conversion in the
			// try block throws.
			int iState = (int)BingoGameFlow.ToRoomState(StateFlow_e.ST_GAMERUNNING);
			try{
				iState = (int)BingoGameFlow.ToRoomState(GamePlayMenu.GetInstance().m_pGameFlow.GetState());
			}catch{
				iState = (int)BingoGameFlow.ToRoomState(StateFlow_e.ST_GAMERUNNING);
				Log("Error converting cookie to int (state)");
			}
			
			RoomCookieManager.SetCookie(Defs.GAME_ROOM_GAME_STATUS, iState + "", false);
			RoomCookieManager.SetCookie(Defs.GAME_ROOM_HOUSE_POT, m_GamePlayMenu.GetRoomData().GetCurrentPot() + "", false);		 
			RoomCookieManager.SetCookie(Defs.GAME_ROOM_GAME_BALL_INDEX, GamePlayMenu.GetInstance().GetCurrentBall() + "", false);
			RoomCookieManager.SetCookie(Defs.GAME_ROOM_TIME, m_GamePlayMenu.prepareGame.GetRemainingTime() + "", true);
			SetTokenId(Player.m_data.iPlayerId);
			SendTokenNotificationMessage();
			m_GamePlayMenu.OnTokenChanged();
			TimeoutSystem.StopTimeout();			
			
		}				
	}
	
	/// <summary>
	/// Staggers the watchdog by rank in the sorted id list. For example with ids 12, 3 and 7 and
	/// this player being 7, the sorted list is [3, 7, 12], the rank is 1 and the interval becomes
	/// 16 seconds. Seats are scanned from index 1.
	/// </summary>
	public void SetServerWaitTime()
	{
	
		string ss = string.Empty;
		int[] arAllPlayersIDs = new int[m_GamePlayMenu.GetRoomData().GetActivePlayerAmount()];
		int iID = 0;
		
		//Fisrt of all, the player
		arAllPlayersIDs[iID] = Player.m_data.iPlayerId;
		iID ++;

		for (int i = 1; i < Defs.MAX_PLAYER ; i ++)
		{			
			if (m_GamePlayMenu.GetRoomData().vPlayers[i] != null
			    && m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId != Player.m_data.iPlayerId)
			{				
				arAllPlayersIDs[iID] = m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId;
				ss += "[" + arAllPlayersIDs[iID] + "]  ";
				iID ++;
			}
		}
		Log("SetServerWaitTime TOKEN list: " + ss);
		System.Array.Sort(arAllPlayersIDs);
		for (int i = 0; i < arAllPlayersIDs.Length; i ++)
		{
			if (arAllPlayersIDs[i] == Player.m_data.iPlayerId)
			{
				m_fTimeToCheckToken = (float)(15 + i);
				Log ("m_fTimeToCheckToken = " + m_fTimeToCheckToken);
				break;
			}
		}
		Log("m_fTimeToCheckToken: " + m_fTimeToCheckToken);
	}

	/// <summary>
	/// Sums the bets of slots with a positive UserId. When that slot count differs from the room's
	/// active players, it first adds this player's bet as enabled cards times buy-in if missing,
	/// then drops slots whose ids are no longer seated. Example: active players 4, 2 and 11, slots
	/// {4:20, 9:10}, and this player 2 with 3 cards at buy-in 5; the pot goes 30, then 45, then 35
	/// once 9 is removed. The total is stored and shown, then broadcast through
	/// OnHousePotChange(0).
	/// </summary>
	public void RefreshPotValue() //Just the pot and the UserCardChecker
	{
		if (GamePlayMenu.GetInstance() == null)
		{
			Log("@@@@@@@@@@@@@@@@@@@@ GamePlayMenu instance is null");		
			return ;
		}
		
		if (GamePlayMenu.GetInstance().GetRoomData() == null)
		{
			Log("@@@@@@@@@@@@@@@@@@@@ GetRoomData instance is null");		
			return ;
		}
		int iPot = 0;
		int iNumOfUserChecker = 0; 
		for (int i = 0; i < Defs.MAX_PLAYER; i ++)
		{
			if (m_UserCardChecker[i].UserId> 0)
			{
				iPot += m_UserCardChecker[i].Bet;				
				iNumOfUserChecker ++;
			}
		}
		
		int iNumberOfActivePlayers = GamePlayMenu.GetInstance().GetRoomData().GetActivePlayerAmount();
		Log("[iNumberOfActivePlayers:" + iNumberOfActivePlayers + "]");
		
		if (iNumOfUserChecker != iNumberOfActivePlayers)		
		{
			Log("Something is wrogn [iNumberOfActivePlayers:" + iNumberOfActivePlayers + "]");
			//If the user checker doesnt have the current player, 
			bool isUserIncluded = false;
			for (int i = 0; i < Defs.MAX_PLAYER ; i ++)
			{	
				if (m_UserCardChecker[i].UserId == Player.m_data.iPlayerId)
				{
					isUserIncluded = true;
				}
			}
			
			if (!isUserIncluded)
			{
				AddUserBet(Player.m_data.iPlayerId, GamePlayMenu.GetInstance().playerCardController.GetEnabledCardAmount() * GamePlayMenu.GetInstance().GetRoomData().iBuyinAmount, false);				
				iPot += GamePlayMenu.GetInstance().playerCardController.GetEnabledCardAmount() * GamePlayMenu.GetInstance().GetRoomData().iBuyinAmount;
			}
				
			//Update the bet-checker cleaning players who left
			for (int i = 0; i < Defs.MAX_PLAYER ; i ++)
			{
				if (m_UserCardChecker[i].UserId == -1)
					continue;
				int iIdToFind = m_UserCardChecker[i].UserId; 
				bool isUserIncluded2 = true;
				Log("  # Testing Id = " + iIdToFind);
				for (int j = 0; j < Defs.MAX_PLAYER; j++)
				{
					if (GamePlayMenu.GetInstance().GetRoomData().vPlayers[j] == null)
						continue;
					int curPlayerId = GamePlayMenu.GetInstance().GetRoomData().vPlayers[j].iPlayerId;
					Log("      # roomdata.player[" + j + "].Id = " + curPlayerId);
					if (iIdToFind == curPlayerId)
					{
						isUserIncluded2 = false;
						break;
					}
				}
				// isUserIncluded2 stays true only when the slot's id was not found among the
				// room's seats.
				if (isUserIncluded2)
				{
					iPot -= m_UserCardChecker[i].Bet;
					m_UserCardChecker[i].Reset();
				}
			}
		}
		m_GamePlayMenu.GetRoomData().SetCurrentPot(iPot);
		m_GamePlayMenu.moneyController.SetHousePotInfo(iPot, true);
		OnHousePotChange(0);
	}

	/// <summary>
	/// Token only: removes from the token log every id that is not among the currently seated
	/// players, scanning seats from index 1.
	/// </summary>
	public void RefreshTokenValue()
	{		
		if (TokenManager.IsPlayerToken() == false)
			return ;		
		
		string ss = string.Empty;
		int[] arAllPlayersIDs = new int[m_GamePlayMenu.GetRoomData().GetActivePlayerAmount()];
		int iID = 0;
		arAllPlayersIDs[iID] = Player.m_data.iPlayerId;
		iID ++;
		for (int i = 1; i < Defs.MAX_PLAYER ; i ++)
		{			
			if (m_GamePlayMenu.GetRoomData().vPlayers[i] != null
			    && m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId != Player.m_data.iPlayerId)
			{		
				arAllPlayersIDs[iID] = m_GamePlayMenu.GetRoomData().vPlayers[i].iPlayerId;
				ss += "[" + arAllPlayersIDs[iID] + "]  ";
				iID ++;
			}
		}
		Log("Change TOKEN list: " + ss);
		//find the friend removed
		for (int i = 0; i < TokenManager.GetSelf().TokenLogList.Length; i ++)
		{
			int index = -1;
			for (int j = 0; j < arAllPlayersIDs.Length; j++)
			{
				if (TokenManager.GetSelf().TokenLogList[i] == arAllPlayersIDs[j])
				{
					index = j;
					break;
				}
			}
			if (index == -1)
			{
				TokenManager.GetSelf().RemoveIDFromLog(TokenManager.GetSelf().TokenLogList[i]);		
			}
		}
	}	

	public void OnUserJoin(string sJsonData)
	{
		if (Player.m_data.Token
		    && m_GamePlayMenu.m_pGameFlow.GetState() == StateFlow_e.ST_WAITING_RESOURCES
		    && m_GamePlayMenu.prepareGame.GetRemainingTime() < Defs.MIN_TIME_TO_USER_BUY)
		{
						
			// Announces the token and extends a short countdown so a new player has time to buy
			// cards.
			SendTokenNotificationMessage ();
			SendTimeRemainingMessage(COUNTDOWN_NEW_TIME);//15 seconds to start the game for the new user
		}
		
		// Staggers the watchdog again and prunes the token log for the new player list.
		SetServerWaitTime();
		RefreshTokenValue();
	}

	public void OnUserLeft(string sJsonData)
	{
		
		// In the waiting state the token clears the leaver's bet and recomputes the pot. An
		// election runs when the leaver was the token or only one player remains, then the flow is
		// told, the watchdog is restaged and the leaver leaves the token log.
		GameRoomPlayerData leftPlayer = GameRoomPlayerData.CreatePlayer(sJsonData);
		//If the player left the room and he is at 0 status
		if (Player.m_data.Token
		    && GamePlayMenu.GetInstance().m_pGameFlow.GetState() == StateFlow_e.ST_WAITING_RESOURCES //set Token as zero because he left
		    )
		{
			int iIndex = GetUserCardInfoIndex(leftPlayer.iPlayerId);
			m_UserCardChecker[iIndex].Reset();
			RefreshPotValue();
		}
		
		//Token handle
		if (leftPlayer.iPlayerId == TokenManager.GetTokenId())
		{
			CheckToken();			
		}else if (m_GamePlayMenu.GetRoomData().GetActivePlayerAmount() == 1)
		{
			CheckToken();
		}
		
		//check if the game can play
		m_GamePlayMenu.m_pGameFlow.OnPlayerLeft();
		SetServerWaitTime();
		TokenManager.GetSelf().RemoveIDFromLog(leftPlayer.iPlayerId);
	}

	/// <summary>
	/// Only for rooms at or below Defs.POT_BONUS_MINIMUM_USERS; the current pot times
	/// Defs.POT_BONUS_FACTOR is added as a bet, so a pot of 100 with a factor of 0.5 adds 50,
	/// recorded by the token as its own bet or sent to the token by anyone else.
	/// </summary>
	public void SendPotBonus()
	{
		if (GamePlayMenu.GetInstance().GetRoomData().GetActivePlayerAmount() <= Defs.POT_BONUS_MINIMUM_USERS)
		{
			int iRefund = GamePlayMenu.GetInstance().GetRoomData().GetCurrentPot();
			iRefund = (int)(iRefund * Defs.POT_BONUS_FACTOR);
			OnHousePotChange(iRefund);
		}
	}
	
	/// <summary>
	/// Debug start with a fixed ball list, looped back so this client also starts the round.
	/// </summary>
	public void DebugStartGame ()
	{ 
		Hashtable hashTable = new Hashtable();
		int[] list =  {1,2,3,4,5,16,17,18,19,20,31,32,33,34,35,46,47,48,49,50,61,62,63,64,65};
		hashTable["list"] = list;
		
		string sJsonString = MiniJSON.JsonEncode(hashTable);
		SendGameMessage(sJsonString, MESSAGE_TYPE_BALL_LIST, true);
	}
	
	/// <summary>
	/// Adds the class tag to every line written through Defs.Log.
	/// </summary>
	public void Log(string str)
	{
		Defs.Log("[GameMultiPlayerScript]" + str);		
		 
	}
}
