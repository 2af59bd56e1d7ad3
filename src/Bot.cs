using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// A simulated player. It reports marks and bingos through the same message callback that real
/// clients use.
/// </summary>
public class Bot : GameRoomPlayerData , IBingoCardController
{    

    #region Accessor

    public int m_iCardAmount = 0;
    
    protected bool[] m_vEnabledCards = new bool[Defs.MAX_CARDS];

    protected BallGroupData[] m_vBallGroupData = new BallGroupData[Defs.MAX_CARDS];

    protected static BallGroupData m_DefaultBalls;

    protected int[] m_vCorrectAmount = new int[Defs.MAX_CARDS];

    protected static float m_fWaitTime;
    
    protected bool m_bRunningCoroutine = false;    
    #endregion Accessor
    
    #region Functions
    /// <summary>    	
	/// The constructor.
    /// 
    /// can instantiate a bots amount of cards.
	/// </summary>
	public Bot () : base()
    {        
        // The int Range max is exclusive, so a bot has 1 to 4 cards and ids from 1324 to 9999.
        m_iCardAmount = UnityEngine.Random.Range(1, 5);        
        iPlayerId = UnityEngine.Random.Range(1324, 10000);
        iPlayerFsId = UnityEngine.Random.Range(1324, 10000);
        m_sImage = ("http://webui.social.lordario.com//user_image_data.php?sn_id=0&user_id=" + UnityEngine.Random.Range(100000, 300000));
        sName = "Obeta" + UnityEngine.Random.Range(0, 6);
        // The default balls and the mark delay are static. They are set by the first bot and
        // shared by all bots. m_fWaitTime is 0.9 s.
        if (m_DefaultBalls == null)
        {
            m_DefaultBalls = PlayerCardBase.tempInit();
            m_fWaitTime = 900 * 1f / 1000;            
        }
    }

    public void SetProps(int iId, int iSfId, string sImage, string sName)
    {
        ResetCardAmount();
        iPlayerId   = iId;
        iPlayerFsId = iSfId;
        m_sImage    = sImage;
        this.sName = sName;
    }
    
    /// <summary>    	
	/// Reset the amount of cards, a new random amount.
	/// </summary>
    public void ResetCardAmount()
    {
        m_iCardAmount = UnityEngine.Random.Range(1, 5);
    }
    
    /// <summary>    	
	/// Sends a message to the user handle callback.
	/// </summary>
	/// <remarks>
	/// This function is a translator from the Bot's message system, to the game client message system.	
	/// </remarks>
	/// <param name="messageData">
	/// A <see cref="System.String"/> game encoded.
	/// </param>
	public void SendMessage(string messageData, int iType)
    {
        // Wraps the payload in userId/type/data JSON and passes it to the user handler as if it
        // had arrived from the network.
        Hashtable messageHT = new Hashtable();
        messageHT["userId"] = iPlayerId;
        messageHT["type"] = iType;
        messageHT["data"] = messageData;

        string jsonMessage = MiniJSON.JsonEncode(messageHT);
        GetUserHandle().OnGameMessageReceived(jsonMessage);
    }

    /// <summary>    	
	/// Debug function to get the bot.
	/// </summary>
	/// <returns>
	/// A <see cref="System.String"/>
	/// </returns>
    public string getPrint()
    {
        return string.Empty;
    }
    
    /// <summary>    	
	/// Sets a BallGroupData by card. 
	/// </summary>
	/// <remarks>
	/// Also sets if this Card is Enabled or Disabled. If the BallGroupData is equals to null, it will create a random card data.
	/// </remarks>
	/// <param name="iIndex">
	/// The card index on bots array.
	/// </param>
	/// <param name="balls">
	/// The BallGroupData Disired.
	/// </param>
	public void SetBallGroupData(int iIndex, BallGroupData balls)
    {
        // A null input leaves the card disabled but points it at the shared default data, so the
        // array never holds null for this index. The mark count restarts at 0 either way.
        if (balls == null)
        {
            balls = m_DefaultBalls;
            SetCardEnabled(iIndex, false);
        }
        else
            SetCardEnabled(iIndex, true);
        m_vCorrectAmount[iIndex] = 0;
        m_vBallGroupData[iIndex] = balls;
    }

