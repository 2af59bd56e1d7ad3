// The Lorda Rio SDK and server stand-ins as the game reaches them: the game's LordaRioFacade -> SDK -> server on loopback -> callbacks on "Connector".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;
using Sdk = com.solmevio.lordariobingo;

/// <summary>
/// xUnit builds a new instance for each test, so the constructor and Dispose bracket every test: a
/// fresh server, a reset engine and a new "Connector" object with the recorder and the game's own
/// callbacks on it.
/// </summary>
public class LordaRioTests : IDisposable
{
	/// <summary>
	/// Gold the server gives each new user; the purchase asserts count from it, e.g. 10000 - 1000 =
	/// 9000 after the joker pack.
	/// </summary>
	const int START_GOLD = 10000;

	/// <summary>
	/// Built with port 0; the port the server really listens on is read from Port only after Start.
	/// </summary>
	readonly LordaRioServer.Server m_Server = new LordaRioServer.Server(0) { StartGold = START_GOLD };
	/// <summary>
	/// Kept so the helpers can read what the SDK delivered to the game's callbacks.
	/// </summary>
	readonly ConnectorRecorder m_Connector;

	public LordaRioTests()
	{
		// Clears any scene and statics a previous test left in the one static engine world before
		// this test's objects are made.
		Engine.Reset();
		m_Server.Start();
		// Must follow Start, because Port is only known once the server runs.
		Sdk.LordaRioFacade.Server = IPAddress.Loopback + ":" + m_Server.Port;
		Sdk.LordaRioFacade.UserName = "alice";
		// The name matters: the SDK's callbacks go to the object called "Connector".
		GameObject connector = new GameObject("Connector");
		m_Connector = connector.AddComponent<ConnectorRecorder>();
		// The game's own handlers sit beside the recorder so purchase and server-time answers
		// reach the real game code.
		connector.AddComponent<PurchasesHandleCallback>();
		connector.AddComponent<ServerInfoHandleCallback>();
	}

	public void Dispose()
	{
		// The server stops before the engine reset, so no late callback lands in the next test's
		// world.
		m_Server.Stop();
		Engine.Reset();
	}

	// What the game's Connector got for sMethod (frames run until it comes).
	string Received(string sMethod)
	{
		// At most 500 frames of 0.02 s with a 5 ms sleep each: about 10 s of game time and at
		// least 2.5 s of real time for the answer to come.
		for (int i = 0; i < 500 && !m_Connector.m_vGot.ContainsKey(sMethod); i++)
		{
			Engine.Step(0.02f);
			Thread.Sleep(5);
		}
		// Gives only the first message for that method; if none arrived, the dictionary indexer
		// throws KeyNotFoundException and the test stops there.
		return m_Connector.m_vGot[sMethod][0];
	}

	// Logs in through the SDK's dashboard, as the login button does, and gives the user to the game.
	void LogIn()
	{
		// An empty argument is passed, as the login button does; the SDK logs in with the facade's
		// UserName and answers with OnUserChanged.
		LordaRioFacade.ExecUICommand("showDashboard", string.Empty);
		// A fresh data object, so UserData fills it rather than one left by an earlier test.
		Player.m_data = new GameRoomPlayerData();
		Player.UserData = new JsonObjectHelper(Received("OnUserChanged"));
	}

	// A second client: its own SDK connection, logged in as bob; the game messages it gets go to vGot.
	Sdk.Connection Bob(List<string> vGot)
	{
		// Only gameMessage events are kept; the text of each one is added to vGot in arrival
		// order.
		Sdk.Connection bob = new Sdk.Connection(Sdk.LordaRioFacade.Server, e => { if ((string)e["event"] == "gameMessage") vGot.Add((string)e["message"]); });
		// The login runs to its answer before Bob is handed back, so later calls act as a
		// logged-in user.
		bob.Call("login", new JsonObject { ["name"] = "bob", ["avatarUrl"] = string.Empty });
		return bob;
	}

	/// <summary>
	/// An empty name logs in as a guest, who gets the name "Guest 1"; a named user keeps the name.
	/// </summary>
	[Theory]
	[InlineData("alice", false)]
	[InlineData("", true)]
	public void Login_GivesTheUserJsonThatPlayerUserDataReads(string sUser, bool bGuest)
	{
		Sdk.LordaRioFacade.UserName = sUser;
		LogIn();
		Assert.True(Player.Logged);
		Assert.Equal(bGuest ? "Guest 1" : "alice", Player.m_data.sName);
		Assert.Equal(bGuest, Player.m_data.m_bGuest);
		Assert.Equal(START_GOLD, Player.m_data.iMoney);
		// The avatar is expected as a local file URL whether the user is a guest or named.
		Assert.StartsWith("file://", Player.m_data.m_sImage);
		Assert.True(LordaRioFacade.IsUserLoggedIn());
	}

