/*
 * Receives callbacks that carry JSON strings, parses them with JsonObjectHelper and pushes the
 * results into Player.m_data, the main menu and the facade. It also draws an on-screen overlay: an
 * FPS, money and heap line when m_DisplayFPS is set, with the FPS measured in Update, and a column
 * of callback labels when m_DebugPrints is set. The server date from the initialization callback
 * is kept and read through ServerDate.
 */
using UnityEngine;

public class LordaRioHandleCallback : MonoBehaviour 
{
	public MainMenu m_MainMenu;
	public bool m_DisplayFPS = true;

	public bool m_DebugPrints;
	private string sCallback1 = "---------";
	private string sCallback2 = "---------";
	private string sCallback3 = "---------";
	private string sCallback4 = "---------";
	private string sCallback5 = "---------";
	private string sCallback6 = "---------";
	private float updateInterval;
	private double lastInterval;
	private float frames;
	private double fps;	
	
	/// <summary>
	/// Stays null until OnLordaRioSdkInitialized stores the "date" field.
	/// </summary>
	public string m_sServerDate = null;

	public PurchasesHandleCallback m_PurchaseHandler;	
	public UserHandleCallback m_UserHandler;
	public RoomHandleCallback m_RoomHandler;
	
	public string ServerDate
	{
		get
		{
			return m_sServerDate;
		}
	}
	
	public void Log(string str)
	{
		Defs.Log("[LordaRioHandleCallback]"+str);
	}	
	
	/// <summary>
	/// Rows are 30 pixels apart, so an iCount of 3 gives y 90.
	/// </summary>
	private int GetPosY(int iCount)
	{ 
		int iSpace = 30;
		return iCount*iSpace;
	}
	
	void OnGUI() 
	{  
		if (m_DisplayFPS)
		{ 
			int iMoney = 0;
			if(Player.m_data != null)
			{
				iMoney = Player.m_data.iMoney;
			}
			GUILayout.Label ("                                   " +fps.ToString ("f2")+ "  MONEY: " + iMoney 
				+" HEAP: "+UnityEngine.Profiler.usedHeapSize);
		}
		
		if (m_DebugPrints == false)
		{
			return;	
		}
		
		
		int posX,iCount; 
		posX = 350;
		iCount = 0; 
		// iCount++ is a post-increment, so the first label sits at y 0 and each following label
		// one row lower.
		GUI.Label(new Rect(   posX-30, GetPosY(iCount++), 600,50), "Some Callbacks" );
		GUI.Label(new Rect(   posX, 	GetPosY(iCount++), 600,50), sCallback1  );
		GUI.Label(new Rect(   posX, 	GetPosY(iCount++), 600,50), sCallback2  );
		GUI.Label(new Rect(   posX-30, 	GetPosY(iCount++), 600,50), "Game Param" );
		GUI.Label(new Rect(   posX, 	GetPosY(iCount++), 600,50), sCallback3  );
		
		GUI.Label(new Rect(   posX-30, 	GetPosY(iCount++), 600,50), "Multiplayer room" );
		GUI.Label(new Rect(   posX, 	GetPosY(iCount++), 600,50), sCallback4  );
		
		GUI.Label(new Rect(   posX-30, 	GetPosY(iCount++), 600,50), "Player Updates" );
		GUI.Label(new Rect(   posX, 	GetPosY(iCount++), 600,50), sCallback5  );
		GUI.Label(new Rect(   posX, 	GetPosY(iCount++), 600,50), sCallback6  );
	}

	// Use this for initialization
	void Start () 
	{
		updateInterval = 0.5f;
 	  	lastInterval = Time.realtimeSinceStartup;
   		frames = 0;		
		
		if (!m_MainMenu)
		{
			UtilityScript.LogError("Main Menu not Set!!!!!");	
		}
	}
	
	// used to get the LordaRioHandleCallback
	public static LordaRioHandleCallback Global()
	{
		// Requires a GameObject named "Connector" in the scene; GameObject.Find returns null
		// otherwise, and this call then throws.
		return GameObject.Find("Connector").GetComponentInChildren<LordaRioHandleCallback>();
	}
	
	void updateFPS()
	{
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		// The rate is recomputed only after more than updateInterval (0.5 s) has passed: 30 frames
		// over 0.6 s gives fps 50, and then the counter restarts.
		if( timeNow > lastInterval + updateInterval ) 
		{
			fps = frames / (timeNow - lastInterval);
			frames = 0;
			lastInterval = timeNow;
		}
	}
	
