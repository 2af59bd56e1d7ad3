/*
 * Shows a player's profile popup, for the local player or a friend, filling labels first from
 * local data and then from two server replies. ShowSelfProfile or ShowPlayerProfile opens the
 * panel, hides the content behind a loading screen, sets the values already known and requests
 * user cookies and leaderboard info. OnUserCookieInfoReceived fills time, bingo, rounds and money,
 * and OnPlayerLeaderboardInfoReceived fills ranking, points and the achievement count. Each reply
 * sets its own flag, and CheckLoadScreen reveals the content once both have arrived, while a
 * one-second Invoke of UpdateContent reveals it in any case. The store and trophy buttons close
 * the popup and leave their action to OnHide.
 */
using UnityEngine;
using System.Collections;

public class PopupProfile : BingoPopupBase
{
    public MainMenu MainMenuPanel;

    public SpriteText m_LabelName;
    public SpriteText m_LabelPoints;
    public SpriteText m_LabelRanking;
    public SpriteText m_LabelMoney;
    public SpriteText m_LabelTime;
    public SpriteText m_LabelRounds;
    public SpriteText m_LabelBingo;
    public SpriteText m_LabelAchievement;
    public GameObject m_PlayerImage;

    public GameObject m_Content;

    public UIButton m_GetMoreButton;
    public UIButton m_TrophyButton;
    public UIButton m_AchievementButton;
    public UIButton m_SingleAchievementButton;
    /// <summary>
    /// Id of the profile being shown; it is used for the cookie request, the trophies menu and the
    /// achievements command.
    /// </summary>
    private int m_iPlayerId;
    /// <summary>
    /// Set by OpenStore so that OnHide opens the gold pack panel once the popup has closed.
    /// </summary>
    private bool m_bOpenStoreAfterHide;

    public Store store;
    
    /// <summary>
    /// Reply flags for the two server requests; RequestUserCookies clears both, and CheckLoadScreen
    /// waits until both are true.
    /// </summary>
    private bool m_bUserCookieInfo;
    private bool m_bLeaderboardInfo;

    /// <summary>
    /// Each write-only property below formats its value straight into a label, so assigning one
    /// refreshes the screen at once.
    /// </summary>
    public string sName { set { m_LabelName.Text = value; } }
    public int iPoints { set { m_LabelPoints.Text = value.ToString(); } }
    /// <summary>
    /// Ranking is shown with a trailing º, so 3 becomes "3º".
    /// </summary>
    public int iRanking { set { m_LabelRanking.Text = value.ToString() + "º"; } }
    public int iMoney { set { m_LabelMoney.Text = UtilityScript.CurrencyFormat(value); } }
    public int iTime
    {
        set
        {
            // The value is a count of minutes; for 135, TotalHours is 2.25, floored to 2, and
            // Minutes is 15, and these replace the <hours> and <minutes> tokens in the localized
            // format.
            System.TimeSpan pTimeSpan = new System.TimeSpan(0, value,0);
            m_LabelTime.Text = m_sTimeFormatText.Replace("<hours>",System.Math.Floor(pTimeSpan.TotalHours).ToString()).Replace("<minutes>",pTimeSpan.Minutes.ToString());
        }
    }
    public int iRounds { set { m_LabelRounds.Text = value.ToString(); } }
    public int iBingo { set { m_LabelBingo.Text = value.ToString(); } }
    public int iAchivements { set { m_LabelAchievement.Text = value.ToString(); } }
    public string sImage { set { UtilityWWW.LoadImage(m_PlayerImage, value); } }

    public TrophiesMenu trophiesMenu;
    private string m_sTimeFormatText;
    /// <summary>
    /// -1 means there is no trophy panel to open; OnTrophiesClick stores the profile's player id
    /// here for OnHide.
    /// </summary>
    private int m_iTrophyIdToShow = -1;

    public override void InitLabels()
    {
        base.InitLabels();
        // Localized text holding the <hours> and <minutes> tokens that the iTime setter fills in.
        m_sTimeFormatText = Lokaki.GetText(95);
    }

    protected override void Start()
    {
        base.Start();
    }

    protected void OnDisable()
    {
        // Closes the loading screen so it does not stay up when the popup is disabled before its
        // content was revealed.
        LoadingScreen.Close();
    }