	[Fact]
	public void GameMessage_ReachesTheOtherMemberOfTheRoomAndNotTheSender()
	{
		LogIn();
		int iRoomId = LordaRioFacade.CreateGameRoom("my room", Defs.GAME_SET_NEWBIE);
		List<string> vBobGot = new List<string>();
		Sdk.Connection bob = Bob(vBobGot);
		bob.Call("joinRoom", new JsonObject { ["roomId"] = iRoomId });
		Assert.Equal("bob", new JsonObjectHelper(Received("OnUserJoinRoom")).GetString("name"));

		LordaRioFacade.SendGameMessage("from alice");
		// Only sleeps: Bob's events come through his own connection, not through engine frames.
		// Bob speaks only after Alice's message reached him, so the order of the two is fixed.
		for (int i = 0; i < 500 && vBobGot.Count == 0; i++)
		{
			Thread.Sleep(5);
		}
		bob.Call("gameMessage", new JsonObject { ["message"] = "from bob" });

		// Bob heard Alice's message and not his own.
		Assert.Equal(new[] { "from alice" }, vBobGot);
		Assert.Equal("from bob", Received("OnGameMessageReceived"));
		// Alice got exactly one message, Bob's; her own was not echoed back to her.
		Assert.Single(m_Connector.m_vGot["OnGameMessageReceived"]);
		bob.Close();
	}

	[Fact]
	public void Purchase_ForGoldTakesTheGoldAndAddsTheItem_ForRealMoneyOnlyWhenBillingPaid()
	{
		LogIn();
		bool bBought = false;
		// The completion callback is registered before the pack is requested, so the answer has a
		// pending purchase to complete.
		PurchasesHandleCallback.StartPurchase(2, () => bBought = true);
		LordaRioFacade.PurchasePack(Defs.VSHOP_PACK_JOKER, 1);		// the joker balls trophy, 1000 gold
		// One stepped frame is all the asserts allow for the result to reach the game.
		Engine.Step(0.02f);
		Assert.True(bBought);
		// 10000 - 1000 = 9000 gold left.
		Assert.Equal(START_GOLD - 1000, Player.m_data.iMoney);
		Assert.Equal(1, LordaRioFacade.GetPlayerItemCountById(Defs.VITEM_JOKER_BALLS));

		bool bPaid = false;
		PurchasesHandleCallback.StartPurchase(1, () => bPaid = true);
		LordaRioFacade.PurchasePack(1, 1);							// 10000 gold for real money
		Engine.Step(0.02f);
		// With billing not paid the real-money pack is not completed: no callback, no purchase in
		// progress and gold still 9000.
		Assert.False(bPaid);
		Assert.False(PurchasesHandleCallback.IsByingInProcess());
		// The bingo gold item count is the same number as the player's gold.
		Assert.Equal(START_GOLD - 1000, LordaRioFacade.GetPlayerItemCountById(Defs.VITEM_BINGO_GOLD));

		// Switching the server's billing to paid lets the same request go through: 9000 + 10000 =
		// 19000.
		m_Server.Billing.Paid = true;
		PurchasesHandleCallback.StartPurchase(1, () => bPaid = true);
		LordaRioFacade.PurchasePack(1, 1);
		Engine.Step(0.02f);
		Assert.True(bPaid);
		Assert.Equal(START_GOLD - 1000 + 10000, Player.m_data.iMoney);
	}

	[Fact]
	public void Purchase_ForGoldFailsWithNoGoldWhenGoldIsShort()
	{
		Sdk.Connection bob = Bob(new List<string>());
		// Bob asks for 20 of the wizard pack, more than his start gold covers as the asserts
		// expect; the server answers with the no-gold status and his unchanged balance.
		JsonObject jResult = bob.Call("purchase", new JsonObject { ["packId"] = Defs.VSHOP_PACK_WIZARD, ["amount"] = 20 });
		Assert.Equal(Defs.SHOP_ERROR_NO_GOLD, (int)jResult["status"]);
		Assert.Equal(START_GOLD, (int)jResult["bingoGold"]);
		bob.Close();
	}