    public IEnumerator CheckNumberDrawn(int iNumber)
    {
        // Only one check runs at a time per bot. A number drawn while the previous check is still
        // running is skipped entirely.
        if (m_bRunningCoroutine) yield break;
        m_bRunningCoroutine = true;
        
        // The reaction delay is 0.2 s or 0.5 s, each with equal chance.
        bool bIsSmart = UnityEngine.Random.Range(0, 2) == 0;// 50%
        if (bIsSmart)
        {
            yield return new WaitForSeconds(200 * 1f / 1000);
        }
        else
        {
            yield return new WaitForSeconds(500 * 1f / 1000);
        }

        for (int i = 0; i < Defs.MAX_CARDS; i++)//check all card.. waiting
        {
            if (IsCardEnabled(i))
            {
                BallData pBallData = null;
                if (m_vBallGroupData[i].TryGetValue(iNumber, out pBallData))
                {
                    OnNumberMarked(i, pBallData.m_Coord.row, pBallData.m_Coord.col, BallData.STATES.Correct);
                    // Waits 0.9 s after each marked card before checking the next one.
                    yield return new WaitForSeconds(m_fWaitTime);
                }
            }
        }
        m_bRunningCoroutine = false;
    }

    public void OnNumberMarked(int iCardIndex, int row, int col, BallData.STATES state)
    {
        Hashtable pHash = GameMultiplayerScript.MakeCardNumberChangeMsg(iCardIndex, (int)state, row, col);
        string jsonString = MiniJSON.JsonEncode(pHash);
        SendMessage(jsonString, GameMultiplayerScript.MESSAGE_TYPE_BALL_MARKED);

        // Each mark adds to the card's count. CheckBingo uses this count to skip the checker until
        // enough cells are marked.
        m_vCorrectAmount[iCardIndex]++;
        CheckBingo(iCardIndex);
    }

    protected void CheckBingo(int iCard)
    {
        var gameMode = GamePlayMenu.GetInstance().GetBingoMode();

        // In sequence mode, BingoChecker is consulted only from 5 marks on; a result of -1 means
        // no line. Full card mode needs 25 marks and does not ask the checker.
        if (gameMode == BingoChecker.BINGO_MODE.Sequence && m_vCorrectAmount[iCard] >= 5)
        {
            if (BingoChecker.HasBingo(m_vBallGroupData[iCard].m_vBallData,gameMode)!=-1)
            {
                OnLineBingo();
            }
        }
        else if (gameMode == BingoChecker.BINGO_MODE.FullCard)
        {
            if (m_vCorrectAmount[iCard] >= 25)
            {
                OnFullBingo();
            }
        }
    }

    protected void OnLineBingo()
    {
        GamePlayMenu.GetInstance().OnFirstBingo(iPlayerId, false);
    }

    protected void OnFullBingo()
    {
        GamePlayMenu.GetInstance().OnBingoCalled(iPlayerId, false);//can BotBingoCheck
    }

    public bool IsCardEnabled(int iIndex)
    {
        return m_vEnabledCards[iIndex];
    }

    public void OnNumberMarked(PlayerCardBase card, int row, int col, BallData.STATES state, bool bAnimate)
    {
    }

    /// <summary>
    /// Only reports whether the card is enabled; nothing is stored.
    /// </summary>
    public bool SetCurrentCardIndex(int iIndex)
    {
        if (m_vEnabledCards[iIndex] == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>    	
	/// Sets one card enabled or disabled.
	/// </summary>
	/// <param name="iIndex">
	/// The index of the illegible card. 
	/// </param>
	/// <param name="bEnable">
	/// Enable or Disable.
	/// </param>
	public void SetCardEnabled(int iIndex, bool bEnable)
    {
        m_vEnabledCards[iIndex] = bEnable;
    }

    public BallGroupData GetBallGroupData(int iIndex)
    {
        return m_vBallGroupData[iIndex];
    }

    #endregion Functions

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
        // GameObject.Find returns null when "Connector" is absent, and the chained call would then
        // throw.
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
}
