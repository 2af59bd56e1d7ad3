/*
 * Simulates opponents: it owns a list of four or five Bot players, makes them join the room and
 * buy cards, deals their cards, lets each react to drawn balls and answers the summary handshake,
 * all by sending messages through the same callbacks real users use. Room events arrive through
 * the On* notification methods, which mostly act only in the countdown state or while
 * m_bBotsEnabled is set. A real user joining during countdown makes the bots leave. Bot coroutines
 * are started on this component, so each StopAllCoroutines here also stops them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BotManager : BingoGameComponentBase
{	
    /// <summary>
    /// Random.Range with ints excludes its upper bound, hence the + 1 in StartManager: each new
    /// list holds 4 or 5 bots.
    /// </summary>
    public       const int       BOT_MAX_AMOUNT = 5;
    public       const int       BOT_MIN_AMOUNT = 4;    
    
    public Bot[] m_pBotList;

    /// <summary>
    /// Id of the bot whose join was just announced, or -1; OnUserJoin treats a join arriving while
    /// it is set as that bot's own and clears it instead of kicking the bots.
    /// </summary>
    private int m_iBotJoinWaiting = -1;

    /// <summary>
    /// True while KickBotsProcess sends leave notices, so OnUserLeft does not react to the bots'
    /// own departures.
    /// </summary>
    private bool m_bBotsIsGettingOut = false;
    
    /// <summary>
    /// Becomes true when StartManager builds a new list and is not cleared in this class; JoinBots
    /// announces joins only when it is set.
    /// </summary>
    private bool m_bRejoinPlayers = false;
    
    /// <summary>
    /// Delay in seconds between the steps of joining, buying and kicking.
    /// </summary>
    private float fDebugQuickTime = 0.1f;

    private bool m_bBotsEnabled = false;

    #region startup
    /// <summary>
    /// Static handle to the instance that last ran Start.
    /// </summary>
    public static BotManager m_pSelf;
    public void Start()
    {        
        m_pSelf = this;
    }

    public static BotManager GetSelf()
    {
        return m_pSelf;
    }

    public override IEnumerator Init()
    {
        base.Init();
        StartManager();
        return null;
	}

	public override IEnumerator Deinit()
    {
        StopAllCoroutines();
		return base.Deinit();
	}

    /// <summary>
    /// Builds bots only when no list exists, so after Clean the next call spawns a new set; every
    /// call gives each bot a new random card amount.
    /// </summary>
    public void StartManager()
    {      
        GetSelf();
        if (m_pBotList == null)
        {            
            int iAmount = UnityEngine.Random.Range(BOT_MIN_AMOUNT, BOT_MAX_AMOUNT + 1);
            m_pBotList = new Bot[iAmount];
            for (int i = 0; i < iAmount; i++)
            {
                m_pBotList[i] = BotSpawner.SpawnBot(i);
            }
            m_bRejoinPlayers = true;
        }

        for (int i = 0; i < m_pBotList.Length; i++)
        {
            m_pBotList[i].ResetCardAmount();
        }
        Log("Bot Started!!");
    }

    /// <summary>
    /// Drops the bots so the next StartManager spawns new ones.
    /// </summary>
    public void Clean()
    {
        if (m_pBotList == null) return;

        for (int i = 0; i < m_pBotList.Length; i++)
        {
            m_pBotList[i] = null;
        }
        m_pBotList = null;
    }

    #endregion startup

    #region runinterations

    /// <summary>
    /// Send's Bot Join to room.. and buy cards...
    /// </summary>
    /// <returns></returns>
    public IEnumerator JoinBots()
    {
        Log("JoinBots started");
        // The buy-in is read once and used for every card bought.
        int iGold = GamePlayMenu.GetInstance().GetRoomData().iBuyinAmount;
        yield return new WaitForSeconds(fDebugQuickTime);
        foreach (Bot pBot in m_pBotList)
        {
            // Set before the join is announced so the resulting join notification is recognised as
            // the bot's.
            m_iBotJoinWaiting = pBot.iPlayerId;
            if (m_bRejoinPlayers == true)
            {
                GetUserHandle().OnUserJoinRoom(MiniJSON.JsonEncode(pBot.ToHashtable()));
            }

            yield return new WaitForSeconds(fDebugQuickTime);            
            string jsonString = MiniJSON.JsonEncode(GameMultiplayerScript.MakeHouosePotMsg(iGold , pBot.iPlayerId));
            // Each card is one house-pot message, 0.1s apart; a bot with 3 cards sends 3.
            for (int i = 0; i < pBot.m_iCardAmount; i++)
            {
                Log("Bot Bought a card!!!!");
                pBot.SendMessage(jsonString, GameMultiplayerScript.MESSAGE_TYPE_HOUSEPOT);
                yield return new WaitForSeconds(fDebugQuickTime);
            }
            yield return new WaitForSeconds(fDebugQuickTime);            
        }
        Log("JoinBots ended");
    }

    public IEnumerator StartRunning()
    {
        yield return new WaitForSeconds(fDebugQuickTime);
        while (true)
        {            
            yield return new WaitForSeconds(fDebugQuickTime);
        }
    }

    /// <summary>
    /// Disables the bots first so draw and sync events stop reaching them, then sends one leave
    /// notice per bot 0.1s apart and finally drops the list.
    /// </summary>
    public IEnumerator KickBotsProcess()
    {
        m_bBotsEnabled = false;
        m_bBotsIsGettingOut = true;
        foreach (Bot pBot in m_pBotList)
        {
            yield return new WaitForSeconds(fDebugQuickTime);
            Hashtable pHash = pBot.ToHashtable();
            GetUserHandle().OnUserLeftRoom(MiniJSON.JsonEncode(pHash));
        }

        m_bBotsIsGettingOut = false;
        // Cleaning after the loop keeps m_pBotList valid while it is iterated.
        Clean();
        CheckEnoughPlayer();
    }

    public void CheckEnoughPlayer()
    {
        if (GetGameMultipl().m_GamePlayMenu.GetRoomData().HasPlayerEnough() == false)
        {
        }
    }
    #endregion runinterations

    #region helpers

    public int GetBotAmount()
    {        
        // 0 when no list exists, as after the bots were kicked.
        if (m_pBotList == null) return 0;
        return m_pBotList.Length;
    }

    /// <summary>
    /// Starts the bots...
    /// </summary>
    public void StartBots()
    {        
        Log(
            "m_pBotList==null [" + (m_pBotList == null) + "] " + 
            " amount == Bot? [" + ((GetGameMultipl().m_GamePlayMenu.GetRoomData().GetActivePlayerAmount() - 1) == GetBotAmount()) + "] " + 
                " PlAmount: " + GetGameMultipl().m_GamePlayMenu.GetRoomData().GetActivePlayerAmount() +
                "  GetBotAmount: " + GetBotAmount()
        );
        // Stops a JoinBots or KickBotsProcess still running before joining again.
        StopAllCoroutines();
        m_bBotsEnabled = true;
        StartCoroutine(JoinBots());
        Log("Player join room");
    }


    public IEnumerator SendBingoOKMessage()
    {
        // After 3s each bot reports it finished, one every 2s, so with five bots the last report
        // goes out 11s after the start.
        yield return new WaitForSeconds(3);
        foreach (Bot pBot in m_pBotList)
        {
            Hashtable data = new Hashtable();
            data["message"] = "ok man.. I'm ready to receive bingo..";
            string jsonString = MiniJSON.JsonEncode(data);
            Log("BOT is ok.. CHECK.." + pBot.iPlayerId);
            pBot.SendMessage(jsonString, GameMultiplayerScript.MESSAGE_TYPE_BINGO_FINISH);
            yield return new WaitForSeconds(2);
        }
    }
    #endregion helpers

    #region notifications

    /// <summary>
    /// Calls take effect only where ENABLE_BOTS is defined. In countdown, bots start when none are
    /// enabled and at most one player is active, or restart when the active players are exactly the
    /// bots plus one. Example: 5 bots and 6 active players give 6 - 1 = 5, so StartBots runs again.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_BOTS")]
    public void OnPlayerJoinRoom()
    {
        Log("!!OnPlayerJoinRoom!!");
        
        if (GetGameMultipl().m_GamePlayMenu.m_pGameFlow.GetState() == StateFlow_e.ST_COUNTDOWN)
        {
            if (m_bBotsEnabled == true)
            {
                Log("Bot was Enabled...");
                if ((GetGameMultipl().m_GamePlayMenu.GetRoomData().GetActivePlayerAmount() - 1) == GetBotAmount())
                {
                    StartBots();
                }
                else
                {
                    Log("Player amount -1 == BotAmount!");
                }
            }
            else
            {
                Log("Bot wasn't Enabled...");
                if (GetGameMultipl().m_GamePlayMenu.GetRoomData().GetActivePlayerAmount() <= 1)
                {
                    StartBots();
                }
                else
                {
                    Log("Player amount > 1");
                }
            }
        }
        else
        {
            Log("State is not Countdown...");
        }
        PrintStats();
    }

    /// <summary>
    /// Deals each bot a fresh random card for every index below its m_iCardAmount; other slots get
    /// null, which Bot.SetBallGroupData turns into a disabled card. Example: with m_iCardAmount 2
    /// the message carries card0 and card1 as JSON and the string "null" for the rest. Each bot
    /// then sends its ready message and is registered with the opponents controller.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_BOTS")]
    public void OnGameSyncronization()
    {
        PrintStats();
        if (!m_bBotsEnabled)
        {
            return;
        }        
        
        foreach (Bot pBot in m_pBotList)
        {
            Hashtable pHash = new Hashtable();
            string sDebug = "null";
            for (int iCard = 0; iCard < Defs.MAX_CARDS; iCard++)
            {
                sDebug = "null";
                BallGroupData pBalls = null;
                if (iCard < pBot.m_iCardAmount)
                {
                    pBalls = PlayerCardBase.tempInit();
                    sDebug = pBalls.ToJson();
                }
                pBot.SetBallGroupData(iCard, pBalls);
                pHash["card" + iCard] = sDebug;
            }
            pHash["message"] = "r u Rdy?";
            pBot.SendMessage(MiniJSON.JsonEncode(pHash), GameMultiplayerScript.MESSAGE_TYPE_ARE_YOU_READY);
            GamePlayMenu.GetInstance().opponentsController.SetOpponentCard(pBot.iPlayerId, pBot);
        }

        PrintStats();
    }

    [System.Diagnostics.Conditional("ENABLE_BOTS")]
    public void OnBingo()
    {
    }

    [System.Diagnostics.Conditional("ENABLE_BOTS")]
    public void OnPrepareSummary()
    {        
        // Starts the bingo-finish replies only while bots are enabled.
        if (!m_bBotsEnabled) return;

        StartCoroutine(SendBingoOKMessage());
    }

    [System.Diagnostics.Conditional("ENABLE_BOTS")]
    public void OnDrawBall(int iNumber, int iBallIndex)
    {
        if (!m_bBotsEnabled) return;

        // Each bot checks the ball in its own coroutine; Bot.CheckNumberDrawn ignores the ball if
        // that bot is still handling a previous one.
        foreach (Bot pBot in m_pBotList)
        {            
            StartCoroutine(pBot.CheckNumberDrawn(iNumber));
        }

        // Counts balls drawn while bots are enabled.
        m_iDrawnBallCount++;
        Log("On Draw Ball");
    }

    protected int m_iDrawnBallCount = 0;
    /// <summary>    	
	/// Notify that one game client has connected. The method that read the Event "onUserJoinRoom"
	/// </summary>
	/// <remarks>
	/// Check if the game is on "OPEN ROOM" state, then will verify if has any bots, if is true.. stop the bots, remove the bots, and restart room
	/// </remarks>
    [System.Diagnostics.Conditional("ENABLE_BOTS")]
    public void OnUserJoin()
    {
        // A negative value means no bot join is pending, so the join came from a real user.
        if (m_iBotJoinWaiting < 0)
        {
            if (GetGameMultipl().m_GamePlayMenu.m_pGameFlow.GetState() == StateFlow_e.ST_COUNTDOWN)
            {
                StopAllCoroutines();
                Log("OnUserJoin... kicking bots");
                StartCoroutine(KickBotsProcess());
            }
        }
        else
        {
            m_iBotJoinWaiting = -1;
        }
        PrintStats();
    }

    /// <summary>    	
	/// Notify that one game client has disconnected. The method that read the Event "onUserLeftRoom"
	/// </summary>
	/// <remarks>
	/// If the game is in Colection process, and the bots are not leaving, the BotManager might be start again..
	/// </remarks>
    [System.Diagnostics.Conditional("ENABLE_BOTS")]
    public void OnUserLeft()
    {
        Log("OnUserLeft");
        // Skipped while bots are being kicked, since those departures are their own.
        if ((!m_bBotsIsGettingOut) && (GetGameMultipl().m_GamePlayMenu.m_pGameFlow.GetState() == StateFlow_e.ST_COUNTDOWN))
        {
            CheckEnoughPlayer();
        }
        
        PrintStats();
    }
    #endregion notifications

    #region Communitation helpers

    private UserHandleCallback pUserHandleCallback;
    /// <summary>    	
	/// Get the UserHandle callback object
	/// </summary>
	/// <returns>
	/// A <see cref="UserHandleCallback"/> The object.
	/// </returns>
    private UserHandleCallback GetUserHandle()
    {
        // Looked up once under the object named "Connector" and cached for later calls.
        if (pUserHandleCallback == null)
        {
            pUserHandleCallback = GameObject.Find("Connector").GetComponentInChildren<UserHandleCallback>();
        }
        return pUserHandleCallback;
    }

    private GameMultiplayerScript pGameMultiplayerScript;
    /// <summary>    	
	/// Get the GameMultiplayerScript callback object
	/// </summary>
	/// <returns>
	/// A <see cref="GameMultiplayerScript"/> The object.
	/// </returns>
    private GameMultiplayerScript GetGameMultipl()
    {
        // Same cached lookup, under the object named "GamePlayMenu".
        if (pGameMultiplayerScript == null)
        {
            pGameMultiplayerScript = GameObject.Find("GamePlayMenu").GetComponentInChildren<GameMultiplayerScript>();
        }
        return pGameMultiplayerScript;
    }

    private RoomHandleCallback pRoomHandleCallback;
    /// <summary>    	
	/// Get the RoomHandleCallback callback object
	/// </summary>
	/// <returns>
	/// A <see cref="RoomHandleCallback"/> The object.
	/// </returns>
    private RoomHandleCallback GetRoomHandleCallback()
    {
        if (pRoomHandleCallback == null)
        {
            pRoomHandleCallback = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
        }
        return pRoomHandleCallback;
    }
    #endregion Communitation helpers

    #region debug?

    /// <summary>
    /// Writing the logs for the Bots...
    /// </summary>
    /// <remarks>
    /// Debug only..
    /// </remarks>
    /// <param name="sMessage">message diry</param>
    public void Log(string sMessage)
    {
        // Prefixes bot messages so they stand out in the shared log.
        Defs.Log("BOT " + sMessage);
    }
    
    /// <summary>
    /// Writing the logs for the Bots...
    /// </summary>
    /// <remarks>
    /// Debug only..
    /// </remarks>
    public void PrintStats()
    {        
        // Collects the flags into one line; the list length is added only when a list exists.
        string sStats = string.Empty;
        sStats += "BotEnabled[" + m_bBotsEnabled + "] ";
        sStats += "BotGettingOut[" + m_bBotsIsGettingOut + "] ";
        sStats += "BotJoinWait[" + m_iBotJoinWaiting + "] ";
        if (m_pBotList != null)
        {
            sStats += "BotLenght[" + m_pBotList.Length + "] ";
        }
        Log("BOT Stats: " + sStats);
    }
    #endregion debug?
}
