/*
 * Wraps a Java class reached through AndroidJavaClass, with one static method per Java call; each
 * one forwards its arguments by method name and returns the Java result. Every wrapper first
 * checks m_bEnabled, and when it is false returns a neutral value (false, -1, an empty string or
 * null) without touching Java. The Java class handle is created on first use and then cached.
 * Friend list, room info and room cookie requests go through WebServiceCallManager, so a repeat is
 * dropped while one of the same kind is pending. Shop data is fetched once and kept in
 * m_sShopJsonData.
 */
using System;
using UnityEngine;

public class LordaRioFacade : MonoBehaviour
{
	/// <summary>
	/// Global switch that every wrapper reads; setting it false turns all calls into no-ops, and
	/// GetLordaRio then returns null.
	/// </summary>
	public static bool m_bEnabled = true;
	/// <summary>
	/// Holds the shop JSON after the first fetch; the literal string "null" marks that nothing has
	/// been fetched yet.
	/// </summary>
	public static string m_sShopJsonData = "null";
	private static AndroidJavaClass LordaRioClass;

	/// <summary>
	/// Creates the Java class handle on the first enabled call and reuses it afterwards. When
	/// disabled it returns null, so a caller must check m_bEnabled before using the result, as the
	/// wrappers do.
	/// </summary>
	public static AndroidJavaClass GetLordaRio()
	{
		if (m_bEnabled == false)
		{
			return null;	
		}
		
		if (LordaRioClass == null)
		{
			LordaRioClass = new AndroidJavaClass("com.solmevio.lordariobingo.LordaRioFacade");	
		}
		return LordaRioClass;
	}
	
	public static bool IsIconVisible()
	{
		if (m_bEnabled == false)
		{
			return false;	
		}
		
		return GetLordaRio().CallStatic<bool>("IsIconVisible");
	}	
	
