using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main menu with the profile, online counts and friend list. On entry it also shows any pending
/// reward popup.
/// </summary>
public class MainMenu : BingoMenuBase
{
    public GameObject MyProfilePanel;
    public GameObject MyFriendsPanel;
    public SpriteText ProfileNameLabel;
    public SpriteText ProfileMoneyLabel;
    public GameObject m_ProfileImage;
    public PopupDailyReward DailyPopupPanel;
    public PopupProfile m_pPopupProfile;
    public UIScrollList FriendList;
    public UIListItemContainer FriendItemPrefab;

    public GameObject RadioParent;
    private UIRadioBtn[] RadioButtons;

	public ArrayList Friends;
	//Online
	private bool m_bOnlyOnline;
	
	private string m_sOnlinePlayerText;
	private string m_sFriendsOnlineText;
	
	[SerializeField]
	private SpriteText OnlinePlayersLabel;
	[SerializeField]
	private SpriteText FriendOnlineLabel;
	
	public TrophiesMenu trophiesMenu;
	protected int ProfileId;
	
	public static bool m_bShowFirstTimeReward;
	public static bool m_bShowDailyReward = false;

    #region Friend Control

	/// <summary>
	/// Real time since startup of the last friend list fill; CheckFriendList compares against it.
	/// </summary>
	public float LastFriendUpdateTime
	{
		get
		{
			return m_fLastFriendUpdateTime;
		}
		set
		{
			m_fLastFriendUpdateTime = value;
		}
	}
	
	private float m_fLastFriendUpdateTime;
	
	protected override void Start()
	{
		base.Start();
		UtilityScript.SetGameObjectVisible(MyProfilePanel, false);
		UtilityScript.SetGameObjectVisible(MyFriendsPanel, false);
		
		// Index 0 is "all" and 1 is "online only". The filter methods rely on this order and need
		// at least two buttons.
		RadioButtons = RadioParent.gameObject.GetComponentsInChildren<UIRadioBtn>();
	}
	
	public override void InitLabels()
	{
		base.InitLabels();
		
		//Sources
		m_sOnlinePlayerText = Lokaki.GetText(8);
		m_sFriendsOnlineText = Lokaki.GetText(89);
	}

    #region Unity Callbacks

