/*
 * Handles user, room and profile callbacks and passes them on to the components that use them.
 * Join and leave events go first to every enabled IPlayerFlowHandler registered in Start, then to
 * the game multiplayer script, and only while that script's GameObject is active. Game messages
 * reach the waiting room and game scripts whenever each is active. Profile cookie and leaderboard
 * results go to PopupProfile, and login state changes drive LoginScreen and the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserHandleCallback : MonoBehaviour 
{
	public LordaRioHandleCallback m_LordaRioHandler;
	public WaitingRoomMultiplayerScript m_WaitingRoomMultiplayer;
	public GameMultiplayerScript m_GameMultiplayer;
	public PopupProfile m_PopupProfile; // references to the popup profile script
	
	/// <summary>
	/// Filled in Start from GamePlayMenu. AddPlayerFlowHandler skips nulls, and each loop over the
	/// list still checks every entry for null and IsEnabled.
	/// </summary>
	protected List<IPlayerFlowHandler> m_lPlayerFlowHandler = new List<IPlayerFlowHandler>();
	
	// Use this for initialization
	protected void Start () 
	{
		GamePlayMenu menu = GamePlayMenu.GetInstance();
		
		AddPlayerFlowHandler(menu.opponentsController);
		AddPlayerFlowHandler(menu.chatController);
		AddPlayerFlowHandler(menu);// To Understand when the player leaves the board
	}
	
	 protected void AddPlayerFlowHandler(IPlayerFlowHandler obj)
	{
		if(obj != null)
		{
			m_lPlayerFlowHandler.Add(obj);
		}
		else
		{
			Debug.LogWarning("trying to add a null object to list..." + obj);
		}
	}
	
	public void Log(string text)
	{
		Defs.Log("[UserHandleCallback]"+text);
	}
	
	public void OnApplicationResume()
	{
		bool show_main_menu = true;
		
		// The main menu is brought in only when neither the login screen nor the store is awake.
		if (LoginScreen.IsWake())
		{
			show_main_menu = false;	
		}
			
		if (Store.m_Instance.m_bIsWake)
		{
			show_main_menu = false;		
		}			
		
		if (show_main_menu)
		{
			GuiController.m_Instance.MenuManager.BringIn("MainMenu");
		}			
		
	}
	
	public void OnUserStartLogin()
	{
		LoginScreen.StartingLogin();	
	}
	
	public void OnMyUserInfoRequestError(string sError)
	{
	}
	
	public void OnUserChanged(string sJsonUserData)
	{
		Log("OnUserChanged(" + sJsonUserData + ") start");

		// Player.m_data is created if missing so that code reading it has an object. UserData is
		// set before the menu refresh and before login success, so both see the new user.
		if (Player.m_data == null)
		{
			Player.m_data = new GameRoomPlayerData();
		}
		
		JsonObjectHelper jsonObj = new JsonObjectHelper(sJsonUserData);
		Player.UserData = jsonObj;
		
		Log("onUserChanged: before UpdateUserInfo...");
		if (m_LordaRioHandler.m_MainMenu != null)
		{
			m_LordaRioHandler.m_MainMenu.UpdateUserInfo();			
		}
		
		if (LoginScreen.IsWake())
		{
			Log("LOGIN!!!!");
			LoginScreen.LoginSuccess();
		}
		
		Log("onUserChanged finished...");
		
	}
	
	public void OnUserLogout()
	{
		if (m_LordaRioHandler.m_MainMenu == null)
        {
			return;
		}
		
		m_LordaRioHandler.m_MainMenu.ResetUserData();
		
		LoginScreen.Show();
	}
	
	public void OnGameMessageReceived(string sMessage)
	{
		// The first seven characters are the net code, and a shorter message is compared whole. A
		// message such as "#DEBUG#hello" matches and stops here, so debug messages never reach the
		// room scripts.
		string sNetCode = sMessage.Length >= 7 ? sMessage.Substring(0, 7) : sMessage;
		
		if (sNetCode == "#DEBUG#")
		{
			CheatSystem.BlinkText("hello received");

			return;
		}

		// Notify waiting room and game room 
		if (m_WaitingRoomMultiplayer != null && m_WaitingRoomMultiplayer.gameObject.active )
		{
			m_WaitingRoomMultiplayer.OnMessageReceived(sMessage);
		}
		if (m_GameMultiplayer != null && m_GameMultiplayer.gameObject.active )
		{
			m_GameMultiplayer.OnMessageReceived(sMessage);
		}	
	}	
	
	public void OnUserJoinRoom(string sJsonData)
	{
		// Joins are ignored unless the game multiplayer GameObject is active. The flow handlers
		// get the parsed player before m_GameMultiplayer gets the raw JSON.
		if (m_GameMultiplayer != null && m_GameMultiplayer.gameObject.active )
		{		
			Log("(GameMultiplayer )ONuserJoin!! ");
			
			GameRoomPlayerData user = GameRoomPlayerData.CreatePlayer(sJsonData); 
			OnUserJoinRoom(user); 
			
			m_GameMultiplayer.OnUserJoin(sJsonData);
		}
	}
	
	public void OnUserJoinRoom(GameRoomPlayerData user)
	{
		foreach (IPlayerFlowHandler handler in m_lPlayerFlowHandler)
		{
			if ((handler != null) && (handler.IsEnabled()))
			{
				handler.OnUserJoin(user);
			}
		}
	}
	
	public void OnUserLeftRoom(string sJsonData)
	{
		Log("OnUserLeftRoom: " + sJsonData);
		if (m_GameMultiplayer != null && m_GameMultiplayer.gameObject.active )
		{
			Log("(GameMultiplayer )OnUserLeft!! ");
			GameRoomPlayerData user = GameRoomPlayerData.CreatePlayer(sJsonData);

			// Uses the same order as joins: the flow handlers first, then the game multiplayer
			// script.
			foreach (IPlayerFlowHandler handler in m_lPlayerFlowHandler)
			{
				if ((handler != null) && (handler.IsEnabled()))
				{
					handler.OnUserLeft(user);
				}
			}
			
			m_GameMultiplayer.OnUserLeft(sJsonData);
		}
	}
	
	public void OnPlayerEnterRoom(string sRoomId)
	{
		GamePlayMenu menu = GamePlayMenu.GetInstance();
		
		// int.Parse throws if the room id string is not numeric.
		menu.gameRoom.OnPlayerEnterRoom(int.Parse(sRoomId));
		
	}

	public void onPlayerAchievementUnlocked(string sAchievementData)
	{
		Log("Achieved [" + sAchievementData + "]");
		
		JsonObjectHelper jsonObj = new JsonObjectHelper(sAchievementData);
		
		// The label is the points value after " + ", so 50 points shows " + 50".
		Achievement.AddCompleted(" + " + jsonObj.GetInt("points"), jsonObj.GetString("imageUrl"));
		AchievementManager.GetSelf().CheckGamePointsAchievement();
	}	
	
	public void OnPlayerJoinGameFailed(string sText)
	{
		LoadingScreen.Close();
		
		PopupInputDialog.ShowConfirm(Lokaki.GetText(166), OnAfterPlayerJoinGameFailedMessage);
	}
	
	
	/// <summary>
	/// Passed as the dialog callback by OnPlayerJoinGameFailed. It restarts room updates on the
	/// RoomHandleCallback under "Connector", if one is found, and then shows the game room menu.
	/// </summary>
	public void OnAfterPlayerJoinGameFailedMessage()
	{
		 RoomHandleCallback roomCallback = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
		 if (roomCallback != null) 
			roomCallback.StartRoomUpdate(); // STARTING ROOM UPDATE...
			
         GuiController.m_Instance.MenuManager.BringIn("Game Room");

	}
	
	private void OnStartGameWithParams(string sJsonData)
	{	
		if ( m_GameMultiplayer != null && m_GameMultiplayer.gameObject.active )
		{
		}
				
	}	
	
	
	public void OnUserCookieInfoError(string nothing)
	{
		if ( m_PopupProfile != null )
		{
			// An empty string stands for no data; it is the same value OnUserCookieInfoReceived
			// passes on for a null JSON.
			m_PopupProfile.OnUserCookieInfoReceived(String.Empty);
		}
	}
	
	// receives the keys and values of cookies and gives to popupprofile
	public void OnUserCookieInfoReceived(string jsonString)
	{
		if ( m_PopupProfile != null )
		{
			GameObject PopupProfileObj = GameObject.Find("PopupProfile");
			
			// The popup is fed only while a GameObject named "PopupProfile" exists and is active;
			// the main menu branch below runs whether or not that holds.
			if ( PopupProfileObj != null && PopupProfileObj.active )
			{
				m_PopupProfile.OnUserCookieInfoReceived(jsonString == null ? String.Empty : jsonString);
			}
			
			if ( m_PopupProfile.MainMenuPanel.m_bIsWake )
			{
				if ( jsonString == null || jsonString == String.Empty )
				{
					return;
				}
				
				JsonObjectHelper jsonObj = new JsonObjectHelper(jsonString);
				ArrayList listOfKeyValuePairs = jsonObj.ToArray("data");
				
				if ( listOfKeyValuePairs == null )
				{
					return;
				}
				
				// Only the gold entry is used: for {"userId":7,"data":[{"key":gold
				// key,"value":"1200"}]} the friend with id 7 gets money 1200. The user id comes
				// from the top-level object, not from the entry, and int.Parse throws on a
				// non-numeric value.
				for ( int i = 0; i < listOfKeyValuePairs.Count; i++ )
				{
					JsonObjectHelper currentKeyValuePair = new JsonObjectHelper(listOfKeyValuePairs[i]);
					
					int key = currentKeyValuePair.GetInt("key");
					
					if ( key == Defs.UCOOKIES_GOLD_PLAYER )
					{
						string valueString = currentKeyValuePair.GetString("value");
						int value = int.Parse(valueString);
						
						m_PopupProfile.MainMenuPanel.UpdateFriendMoney(jsonObj.GetInt("userId"), value);
					}
				}
			}		
		}
	}
	
	public void OnPlayerLeaderboardInfoReceived(string jsonString)
	{
		// Without a popup assigned, the result is logged and dropped.
		if ( m_PopupProfile == null )
		{
			Log("PopupProfile not Set");
			return;
		}
		
		m_PopupProfile.OnPlayerLeaderboardInfoReceived(jsonString);
	}
	
	public void OnPlayerLeaderboardInfoError(string nothing)
	{
		if ( m_PopupProfile == null )
		{
			Log("PopupProfile not Set");
			return;
		}
		
		m_PopupProfile.OnPlayerLeaderboardInfoError(nothing);
	}
}
