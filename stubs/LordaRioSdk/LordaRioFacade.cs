// Stand-in for the Lorda Rio Java SDK class com.solmevio.lordariobingo.LordaRioFacade (reached by the game through AndroidJavaClass):
// keeps the session (user, current room), forwards each call to the server stand-in and answers through UnitySendMessage("Connector", ...).
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace com.solmevio.lordariobingo
{
	public static class LordaRioFacade
	{
		// "host:port" of the server stand-in, and the user the dashboard logs in (empty = guest).
		public static string Server = Environment.GetEnvironmentVariable("LORDARIO_SERVER") ?? "localhost:7777";
		public static string UserName = Environment.GetEnvironmentVariable("LORDARIO_USER") ?? string.Empty;

		const string CONNECTOR = "Connector";
		const int ROOM_MASTER_COOKIE = 99;		// Defs.GAME_ROOM_MASTER_COOKIE: the room cookie the game reads
		const int SHOP_ERROR_TIME_OUT = -995;	// Defs.SHOP_ERROR_TIME_OUT

		private static readonly JsonSerializerOptions m_JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static Connection m_Connection;
		private static JsonObject m_jUser;
		private static int m_iRoomId = -1;
		private static bool m_bIconVisible = true;

		// The one blank picture shipped with the stand-in, used for every avatar and achievement image.
		public static string AvatarUrl
		{
			get { return "file://" + Path.Combine(AppContext.BaseDirectory, "placeholder.png"); }
		}

		#region session and server
		private static JsonObject Call(string sOp, JsonObject jArgs = null)
		{
			try
			{
				if (m_Connection == null || m_Connection.Closed || m_Connection.Address != Server)
				{
					if (m_Connection != null)
					{
						m_Connection.Close();
					}
					m_Connection = null;
					m_jUser = null;
					m_iRoomId = -1;
					m_Connection = new Connection(Server, OnEvent);
				}
				JsonObject jResult = m_Connection.Call(sOp, jArgs);
				if (jResult["error"] != null)
				{
					Debug.LogWarning("[LordaRioSdk] " + sOp + ": " + jResult["error"]);
					return null;
				}
				return jResult;
			}
			catch (Exception e) when (e is IOException || e is SocketException)
			{
				Debug.LogWarning("[LordaRioSdk] " + sOp + ": no server at " + Server + " (" + e.Message + ")");
				return null;
			}
		}

		private static void Send(string sMethod, string sMessage)
		{
			UnityPlayer.UnitySendMessage(CONNECTOR, sMethod, sMessage);
		}

		private static void Send(string sMethod, JsonNode jData)
		{
			Send(sMethod, jData.ToJsonString(m_JsonOptions));
		}

		// Sends the answer to sMethod, or sError (with sErrorText) when the server gave none.
		private static void Answer(JsonObject jResult, string sMethod, string sError, string sErrorText)
		{
			if (jResult != null)
			{
				Send(sMethod, jResult);
			}
			else if (sError != null)
			{
				Send(sError, sErrorText);
			}
		}

		// Events the server pushes (reader thread).
		private static void OnEvent(JsonObject jEvent)
		{
			switch ((string)jEvent["event"])
			{
				case "userJoin":
					Send("OnUserJoinRoom", jEvent["user"]);
					break;
				case "userLeft":
					Send("OnUserLeftRoom", jEvent["user"]);
					break;
				case "gameMessage":
					Send("OnGameMessageReceived", (string)jEvent["message"]);
					break;
			}
		}
		#endregion

		#region dashboard and user
		public static bool IsIconVisible()
		{
			return m_bIconVisible;
		}

		public static void SetIconVisibility(bool bVisible)
		{
			m_bIconVisible = bVisible;
		}

		public static void ShowDashboard()
		{
			Send("OnUserStartLogin", string.Empty);
			JsonObject jUser = Call("login", new JsonObject { ["name"] = UserName, ["avatarUrl"] = AvatarUrl });
			m_jUser = jUser;
			m_iRoomId = -1;
			Answer(jUser, "OnUserChanged", "OnMyUserInfoRequestError", "login failed");
		}

		public static void HideDashboard()
		{
		}

		public static void ExecUICommand(string sCommand, string sParam)
		{
			if (sCommand == "showDashboard")
			{
				ShowDashboard();
				return;
			}
			Debug.Log("[LordaRioSdk] UI command " + sCommand + " " + sParam);
		}

		public static void ExecAppCommand(string sCommand, string sParam)
		{
			Debug.Log("[LordaRioSdk] app command " + sCommand + " " + sParam);
		}

		public static bool IsUserLoggedIn()
		{
			return m_jUser != null && m_Connection != null && !m_Connection.Closed;
		}

		public static void RefreshUserData()
		{
			JsonObject jUser = Call("user");
			if (jUser != null)
			{
				m_jUser = jUser;
				Send("OnUserChanged", jUser);
			}
		}

		public static void SetUserData(int iKey, string sValue)
		{
			Call("setCookie", new JsonObject { ["key"] = iKey, ["value"] = sValue });
		}

		public static void RequestUserData(int iKey)
		{
			Answer(Call("getCookie", new JsonObject { ["key"] = iKey }), "onGameCookieDownloadSucceeded", "onGameCookieDownloadFailedWithError", "{\"key\":" + iKey + "}");
		}

		public static void RequestUserCookies(int iUserId, int[] vKeys)
		{
			JsonObject jArgs = new JsonObject { ["userId"] = iUserId, ["keys"] = new JsonArray(vKeys.Select(k => (JsonNode)k).ToArray()) };
			Answer(Call("userCookies", jArgs), "OnUserCookieInfoReceived", "OnUserCookieInfoError", string.Empty);
		}

		public static void RequestUserLeaderboardsInfo(int iUserId, int iGameSetId)
		{
			JsonObject jArgs = new JsonObject { ["userId"] = iUserId, ["gameSetId"] = iGameSetId };
			Answer(Call("leaderboard", jArgs), "OnPlayerLeaderboardInfoReceived", "OnPlayerLeaderboardInfoError", string.Empty);
		}

		public static void RequestFriendList()
		{
			Answer(Call("friends"), "onRequestFriendListCompleted", "OnBuddyListRequestError", "friend list not available");
		}

		public static void SendScore(long lScore)
		{
			Call("score", new JsonObject { ["score"] = lScore });
		}

		public static bool AchieveItem(int iAchievementId)
		{
			JsonObject jResult = Call("achieve", new JsonObject { ["id"] = iAchievementId });
			if (jResult == null || !(bool)jResult["unlocked"])
			{
				return false;
			}
			Send("onPlayerAchievementUnlocked", new JsonObject { ["id"] = iAchievementId, ["points"] = (int)jResult["points"], ["imageUrl"] = AvatarUrl });
			return true;
		}

		public static string GetUnlockedAchievemet()
		{
			JsonObject jResult = Call("achievements");
			return jResult == null ? string.Empty : (string)jResult["list"];
		}

		public static void SetGameID(int iGameId)
		{
			// one game on this platform: nothing to switch
		}

		public static void Log(string sTag, string sText)
		{
			Debug.Log("[" + sTag + "] " + sText);
		}

		public static void UpdateGameNetStats()
		{
			Answer(Call("netStats"), "OnGameNetStatsUpdate", null, null);
		}

		public static void RequestServerTime()
		{
			JsonObject jResult = Call("time");
			if (jResult != null)
			{
				Send("OnServerTimeReceived", jResult["time"].ToString());
			}
		}
		#endregion

		#region shop and inventory
		public static string RequestShopPacks()
		{
			JsonObject jPacks = Call("packs");
			return jPacks == null ? "null" : jPacks.ToJsonString(m_JsonOptions);
		}

		public static void PurchasePack(int iPackId, int iAmount)
		{
			JsonObject jResult = Call("purchase", new JsonObject { ["packId"] = iPackId, ["amount"] = iAmount });
			Send("OnPurchaseResult", jResult ?? new JsonObject { ["packId"] = iPackId, ["status"] = SHOP_ERROR_TIME_OUT });
		}

		public static long GetPlayerItemCountById(int iItemId)
		{
			return GetPlayerItemCountById(new int[] { iItemId })[0];
		}

		public static int[] GetPlayerItemCountById(int[] vItemIds)
		{
			JsonObject jResult = Call("itemCount", new JsonObject { ["ids"] = new JsonArray(vItemIds.Select(i => (JsonNode)i).ToArray()) });
			return jResult == null ? new int[vItemIds.Length] : jResult["counts"].AsArray().Select(c => (int)c).ToArray();
		}

		public static void AddItemToPlayerInventoryById(int iItemId, int iAmount)
		{
			Call("addItem", new JsonObject { ["itemId"] = iItemId, ["amount"] = iAmount });
		}
		#endregion

		#region rooms
		public static void RequestRoomList(int iGameSetId)
		{
			Answer(Call("roomList", new JsonObject { ["gameSetId"] = iGameSetId }), "OnRoomListUpdate", "OnRoomListRequestError", "room list not available");
		}

		public static void RequestRoomInfo(int iRoomId)
		{
			Answer(Call("roomInfo", new JsonObject { ["roomId"] = iRoomId }), "OnRoomInfoReceived", null, null);
		}

		public static void GetPlayerList()
		{
			RequestRoomInfo(m_iRoomId);
		}

		public static int CreateGameRoom(string sRoomName, int iGameSetId)
		{
			return Enter(Call("createRoom", new JsonObject { ["name"] = sRoomName, ["gameSetId"] = iGameSetId }));
		}

		public static void JoinGameRoom(int iRoomId)
		{
			Enter(Call("joinRoom", new JsonObject { ["roomId"] = iRoomId }));
		}

		public static void JoinRandomRoom()
		{
			Enter(Call("joinRandom"));
		}

		// The answer of create/join: the game hears OnPlayerEnterRoom(room id) or OnPlayerJoinGameFailed.
		private static int Enter(JsonObject jResult)
		{
			if (jResult == null)
			{
				Send("OnPlayerJoinGameFailed", "could not enter the room");
				return -1;
			}
			m_iRoomId = (int)jResult["roomId"];
			Send("OnPlayerEnterRoom", m_iRoomId.ToString());
			return m_iRoomId;
		}

		public static bool IsInGameRoom()
		{
			return m_iRoomId > 0;
		}

		public static int GetCurrentRoomId()
		{
			return m_iRoomId;
		}

		public static void LeaveRoom()
		{
			if (m_iRoomId > 0)
			{
				m_iRoomId = -1;
				Call("leaveRoom");
			}
		}

		public static void SendGameMessage(string sMessage)
		{
			Call("gameMessage", new JsonObject { ["message"] = sMessage });
		}

		public static void SendMessageToRoom(string sMessage)
		{
			SendGameMessage(sMessage);
		}

		public static void UpdateGameRoomCookieData(int iRoomId)
		{
			JsonObject jArgs = new JsonObject { ["roomId"] = iRoomId, ["key"] = ROOM_MASTER_COOKIE };
			Answer(Call("roomCookie", jArgs), "OnGameRoomCookieReceived", "OnGameRoomCookieFailed", iRoomId.ToString());
		}

		public static void SetCurrentGameRoomCookie(int iKey, string sCookieData)
		{
			Call("setRoomCookie", new JsonObject { ["key"] = iKey, ["value"] = sCookieData });
		}
		#endregion

		#region debug commands of the game's cheat menu (no SDK function behind them)
		public static void Method1()
		{
		}

		public static void Method2()
		{
		}

		public static void Method3()
		{
		}
		#endregion
	}
}