	/// <summary>
	/// Because of the Conditional attribute, calls to this method are compiled away unless
	/// USE_LORDARIO_SDK is defined where the call is written.
	/// </summary>
	[System.Diagnostics.Conditional("USE_LORDARIO_SDK")]
	public static void SetIconVisibility(bool bVisible)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("SetIconVisibility", bVisible);	
	}	
	
	public static bool IsUserLoggedIn()
	{
		if (m_bEnabled == false)
		{
			return false;	
		}
		
		return GetLordaRio().CallStatic<bool>("IsUserLoggedIn");
	}		
	
	public static void SendMessageToRoom(String sMessage)
	{
		
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("SendMessageToRoom", sMessage);
	}	
	
	public static void SetGameID(Int32 iGameID)
	{
		
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("SetGameID", iGameID);
	}	
			
	public static void SendScore(Int64 lScore)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("SendScore", lScore );	
	}	
	
	public static bool AchieveItem(Int32 iAchievementID)
	{
		if (m_bEnabled == false)
		{
			return false;	
		}
		return GetLordaRio().CallStatic<bool>("AchieveItem", iAchievementID);	
	}	
	
	public static String GetUnlockedAchievemet()
	{
		if (m_bEnabled == false)
		{
			return String.Empty;	
		}
		return GetLordaRio().CallStatic<String>("GetUnlockedAchievemet");	
	}
	
	public static void SetUserData(int iKey, string sValue)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("SetUserData", iKey, sValue);	
	}	
	
	public static void RequestUserData(int iKey)
	{	
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("RequestUserData", iKey);	
	}
	
	public static void GetPlayerList()
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("GetPlayerList");	
	}
	
	public static void JoinRandomRoom()
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("JoinRandomRoom");	
	}
	
	public static bool IsInGameRoom()
	{
		if (m_bEnabled == false)
		{
			return false;	
		}
		return GetLordaRio().CallStatic<bool>("IsInGameRoom");	
	}
	
	public static void LeaveRoom()
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("LeaveRoom");	
	}
	
	public static void SendGameMessage(String sMessage)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("SendGameMessage", sMessage);	
	}
	
	/// <summary>
	/// The callback is registered before the fetch, so it is already in place when RequestShopPacks
	/// hands the data to OnVShopInfoUpdated within the same call.
	/// </summary>
	public static void RequestShopPacks(PurchasesHandleCallback.OnItemShopUpdate pCall)
	{
		PurchasesHandleCallback.GetInsance().AddItemUpdateEvent(pCall);
		RequestShopPacks();
	}
	
	public static void RequestShopPacks()
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		// Only the first call reaches Java, and every later call reuses the stored string. If Java
		// returns "{}", that value is stored too, so no later call refetches and the handler is
		// not notified.
		if( m_sShopJsonData == "null" )
		{
			m_sShopJsonData = GetLordaRio().CallStatic<String>("RequestShopPacks");
			trace("RETURNING FRESH VALUE: " + m_sShopJsonData);
		}
		else
		{
			trace("RETURNING STORED VALUE: " + m_sShopJsonData);
		}
		
		// Data that is still unfetched or is the empty "{}" is not forwarded to the purchase
		// handler.
		if( m_sShopJsonData!="null" && m_sShopJsonData!="{}" )
		{
			PurchasesHandleCallback.GetInsance().OnVShopInfoUpdated(m_sShopJsonData);
		}
	}
	
	public static void PurchasePack(int iPackId, int iAmount)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("PurchasePack", iPackId, iAmount);
	}
	
	public static int GetPlayerItemCountById(int iItemId )
	{
		if (m_bEnabled == false)
		{
			return -1;	
		}
		// Java returns a 64-bit count and the cast keeps the low 32 bits; the -1 from the disabled
		// branch cannot be confused with a real zero count.
		return (int)GetLordaRio().CallStatic<long>("GetPlayerItemCountById", iItemId);			
	}
	
	public static int[] GetPlayerItemCountById(int[] itemIDs)
	{
		if (m_bEnabled == false)
		{
			// Returns null rather than an empty array when disabled, so callers must handle null.
			return null;	
		}
		return GetLordaRio().CallStatic<int[]>("GetPlayerItemCountById", itemIDs);		
	}	
	
	public static void AddItemToPlayerInventoryById(int iItemId, int iAmount)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("AddItemToPlayerInventoryById", iItemId, iAmount);			
	}
	
	public static void RequestFriendList()
	{
		if (m_bEnabled == false)
		{
			return;
		}
		
		// CanCall is false while an earlier friend list request is registered. RegisterCall marks
		// this request as pending until LordaRioHandleCallback.onRequestFriendListCompleted
		// unregisters it.
		if (WebServiceCallManager.CanCall(Defs.WS_CATEGORY_FRIEND_LIST))
		{
			WebServiceCallManager.RegisterCall(Defs.WS_CATEGORY_FRIEND_LIST);
		}
		else
		{
			trace("RequestFriendList not called because we are waiting its response");
			return;
		}
		
		GetLordaRio().CallStatic("RequestFriendList");
	}
	
	public static void RefreshUserData()
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("RefreshUserData");	
	}
	
	public static void ExecAppCommand(string command, string param)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("ExecAppCommand", command, param);	
	}
	
	public static void ExecUICommand(string command, string param)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("ExecUICommand", command, param);	
	}
	
	public static void ShowDashboard()
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("ShowDashboard");	
	}	
	
	public static void HideDashboard()
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("HideDashboard");	
	}	

	public static void Log(string tag, string sText)
	{
		
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("Log", tag, sText);
	}

	public static void RequestRoomList()
	{
		RequestRoomList(-1);	
	}
	
	public static void RequestRoomList(int iGameSetId)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("RequestRoomList", iGameSetId);	
	}	

	public static void RequestRoomInfo(int sfId)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		
		// Pending requests are tracked per room id, so requests for different rooms can run side
		// by side while a repeat for the same sfId is dropped.
		if (WebServiceCallManager.CanCall(Defs.WS_CATEGORY_ROOM_INFO, sfId))
		{
			WebServiceCallManager.RegisterCall(Defs.WS_CATEGORY_ROOM_INFO, sfId);
		}
		else
		{
			trace("RequestRoomInfo["+sfId+"] not called because we are waiting its response");
			return;
		}
		
		GetLordaRio().CallStatic("RequestRoomInfo", sfId);	
	}
	
	
	public static int CreateGameRoom(string roomName, int gameSetId)
	{
		if (m_bEnabled == false)
		{
			return -1;	
		}
		return GetLordaRio().CallStatic<int>("CreateGameRoom", roomName, gameSetId);	
	}
	
	public static void JoinGameRoom(int sfId)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		GetLordaRio().CallStatic("JoinGameRoom", sfId);
	}	
	
	[System.Diagnostics.Conditional("USE_LORDARIO_SDK")]
	public static void StartGameWithParams(string Params, string scorePostLinkId)
	{	
	}

	public static int GetCurrentRoomId ()
	{
		if (m_bEnabled == false)
		{
			return -1;
		}
		return GetLordaRio().CallStatic<int>("GetCurrentRoomId");
	}
	
	public static void RequestUserCookies(int userId, int[] cookieKeyList)
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("RequestUserCookies", userId, cookieKeyList);	
	}
	
	public static void RequestUserLeaderboardsInfo(int iUserId, int iGameSetId)
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("RequestUserLeaderboardsInfo", iUserId, iGameSetId);
	}
	
	public static void UpdateGameRoomCookieData(int roomSFId)
	{
		if (m_bEnabled == false)
		{
			return;	
		}
		
		// Requests are deduplicated per room id, as in RequestRoomInfo, but under the room cookie
		// category.
		if (WebServiceCallManager.CanCall(Defs.WS_CATEGORY_ROOM_COOKIE, roomSFId))
		{
			WebServiceCallManager.RegisterCall(Defs.WS_CATEGORY_ROOM_COOKIE, roomSFId);
		}
		else
		{
			trace("UpdateGameRoomCookieData["+roomSFId+"] not called because we are waiting its response");
			return;
		}
		
		GetLordaRio().CallStatic("UpdateGameRoomCookieData", roomSFId);	
	}
	
	public static void SetCurrentGameRoomCookie(int iKey, string sCookieData)
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("SetCurrentGameRoomCookie", iKey, sCookieData);
	}	
	
	public static void UpdateGameNetStats()
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("UpdateGameNetStats");	
	}
	
	public static void RequestServerTime()
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("RequestServerTime");	
	}
	
	public static void Method1()
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("Method1");
	}

	public static void Method2()
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("Method2");	
	}
	
	[System.Diagnostics.Conditional("USE_LORDARIO_SDK")]
	public static void Method3()
	{
		if (m_bEnabled == false)
		{
			return;
		}
		GetLordaRio().CallStatic("Method3");	
	}
	
	/// <summary>
	/// Prints only when CheatSystem.pSelf exists and has EnableDebug set. On Android the text goes
	/// to Java through Log, which does nothing when m_bEnabled is false; on other platforms it goes
	/// to the Unity console with a "[script]" prefix.
	/// </summary>
	public static void trace( string msg )
	{
		 if(CheatSystem.pSelf == null)
        {
            return;
        }

		if (CheatSystem.pSelf.EnableDebug)
		{
			if ( Application.platform == RuntimePlatform.Android )
			{
				Log("script",msg);
			}
			else
			{
				UnityEngine.Debug.Log("[script]"+msg);			
			}
		}
	}
	
	/// <summary>
	/// Uses the same debug gate as trace, but always sends through Log under the "Popup" tag and
	/// has no Unity console branch.
	/// </summary>
	public static void LogPopup(string sText)
	{
		if (CheatSystem.pSelf == null)
        {
            return;
        }

		if (!CheatSystem.pSelf.EnableDebug)
        {
            return;
        }
		
		Log("Popup", sText);
	}
}