	[Fact]
	public void Room_ShowsUpInTheListOfItsGameSetWithItsUserCount()
	{
		LogIn();
		int iRoomId = LordaRioFacade.CreateGameRoom("my room", Defs.GAME_SET_BEGINNER);
		Sdk.Connection bob = Bob(new List<string>());
		// After this, the room holds two users: Alice, who made it, and Bob.
		bob.Call("joinRoom", new JsonObject { ["roomId"] = iRoomId });

		LordaRioFacade.RequestRoomList(Defs.GAME_SET_BEGINNER);
		LordaRioFacade.RequestRoomList(Defs.GAME_SET_EXPERT);
		// Waits only for the first list; the asserts then read both answers by index, the beginner
		// set's list at 0 and the expert set's at 1.
		Received("OnRoomListUpdate");
		List<string> vLists = m_Connector.m_vGot["OnRoomListUpdate"];
		// sfId carries the room id the creation call returned.
		JsonObjectHelper room = Rooms(vLists[0]).Single(r => r.GetInt("sfId") == iRoomId);
		Assert.Equal(2, room.GetInt("userCount"));
		Assert.Equal(Defs.GAME_SET_BEGINNER, room.GetInt("gameSetId"));
		Assert.False(room.GetBool("isLobby"));
		// A room belongs to its own game set's list only.
		Assert.DoesNotContain(Rooms(vLists[1]), r => r.GetInt("sfId") == iRoomId);
		bob.Close();
	}

	static IEnumerable<JsonObjectHelper> Rooms(string sList)
	{
		// Parses the list JSON and wraps each element of its "data" array in its own helper.
		return new JsonObjectHelper(sList).ToArray("data").Cast<object>().Select(r => new JsonObjectHelper(r));
	}

	[Theory]
	[InlineData(0, true, false)]						// never rewarded: the first-time reward
	[InlineData(2 * 24 * 3600, false, true)]			// two days ago: the daily reward
	[InlineData(3600, false, false)]					// an hour ago: none
	public void ServerTime_DecidesTheRewardFromTheLastRewardCookie(long lAgo, bool bFirstTime, bool bDaily)
	{
		Player.m_data = new GameRoomPlayerData();
		long lNow = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// Zero stands for never rewarded; otherwise the stamp is lAgo seconds before now, e.g.
		// 3600 for an hour ago.
		Player.m_data.m_lLastReward = lAgo == 0 ? 0 : lNow - lAgo;
		// Cleared first, so the asserts see only what this server-time answer set.
		MainMenu.m_bShowFirstTimeReward = MainMenu.m_bShowDailyReward = false;
		LordaRioFacade.RequestServerTime();
		Engine.Step(0.02f);
		// lNow was taken before the request, so the server's time must fall within 5 s after it.
		Assert.InRange(ServerInfoHandleCallback.m_lLastTime, lNow, lNow + 5);
		Assert.Equal(bFirstTime, MainMenu.m_bShowFirstTimeReward);		// no main menu yet: kept pending for it
		Assert.Equal(bDaily, MainMenu.m_bShowDailyReward);
	}

	[Fact]
	public void DisabledSdk_RoomProfileAndStatsCallsDoNothing()
	{
		// With the SDK off, each call below must return without reaching the server; the test
		// stops if any of them throws, and the room id reads -1.
		LordaRioFacade.m_bEnabled = false;
		try
		{
			Assert.Equal(-1, LordaRioFacade.GetCurrentRoomId());
			RoomCookieManager.Upload();
			LordaRioFacade.RequestUserCookies(1, new int[] { Defs.UCOOKIES_BINGOS_WON });
			LordaRioFacade.RequestUserLeaderboardsInfo(1, Defs.GAME_SET_NEWBIE);
			LordaRioFacade.UpdateGameNetStats();
			LordaRioFacade.RequestServerTime();
		}
		finally
		{
			// The flag is static; without the reset every later test would run with the SDK off.
			LordaRioFacade.m_bEnabled = true;
		}
	}
}

// Stands on "Connector" beside the game's callbacks and keeps what the SDK sent to the methods the test looks at.
public class ConnectorRecorder : MonoBehaviour
{
	/// <summary>
	/// Keyed by callback method name; each list holds the messages in the order they came.
	/// </summary>
	public Dictionary<string, List<string>> m_vGot = new Dictionary<string, List<string>>();

	/// <summary>
	/// Makes the list on first use of a method name, then appends.
	/// </summary>
	void Keep(string sMethod, string sMessage)
	{
		if (!m_vGot.ContainsKey(sMethod))
		{
			m_vGot[sMethod] = new List<string>();
		}
		m_vGot[sMethod].Add(sMessage);
	}

	/// <summary>
	/// Private on purpose: the SDK reaches these by method name as callbacks on the object, like
	/// the game's own handlers.
	/// </summary>
	void OnUserChanged(string sJson)
	{
		Keep("OnUserChanged", sJson);
	}

	void OnUserJoinRoom(string sJson)
	{
		Keep("OnUserJoinRoom", sJson);
	}

	void OnGameMessageReceived(string sMessage)
	{
		Keep("OnGameMessageReceived", sMessage);
	}

	void OnRoomListUpdate(string sJson)
	{
		Keep("OnRoomListUpdate", sJson);
	}
}