    protected override void OnHide(EZAnimation animation)
    {
        base.OnHide(animation);

        // Deferred actions run only after the hide animation; the store request wins if both were
        // set, and each one is cleared so it runs once.
        if (m_bOpenStoreAfterHide)
        {
            store.OpenGoldPackPanel();
            m_bOpenStoreAfterHide = false;
        }
        else if (m_iTrophyIdToShow != -1)
        {
            trophiesMenu.OpenPanelForUser(m_iTrophyIdToShow);
            m_iTrophyIdToShow = -1;
        }
    }

    public void SetProfileInfo(string sName, int iPoints, int iRanking, int iMoney,
                                int iTime, int iRounds, int iBingo, int iAchivements, string sImage)
    {
        this.sName = sName;
        this.iPoints = iPoints;
        this.iRanking = iRanking;
        this.iMoney = iMoney;
        this.iTime = iTime;
        this.iRounds = iRounds;
        this.iAchivements = iAchivements;
        this.iBingo = iBingo;
        this.sImage = sImage;
    }

    public void SetProfileInfo(string sName, int iPoints, int iRanking, int iMoney,
                                int iTime, int iRounds, int iBingo, int iAchivements)
    {
        // Passes an empty image string to the full overload.
        SetProfileInfo(sName, iPoints, iRanking, iMoney, iTime, iRounds, iBingo, iAchivements, string.Empty);
    }


    public void ShowSelfProfile()
    {
        base.OpenPanel();
        GameRoomPlayerData pData = Player.m_data;

        m_iPlayerId = pData.iPlayerId;

        OnShowProfile();
        // Points, ranking and achievements start at 0 until the leaderboard reply fills them; the
        // cookie reply also replaces the other stats.
        SetProfileInfo(pData.sName, 0, 0, pData.iMoney, pData.m_iTimePlayed, pData.m_iRoundsPlayed, pData.m_iBingoWon, 0);
        sImage = pData.m_sImage;
        RequestUserCookies(pData.iPlayerId);
    }

    public void ShowPlayerProfile(FriendItem data)
    {
        base.OpenPanel();
        m_iPlayerId = data.PlayerID;

        OnShowProfile();
        // Only the name is known locally for a friend, so every stat starts at 0 until the server
        // replies.
        SetProfileInfo(data.FullName, 0, 0, 0,
                        0, 0, 0, 0);
        // A friend's image is queued for download rather than loaded through the sImage setter.
        UtilityWWW.AddToList(new ImageToDownload(m_PlayerImage, data.m_sImage));
        RequestUserCookies(m_iPlayerId);
    }

    protected void OnShowProfile()
    {
        // The content stays hidden behind the loading screen until UpdateContent reveals it,
        // either after one second or earlier through CheckLoadScreen, whichever runs first.
        m_Content.SetActiveRecursively(false);
        LoadingScreen.Show(Lokaki.GetText(172),false);
        Invoke("UpdateContent",1f);
    }

    protected void UpdateContent()
    {
        m_Content.SetActiveRecursively(true);
        LoadingScreen.Close();
        m_GetMoreButton.gameObject.SetActiveRecursively(false);
        m_TrophyButton.gameObject.SetActiveRecursively(true);
        m_TrophyButton.gameObject.SetActiveRecursively(false);
        m_AchievementButton.gameObject.SetActiveRecursively(false);
        m_SingleAchievementButton.gameObject.SetActiveRecursively(true);
    }

    protected void RequestUserCookies(int iPlayerID)
    {
        // The four cookie ids requested here match the four keys that OnUserCookieInfoReceived
        // handles.
        int[] aCookieIDs = new int[4];

        //bingo's 
        aCookieIDs[0] = Defs.UCOOKIES_BINGOS_WON;

        //rounds played
        aCookieIDs[1] = Defs.UCOOKIES_ROUNDS_PLAYED;

        //time played
        aCookieIDs[2] = Defs.UCOOKIES_TIME_PLAYED;

        //money earned
        aCookieIDs[3] = Defs.UCOOKIES_GOLD_PLAYER;

        // Both flags are cleared before the requests go out, so CheckLoadScreen waits for both
        // replies to this request.
        m_bUserCookieInfo = m_bLeaderboardInfo = false;

        LordaRioFacade.RequestUserCookies(m_iPlayerId, aCookieIDs);
        LordaRioFacade.RequestUserLeaderboardsInfo(iPlayerID, 1);
    }

    private void CheckLoadScreen()
    {
        // Each reply calls this, and the content is revealed only after the second of the two has
        // arrived.
        if (m_bUserCookieInfo && m_bLeaderboardInfo)
        {
            m_bUserCookieInfo = m_bLeaderboardInfo = true;

            UpdateContent();
        }
    }