	void Update () 
	{
		if (m_DisplayFPS)
		{ 			
			updateFPS();
		}
	}
	
	void onGameAchievementListUpdated(string sAchievementList)
	{
		sCallback2 = "AchievedList ["+sAchievementList+"]";		
	}
	
	public void onGameCookieDownloadSucceeded (string jsonString)
	{
		JsonObjectHelper json = new JsonObjectHelper(jsonString);
		int iKey = json.GetInt("key");
		string sValue = string.Empty;
		// A null cookie for any key except the created marker is written back as "0", and nothing
		// local changes. The created key falls through to the switch so that its null case can
		// reset the cookies.
		if(iKey != Defs.UCOOKIES_COOKIES_CREATED && json.IsNull("cookie"))
		{
			// NULL cookies are given zero
			LordaRioFacade.SetUserData(iKey, "0"); 
			return;	
		}
		
		sValue = json.GetString("cookie");	
		
		switch(iKey)
		{
			case Defs.UCOOKIES_ROUNDS_PLAYED:
			{
				// int.Parse throws on a non-numeric value, and Player.m_data must already exist.
				Player.m_data.m_iRoundsPlayed = int.Parse(sValue);
			}
			break;
			case Defs.UCOOKIES_TIME_PLAYED:
			{
				Player.m_data.m_iTimePlayed = int.Parse(sValue);
			}
			break;
			case Defs.UCOOKIES_BINGOS_WON:
			{
				Player.m_data.m_iBingoWon = int.Parse(sValue);
			}
			break;
			case Defs.UCOOKIES_SLOT_MACHINE_WON:
			{
				Player.m_data.m_iSlotMachineWon = int.Parse(sValue);
			}
			break;
			case Defs.UCOOKIES_LAST_DAILY_REWARD:
			{
				Player.m_data.m_lLastReward = long.Parse(sValue);
				LordaRioFacade.RequestServerTime();
			}
		    break;
			
			case Defs.UCOOKIES_COOKIES_CREATED:
			// Both a null value and the literal string "null" take the reset branch.
			if(sValue == null || sValue == "null") // Reseting Cookies
			{
				Player.ResetCookies();
				Player.CheckCookies();
			}
			else
			{
				Player.RequestUserCookies();
			}
			break;
		}
	}
	
	public void onGameCookieDownloadFailedWithError (string jsonString)
	{
		Log ("onGameCookieDownloadFailedWithError: "+ jsonString);
	}
	
	public void onGameCookieUploadSucceeded (string sPlayerInfo)
	{
	}
	
	public void onGameCookieUploadFailedWithError (string sPlayerInfo)
	{
	}
	
	
	// --------------------
	//  Friends management
	// --------------------
	public void OnBuddyListRequestError(string sError)
	{	
		LoadingScreen.Close();
		
		if(CheatSystem.pSelf == null)
		{
			return;
		}
	
		// The loading screen is closed in every case; the error text is shown only when debug is
		// enabled.
		if ( CheatSystem.pSelf.EnableDebug )
		{
			PopupInputDialog.ShowConfirm(sError);
		}		
		
	}

	public void onRequestFriendListCompleted(string sValue)
	{
		// Releases the pending mark set by LordaRioFacade.RequestFriendList, so the next friend
		// list request is no longer dropped.
		WebServiceCallManager.UnRegisterCall(Defs.WS_CATEGORY_FRIEND_LIST, 0);

		if (m_MainMenu)
		{
			m_MainMenu.FillFriendList(sValue);
		}
	}
	
	public void OnLordaRioSdkInitialized(string sJsonData)
	{
		JsonObjectHelper jsonObj = new JsonObjectHelper(sJsonData);
		m_sServerDate = jsonObj.GetString("date");
	}
	
	public void OnGameNetStatsUpdate(string sJsonData)
	{
		JsonObjectHelper jsonObj = new JsonObjectHelper(sJsonData);
		int iOnlineUsers = jsonObj.GetInt("onlineUsers");
		int iOnlineRooms = jsonObj.GetInt("onlineRooms");
		int iTotalUsers = jsonObj.GetInt("totalUsers");
		
		// Only the online user count reaches the menu, and m_MainMenu is used here without a null
		// check, so it must be assigned.
		m_MainMenu.SetOnlinePlayerAmount(iOnlineUsers);
	}
}