    public void Update()
    {
	
        // Same back key handling as the login screen: ignored while a popup is open.
        if(Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape))
        {
			if (guiController.GetCurrentPopup() != null) return;
			
			string sMsg = Lokaki.GetText(130);
			PopupInputDialog.ShowYesCancel(sMsg, OnConfirmExit);
			
        }
    }
	
	public void OnConfirmExit()
	{
		Application.Quit();
	}
	
    //Called when are "shown"
    protected override void OnEnable()
    {
        base.OnEnable();
    }
	
	//Called ALWAYS after "enable", all installation where made in OnEnable
    protected override void OnWake()
    {
        base.OnWake();
		
		if (Player.m_data != null)
        {
            ProfileMoneyLabel.Text = UtilityScript.CurrencyFormat(Player.m_data.iMoney);
        }
		FriendList.ScrollListTo(0f);
		// The prefab stays inactive; only its copies are placed in the list.
		FriendItemPrefab.gameObject.active = false;
		
		if (Player.m_data == null)
		{
			//Is not logged, player data is null.
			ResetUserData();
		}
    }

	private bool m_bAlreadyShowedPP = false;
	
    protected override void AfterEnable(UIPanelBase panel, EZTransition trans)
	{
        base.AfterEnable(panel, trans);
				
		// Rewards, profile, friend list and the panel animation run once per menu entry. Reset
		// clears the flag so they run again.
		if (!m_bAlreadyShowedPP)
		{
			if (m_bShowFirstTimeReward)
            {
				RequestFirstTimeReward();
            }
			else if (m_bShowDailyReward)
            {
                RequestDailyReward();
            }
			//Update the info in profile / and logged user buttons.
			RetrieveProfileInfo();
			RetrieveFriendList();
			
			m_bAlreadyShowedPP = true;
			
			//Animate
			AnimatePosition.Do(MyProfilePanel, EZAnimation.ANIM_MODE.By, new Vector3(-1.6f, 5, 0), new Vector3(-1.6f, 2.927061f, 0), EZAnimation.backOut, 0.7f, 0f, null, OnEndAnim);
			AnimatePosition.Do(MyFriendsPanel, EZAnimation.ANIM_MODE.By, new Vector3(0, -5, 0), new Vector3(0, -3.080073f, 0), EZAnimation.backOut, 0.7f, 0f, null, null);
		}
		
		//Update the current players online and the current time
		UpdatePlayerOnline();
		
		//There was money not saved in a previous play.
		PlayerMoneySaver.TryRecoverMoney();
		
		GeneralTest.GetSelf().OnMainMenuOpen();
	}

	#endregion

	#region Data & Update
	
	//Info coming from login.
	public void RetrieveProfileInfo()
	{
		FillProfileInfo();
	}
	
	//Creates the profile data if there is none yet
    public void FillProfileInfo()
    {
        if (Player.m_data == null)
		{
			Player.m_data = new GameRoomPlayerData();
			
			// Outside Android and iOS a fixed player id is assigned.
			if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
				Player.m_data.iPlayerId = 11;
			}
        }
    }
	
    //the profile infomation
    public void UpdateUserInfo()
    {
		if (Player.m_data == null) return;
		
		//Set Name
		ProfileNameLabel.Text = Player.m_sPlayerName;
		
		//Set Money
        ProfileMoneyLabel.Text = UtilityScript.CurrencyFormat(Player.m_data.iMoney);
		
		//Set Image
        UtilityWWW.LoadImage(m_ProfileImage, Player.m_data.m_sImage);
        Player.m_data.m_ProfileImage = m_ProfileImage;
    }
	
	protected void OnClickProfile()
	{
		m_pPopupProfile.ShowSelfProfile();
	}

    #endregion

    #region Friend List

    //Called when the friend list is showed
	public void RetrieveFriendList()
	{
		ClearFriendList();
		
		// Needs Player.m_data; FillProfileInfo creates it just before this call.
		if (Player.m_data.IsGuest())
        {
	        //Guests have no friends, so none are shown
			SetFriendOnlineAmount(0);
			return;
		}
		
		LordaRioFacade.RequestFriendList();

		// Stopped and restarted by name so only one loading animation runs.
		StopCoroutine("AnimateLoadingFriendList");
		StartCoroutine("AnimateLoadingFriendList");
	}
	
	//Empty Friend List. And Resets data holder arraylist.
	public void ClearFriendList()
	{
		FriendList.ClearList(true);
		Friends = new ArrayList();
	}

	public void FillFriendList(string jsonString)
	{
		StartCoroutine(_FillFriendList(jsonString));
	}
	
	//The real method to fill, so we can break this into several pieces of code in several frames (to avoid freezing everything)
	protected IEnumerator _FillFriendList(string jsonString)
	{
		// Cleared again because a reply can arrive after an earlier fill.
		ClearFriendList();
		
		//Update the last successful update time.
		LastFriendUpdateTime = Time.realtimeSinceStartup;
		
		// Yields spread the work over several frames; the list may be read while still partly
		// filled.
		yield return null;

		//Update
		if (jsonString != "null")
		{
			JsonObjectHelper jHelper = new JsonObjectHelper(jsonString);
			if (jHelper.IsInitialized())
			{
				ArrayList jsonList = jHelper.ToArray("data");
				yield return null;
				
				for (int i = 0; i < jsonList.Count; i++)
				{
					// Null entries are skipped without being counted.
					if (jsonList[i] == null) continue;
					JsonObjectHelper data = new JsonObjectHelper(jsonList[i]);
					
					yield return null;
					AddFriend(data);
					yield return null;
				}
			}
		}
		
		// Stops the loading dots before UpdateFriendsAmount rewrites the same label.
		StopCoroutine("AnimateLoadingFriendList");
		UpdateFriendsAmount();
		FilterDefault();
	}
	
	//Called EVERY time the friend list is showed, to refresh the data.
	public void CheckFriendList()
	{
		// A new request is sent only after FRIEND_LIST_UPDATE_INTERVAL seconds have passed since
		// the last fill.
		if (Time.realtimeSinceStartup - m_fLastFriendUpdateTime > Defs.FRIEND_LIST_UPDATE_INTERVAL)
		{
			LordaRioFacade.RequestFriendList();
		}
	}
	
	//receive the data from the server and add it to the list.
	public void AddFriend(JsonObjectHelper fdata)
	{
		//Missing information, invalid packet. (not added)
		if (fdata == null)
		{
			Defs.Log ("##########> Invalid Data");
			return;
		}
		
		int iMoney = 0; //temporal
		int friendSelfId = fdata.GetInt("id");
		FriendItem Aux = AddToFriendScrollList(friendSelfId, fdata.GetBool("online"), fdata.GetString("nick"), iMoney, fdata.GetString("avatarUrl"));
		Aux.Data = fdata;
        Player.m_Friends.AddAsFriend(friendSelfId);
		// Gold is requested only for positive friend ids.
		if (Aux != null && friendSelfId > 0)
		{
		    int[] cookies = new int[1] { Defs.UCOOKIES_GOLD_PLAYER };
			LordaRioFacade.RequestUserCookies(friendSelfId, cookies);
		}
	}
	
	public IEnumerator AnimateLoadingFriendList()
	{
		string sOriginalText = Color.white + Lokaki.GetText(132);
		
		int x = 0;
		while(true)
		{
			x++;
			x %= 4;
			FriendOnlineLabel.Text = sOriginalText + new string('.', x);
			yield return new WaitForSeconds(0.35f);
		}
	}
	
	public FriendItem AddToFriendScrollList(int id, bool bIsOnline, string sName, int iMoney, string Image)
	{
		//Construct ListItem
		UIListItemContainer newEntry = (UIListItemContainer) Instantiate(FriendItemPrefab);
		FriendList.AddItem(newEntry);
		
		//The item must be enabled to get its FriendItem component
		GameObject frindItemObject = newEntry.gameObject;
		// The earlier active state is restored afterwards, so the list keeps control of
		// visibility.
		bool wasDisabledBefore = !frindItemObject.active;
		if (wasDisabledBefore) frindItemObject.active = true;
		FriendItem aux = newEntry.GetComponent<FriendItem>();
		if (wasDisabledBefore) frindItemObject.active = false;
		
		Friends.Add(aux);
		
		//Update my content
		aux.UpdateInfo(id, bIsOnline, sName, iMoney, Image);
		
		return aux;
	}
	
	//if money is changed
	public void UpdateFriendMoney(int iUserID, int iGold)
	{
		// Only the first friend with a matching id is updated.
		for (int i = 0; i < Friends.Count; ++i)
		{
			FriendItem item = (FriendItem)Friends[i];
			if (item == null) continue;
			if (item.Data == null) continue;
			
			int iFriendID = item.Data.GetInt("id");
			
			if (iFriendID == iUserID)
			{
				//A friend is the one we are calling
				item.UpdateMoney(iGold);
				break;
			}
		}
		
		
	}
    #endregion

    #region Filter_Filter
    public void FilterOnlyOnline()
    {
		RadioButtons[1].Value = true;
        UpdateFilter(true);
    }
    public void FilterAll()
    {
        RadioButtons[0].Value = true;
        UpdateFilter(true);
    }
	
    protected void FilterDefault()
    {
		// If neither button is selected, the list falls back to showing all friends.
		if (!RadioButtons[0].Value && !RadioButtons[1].Value)
		{
			//By default.
			FilterAll();
		}
		else
		{
			UpdateFilter(true);
		}
    }
	
	public void UpdateFilter()
	{
		UpdateFilter(false);
	}

	public void UpdateFilter(bool bForce)
	{
		bool bSelectedOnlineButton = RadioButtons[1].Value;
		if (!bForce && m_bOnlyOnline == bSelectedOnlineButton)  //This was called, but the button was not changed.
		{
			return;
		}
        
        m_bOnlyOnline = bSelectedOnlineButton;
		// Items are only removed from the list, not destroyed, so Friends still holds every entry
		// and the filter can be switched back.
		FriendList.ClearList(false);
        foreach(FriendItem item in Friends)
        {
			bool bShow = true;
			
			if (bSelectedOnlineButton)
			{
				bShow = item.m_bIsOnline;
			}
			
			if (bShow)
			{
				FriendList.AddItem(item.gameObject);
			}
        }
    }
    #endregion

    #region Next Previous

    //Friend Next Button
    void nextFriendPage()
    {
        FriendList.ScrollToNextItem(1f, EZAnimation.EASING_TYPE.QuinticOut);
    }
	
    //Prev Button
    void prevFriendPage()
    {
        FriendList.ScrollToPrevItem(1f, EZAnimation.EASING_TYPE.QuinticOut);
    }
    #endregion

    #region Online
    public void UpdatePlayerOnline()
	{
		//This call will request the info
		LordaRioFacade.UpdateGameNetStats();
    }

    public void SetOnlinePlayerAmount(int iAmount)
	{
		//Online players
		string sHighlightMsg = UtilityScript.ReplaceParseColor(m_sOnlinePlayerText, "<amount>", UtilityScript.ThousandFormat(iAmount), Color.white, OnlinePlayersLabel.color);
		
        OnlinePlayersLabel.Text = sHighlightMsg;
    }

	public void UpdateFriendsAmount()
	{
		// An empty list shows the no-friends text instead of a zero count.
		if (Friends.Count == 0)
		{
			//No friends added
			FriendOnlineLabel.Text = Color.white + Lokaki.GetText(176);
		}
		else
		{
			//Count Online Friends.
			int iUserOnline = 0;
			foreach(FriendItem item in Friends)
			{
				if (item.m_bIsOnline) iUserOnline++;
			}
			
			SetFriendOnlineAmount(iUserOnline);
		}
	}
	
	public void SetFriendOnlineAmount(int iAmount)
	{
		//Online friends
		string sHighlightMsg = UtilityScript.ReplaceParseColor(m_sFriendsOnlineText, "<amount>", iAmount.ToString(), Color.white, FriendOnlineLabel.color);
		
        FriendOnlineLabel.Text = sHighlightMsg;
	}
	#endregion
	
    public void PlayNowButton()
    {
		guiController.MenuManager.BringIn("Game Room");
		GameRoom script = GameObject.Find("Game Room").GetComponentInChildren<GameRoom>();
		
		if (script != null)
		{
			script.PlayNowStatus = true;
		}
    }
	
    #region Trophy
    //When clicked in the trophy Button
    public void OnTrophiesClick()
    {
		trophiesMenu.OpenPanelForUser(Player.m_data.iPlayerId);
    }
    #endregion

    public void OnEndAnim(EZAnimation anim)
    {
        // Invoked by name one second after the profile animation ends, so RefreshUser must keep
        // its name.
        Invoke("RefreshUser", 1f);
    }

    public void ResetUserData()
    {
        ProfileNameLabel.Text   =   Lokaki.GetText (131);
        m_ProfileImage.renderer.material.mainTexture   =   null;
		
        ProfileMoneyLabel.Text = UtilityScript.CurrencyFormat(0);

        Player.UserData = null;
		ClearFriendList();
    }

    public void RefreshUser()
    {
        LordaRioFacade.RefreshUserData();
    }
	
    /// <summary>
    /// The next entry runs the first-time setup again. Both panels stay hidden until they animate
    /// in.
    /// </summary>
    public void Reset()
    {
        m_bAlreadyShowedPP = false;
        UtilityScript.SetGameObjectVisible(MyFriendsPanel, false);
        UtilityScript.SetGameObjectVisible(MyProfilePanel, false);
    }

    #region Daily Rewards

    // Shows the first time reward, or keeps it pending if the menu is not available yet.
    public static void RequestFirstTimeReward()
	{
		MainMenu Menu = null;
		
		// A null anywhere along the lookup or the popup panel keeps the flag set, so AfterEnable
		// shows the reward on the next menu entry.
		try
		{
            Menu = GameObject.Find("MainMenu").GetComponentInChildren<MainMenu>();
            Menu.DailyPopupPanel.ShowFirstTimeReward();
            m_bShowFirstTimeReward = false;
		}
		catch(System.NullReferenceException)
		{
			m_bShowFirstTimeReward = true;
		}
    }

    // Shows the daily reward, or keeps it pending if the menu is not available yet.
    public static void RequestDailyReward()
	{
		MainMenu Menu = null;
		
		// A null anywhere along the lookup or the popup panel keeps the flag set, so AfterEnable
		// shows the reward on the next menu entry.
		try
		{
            Menu = GameObject.Find("MainMenu").GetComponentInChildren<MainMenu>();
            Menu.DailyPopupPanel.ShowDailyReward();
            m_bShowDailyReward = false;
		}
		catch(System.NullReferenceException)
		{
			m_bShowDailyReward = true;
		}
    }
    #endregion
    #endregion

}