    public void OnUserCookieInfoReceived(string jsonString)
    {
        m_bUserCookieInfo = true;

        // The stats are reset first, so a reply that lacks some key shows 0 for it instead of a
        // value left over from an earlier profile.
        iTime = 0;
        iBingo = 0;
        iRounds = 0;
        iMoney = 0;

        // An empty reply still counts as received, so the load check runs before returning.
        if (jsonString == string.Empty || jsonString == "{}")
        {
            Log("Json == null!!!");
            CheckLoadScreen();
            return;
        }

        JsonObjectHelper jHelper = new JsonObjectHelper(jsonString);

        if (jHelper != null)
        {
            Log("jHelper != null");
            // The reply holds a "data" array whose entries each carry an integer "key" and a
            // string "value".
            System.Collections.ArrayList jsonList = jHelper.ToArray("data");

            if (jsonList != null)
            {
                Log("jsonList != null");
                for (int i = 0; i < jsonList.Count; i++)
                {
                    if(jsonList[i] == null)
                        continue;

                    JsonObjectHelper resultHelper = new JsonObjectHelper(jsonList[i]);

                    int iKeyId = resultHelper.GetInt("key");
                    string sValue = resultHelper.GetString("value");

                    int iValue = 0;

                    // A missing or empty value counts as 0; a non-numeric one makes int.Parse
                    // throw a FormatException, which skips the rest of this method, including
                    // CheckLoadScreen.
                    if (sValue != null && sValue != string.Empty)
                    {
                        iValue = int.Parse(sValue);
                    }

                    // Keys other than the four requested ones are ignored, and if a key repeats,
                    // the last entry wins.
                    switch (iKeyId)
                    {
                        case Defs.UCOOKIES_TIME_PLAYED: //time played
                            iTime = iValue;
                            break;
                        case Defs.UCOOKIES_BINGOS_WON:  //bingo's
                            iBingo = iValue;
                            break;
                        case Defs.UCOOKIES_ROUNDS_PLAYED: //rounds played
                            iRounds = iValue;
                            break;
                        case Defs.UCOOKIES_GOLD_PLAYER:  //money earned
                            iMoney = iValue;
                            break;
                    }
                }
            }
        }

        CheckLoadScreen();
    }

    /// <summary>
    /// An error reply is handled as an empty one, so ranking, points and achievements show 0 and
    /// the load check still runs.
    /// </summary>
    public void OnPlayerLeaderboardInfoError(string jsonString)
    {
        //assume default
        OnPlayerLeaderboardInfoReceived(null);
    }

    public void OnPlayerLeaderboardInfoReceived(string jsonString)
    {
        m_bLeaderboardInfo = true;
        if (jsonString == null || jsonString == string.Empty)
        {
            Log("leaderbord info as default...");
            iAchivements = 0;
            iRanking = 0;
            iPoints = 0;
            CheckLoadScreen();
            return;
        }

        Log("leaderbord info as custom...");

        JsonObjectHelper jsonHelper = new JsonObjectHelper(jsonString);

        int iGameSetId = jsonHelper.GetInt("gameSetId");
        int iUserPlace = jsonHelper.GetInt("userPlace");
        int iHighScore = jsonHelper.GetInt("highScore");
        int iUserId = jsonHelper.GetInt("userId");
        string sArchievementList = jsonHelper.GetString("achievementList");

        // Achievements are counted as the non-empty comma-separated entries, so "3,7,,12" gives 3.
        string[] aAchievements = sArchievementList.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

        iAchivements = aAchievements.Length;
        iRanking = iUserPlace;
        iPoints = iHighScore;

        CheckLoadScreen();
    }

    public void OpenStore()
    {
        // The store opens from OnHide, after this popup has finished closing.
        BingoUIBase.guiController.CloseCurrentPopup();
        m_bOpenStoreAfterHide = true;
    }

    public void OnTrophiesClick()
    {
        BingoUIBase.guiController.CloseCurrentPopup();
        // Stores the shown player's id so OnHide opens that user's trophies panel.
        m_iTrophyIdToShow = m_iPlayerId;
    }

    public void OnAchievementClick()
    {
        // Passes the shown player's id, as text, to the app command "jumpToAchievements".
        LordaRioFacade.ExecAppCommand("jumpToAchievements", m_iPlayerId.ToString());
        Log("\tachievement ");
    }
}
