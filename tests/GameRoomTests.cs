// Game rooms (issue 8): the room list by level, creating a room, joining one with the buy-in, play now and a server that
// stops answering, run in the host's scenes (Bob in-process, Ann a host process of her own); and the room rules they rest on.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Sdk = com.solmevio.lordariobingo.LordaRioFacade;
using static HostTests;

/// <summary>
/// xUnit builds a new instance for each test and calls Dispose after it, so each test gets its own
/// server and Ann process. The rule tests further down never call Start, and both fields stay null
/// for them.
/// </summary>
public class GameRoomTests : IDisposable
{
	/// <summary>
	/// Scene paths for the room menu and for the enter button of a pooled room item. Tapping
	/// ROOM_ITEM + "#1" reaches the second item: in the two-room test that joins room 101, not 100.
	/// </summary>
	const string ROOMS = "GUI Camera/Menu System/Game Room";
	const string ROOM_ITEM = ROOMS + "/RoomList/RoomViewsPool prefab(Clone)/m_EnterRoomButton";

	/// <summary>
	/// Set by Start. Dispose checks both for null because many tests start neither.
	/// </summary>
	LordaRioServer.Server m_Server;
	Process m_Ann;

	public void Dispose()
	{
		// Ann's process is killed and the server stopped even when an assert failed, so neither
		// outlives its test.
		if (m_Ann != null)
			m_Ann.Kill();
		if (m_Server != null)
			m_Server.Stop();
	}

	static GameRoom Rooms
	{
		// Looked up again on each use rather than cached, because every StartGame builds a new
		// scene.
		get { return GamePlayMenu.GetInstance().gameRoom; }
	}

	// Bob logged in (new users get iGold), on the room list; with bAnn, Ann too, in her main menu
	void Start(int iGold, bool bAnn)
	{
		// StartGame resets the engine, starts a server for Bob and builds the splash scene. The
		// gold is set before the login below, which is when a new user receives it.
		m_Server = StartGame("Bob");
		m_Server.StartGold = iGold;
		Player.m_data = null;	// a new start of the game: no user from an earlier test
		Player.Logged = false;
		// RunUntilPanel gives up after 15 seconds of engine time. After the login click, 4 more
		// seconds let the main menu load the user's data.
		RunUntilPanel("LoginScreen");
		Commands.Run("call LoginScreen OnLoginClick");
		Run(4f);
		if (bAnn)
		{
			// Ann is a second Host.dll process pointed at the same server, with all three streams
			// redirected so that Ann can drive her and read her screens.
			ProcessStartInfo pInfo = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --server " + Sdk.Server + " --user Ann");
			pInfo.RedirectStandardInput = pInfo.RedirectStandardOutput = pInfo.RedirectStandardError = true;
			m_Ann = Process.Start(pInfo);
			// Standard error is drained asynchronously and discarded, so a full error pipe cannot
			// stall her process.
			m_Ann.ErrorDataReceived += (o, e) => { };
			m_Ann.BeginErrorReadLine();
			// An empty command only waits, here until her login screen is up. The second call logs
			// her in and waits for her main menu.
			Ann("", "panel: LoginScreen\n");
			Ann("call LoginScreen OnLoginClick", "panel: MainMenu\n");
		}
	}

	// gives Ann the commands, then looks at her screen every half second until it shows sText: that screen
	string Ann(string sCommands, string sText)
	{
		// Sends all commands once; only the "wait/show" probe is repeated.
		m_Ann.StandardInput.WriteLine(sCommands);
		string sShow = "";
		// At most 60 probes of half a second each, about 30 seconds of her time. If the text never
		// appears, the last screen is returned anyway, so the caller's assert fails and shows what
		// she saw.
		for (int i = 0; i < 60 && !sShow.Contains(sText); i++)
		{
			m_Ann.StandardInput.WriteLine("wait 0.5\nshow\n-");	// an unknown command marks the end of the screen
			// Cleared each round, so only the latest screen is searched.
			sShow = "";
			// Reads her output up to the sentinel line, or to null if her process has ended.
			for (string sLine = m_Ann.StandardOutput.ReadLine(); sLine != null && sLine != "unknown command: -"; sLine = m_Ann.StandardOutput.ReadLine())
				sShow += sLine + "\n";
		}
		return sShow;
	}

	// Ann's "play now" with no room open: she creates one and its countdown runs
	void AnnCreatesRoom()
	{
		// Waits until her countdown label appears, which means her room exists.
		Ann("call MainMenu PlayNowButton", "m_LabelDescription: Game starts in\n");
	}

	/// <summary>
	/// Runs one command, lets fSeconds of engine time pass, and returns the screen as text.
	/// </summary>
	static string Do(string sCommand, float fSeconds)
	{
		Commands.Run(sCommand);
		Run(fSeconds);
		return Commands.Show();
	}

	// the OK of the open popup; the screen before it
	static string Ok()
	{
		string sShow = Commands.Show();
		// Confirms whichever popup is current, then leaves one second for it to close.
		PopupController.GetCurrentPopup().SendMessage("OnConfirmClick");
		Run(1f);
		return sShow;
	}

	[Fact]
	public void RoomList_ShowsEachLevelsRoomsWithPlayersAndState_RefreshedWhileOpen()
	{
		Start(10000, true);
		string sShow = Do("call GUI Camera/Menu System BringIn Game Room", 4f);
		Assert.StartsWith("panel: Game Room\n", sShow);
		// 10,000 start gold shows as 15,000, because the welcome bonus is added at login.
		Assert.Contains("LabelMoneyInfo: YOUR GOLD: 15,000\n", sShow);
		// The trailing space after the level name, with no number, marks the placeholder item for
		// a new room.
		Assert.Contains("RoomNameLabel: NEWBIE ROOM \n", sShow);	// no room yet: the "new room" item
		AnnCreatesRoom();
		// One full room refresh interval plus 3 seconds, so at least one refresh happens after
		// Ann's room is created.
		Run(Defs.TIME_TO_UPDATE_ROOM + 3f);
		sShow = Commands.Show();
		Assert.Contains("RoomNameLabel: NEWBIE ROOM 100\n", sShow);
		Assert.Contains("m_PlayersCount: 1/6\n", sShow);
		// The countdown is shown as 0:SS.
		Assert.Matches("CurrentState: 0:[0-9][0-9]\n", sShow);
		Assert.Contains("/NameLabel: Ann\n", sShow);
		Assert.Contains("/m_PlayerImage: picture\n", sShow);
		Assert.DoesNotContain("NEWBIE ROOM \n", sShow);
		sShow = Do("call " + ROOMS + " RetrieveBeginner", 3f);
		Assert.Contains("RoomNameLabel: BEGINNER ROOM \n", sShow);
		Assert.DoesNotContain("Ann", sShow);
		// Steps in 0.02 s frames, for up to 2 seconds, until the first items of Ann's room are
		// filled in. Only then is the empty answer injected.
		Commands.Run("call " + ROOMS + " RetrieveNewbie");	// while it fills in Ann's room, an answer with no rooms at all: the loading ends
		for (int i = 0; i < 100 && Rooms.RoomItemList.Count == 0; i++)
			Engine.Step(0.02f);
		// A response whose data array is empty must still end the "Searching for rooms" state.
		Rooms.FillRooms("{\"data\":[]}");
		Run(1f);
		Assert.DoesNotContain("Searching for rooms", Commands.Show());
		RoomHandleCallback pConnector = GameObject.Find("Connector").GetComponent<RoomHandleCallback>();
		// Both refresh flags are on while the room list is open and must both be off once the main
		// menu replaces it.
		Assert.True(pConnector.m_bRoomUpdate && Rooms.m_bUpdatePlayerRoom);
		Do("call GUI Camera/Menu System BringIn MainMenu", 2f);
		Assert.False(pConnector.m_bRoomUpdate || Rooms.m_bUpdatePlayerRoom);
	}

	// two rooms of one level listed: Carl's (a bare SDK client's) and Ann's; each item holds its own room
	[Fact]
	public void RoomList_TwoRoomsOfALevel_EachItemItsOwnRoomAndPlayers_TheSecondJoinsRoomTwo()
	{
		Start(10000, true);
		// Carl connects straight through the SDK and ignores its errors. He creates his room
		// before Ann, so his becomes 100 and hers 101.
		com.solmevio.lordariobingo.Connection pCarl = new com.solmevio.lordariobingo.Connection(Sdk.Server, e => { });
		pCarl.Call("login", new JsonObject { ["name"] = "Carl", ["avatarUrl"] = string.Empty });
		pCarl.Call("createRoom", new JsonObject { ["name"] = "Carl's", ["gameSetId"] = Defs.GAME_SET_NEWBIE });
		// Ann opens the room list, waits 4 seconds, then creates a new room. She is done once her
		// countdown shows.
		Ann("call GUI Camera/Menu System BringIn Game Room\nwait 4\ncall " + ROOMS + " OnClickNewRoom", "m_LabelDescription: Game starts in\n");
		string sShow = Do("call GUI Camera/Menu System BringIn Game Room", 8f);
		// The items come in room-number order. With rooms present, there is no placeholder item.
		Assert.Equal(new[] { 100, 101 }, Rooms.RoomItemList.Select(r => r.m_data.m_iRoomNumberId));
		// Each room name must be followed, within five lines, by the name of its own player. This
		// proves Carl and Ann are not swapped or merged.
		Assert.Matches("NEWBIE ROOM 100\n(  [^\n]*\n){0,4}[^\n]*/NameLabel: Carl\n(  [^\n]*\n){0,4}[^\n]*NEWBIE ROOM 101\n(  [^\n]*\n){0,4}[^\n]*/NameLabel: Ann\n", sShow);
		// Tapping the second item asks for the buy-in. Confirming it must place Bob in room 101,
		// and Ann must see him there.
		Assert.Contains("popup: PopupConfirmBuyIn\n", Do("tap " + ROOM_ITEM + "#1", 1f));
		Do("call PopupConfirmBuyIn OnConfirmClick", 6f);
		Assert.Equal(101, Sdk.GetCurrentRoomId());
		Assert.Contains("m_PlayerName: Bob\n", Ann("", "m_PlayerName: Bob\n"));
		// Carl's connection is closed here; Dispose does not know about it.
		pCarl.Close();
	}

	[Fact]
	public void CreateRoom_WithTheBuyInEntersItsCountdownAsTokenHolder_WithoutTheGameSaysSo()
	{
		// With 500 start gold, a Master room is refused with a popup.
		Start(500, false);
		Do("call GUI Camera/Menu System BringIn Game Room", 4f);
		Do("call " + ROOMS + " RetrieveMaster", 3f);
		Assert.Contains("m_LabelDescription: You need at least 10,000 gold to create a Master room.\n", Do("call " + ROOMS + " OnClickNewRoom", 1f));
		Ok();
		// The Newbie list has no rooms, so the first item is the new-room placeholder. Tapping it
		// creates room 100 and enters its countdown, which starts in the twenties, with Bob
		// holding the token.
		Do("call " + ROOMS + " RetrieveNewbie", 3f);
		string sShow = Do("tap " + ROOM_ITEM, 6f);
		Assert.StartsWith("panel: GamePlayMenu\n", sShow);
		Assert.Contains("m_PlayerName: Bob\n", sShow);
		Assert.Matches("m_LabelCounterObject: 2[0-9]\n", sShow);
		Assert.True(TokenManager.IsPlayerToken());
		Assert.Equal(100, Sdk.GetCurrentRoomId());
	}

	[Fact]
	public void JoinRoom_ShowsPotGoldAndBuyIn_ThenBothPlayersSeeEachOther()
	{
		Start(10000, true);
		AnnCreatesRoom();
		Do("call GUI Camera/Menu System BringIn Game Room", 4f);
		string sShow = Do("tap " + ROOM_ITEM, 1f);
		// The popup lines must appear in this order: the pot, which is nonzero, then Bob's 15,000,
		// then the Newbie buy-in of 500.
		Assert.Matches("popup: PopupConfirmBuyIn\n  CurrentPotValueLabel: [1-9][0-9,]*\n  CurrentMoneyValueLabel: 15,000\n  CostValueLabel: Buy-in: 500\n", sShow);
		sShow = Do("call PopupConfirmBuyIn OnConfirmClick", 6f);
		Assert.StartsWith("panel: GamePlayMenu\n", sShow);
		Assert.Contains("m_PlayerName: Ann\n", sShow);
		Assert.Equal(100, Sdk.GetCurrentRoomId());
		Assert.Contains("m_PlayerName: Bob\n", Ann("", "m_PlayerName: Bob\n"));
	}

	[Fact]
	public void PlayNow_JoinsTheCountingDownRoom_ButtonsDisabledWhileLooking()
	{
		Start(10000, true);
		AnnCreatesRoom();
		Commands.Run("call MainMenu PlayNowButton");
		UIButton pBack = null;
		bool bDisabled = false;
		// Polls every 0.02 s frame for up to 2 seconds. pBack keeps the last button found, because
		// the path may not resolve on every frame.
		for (int i = 0; i < 100 && !bDisabled; i++)
		{
			Engine.Step(0.02f);
			GameObject pButton = GameObject.Find(ROOMS + "/back button");
			pBack = pButton != null ? pButton.GetComponent<UIButton>() : pBack;
			bDisabled = pBack != null && pBack.controlState == UIButton.CONTROL_STATE.DISABLED;
		}
		Assert.True(bDisabled);
		Run(6f);
		// After 6 seconds the search is over: the button is enabled again, and Bob sits in Ann's
		// room 100.
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, pBack.controlState);
		Assert.Contains("m_PlayerName: Ann\n", Commands.Show());
		Assert.Equal(100, Sdk.GetCurrentRoomId());
	}

	// play now's first list (ahead of the stand-in's own) as a server may send it, no lobby in front: Ann's counting-down room, or no room
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PlayNow_ListWithoutTheLobby_JoinsItsFirstRoom_NoRoomCreatesOne(bool bAnn)
	{
		Start(10000, bAnn);
		if (bAnn)
			AnnCreatesRoom();
		Commands.Run("call MainMenu PlayNowButton");
		// Waits up to 2 seconds for the "Looking for a game" screen before injecting the list.
		for (int i = 0; i < 100 && !Commands.Show().Contains("Looking for a game"); i++)
			Engine.Step(0.02f);
		// With Ann, the injected list holds her room 100 (game set 1000, one user). Without her,
		// it is empty. Either way the expected end is room 100: her room joined, or a new first
		// room created.
		Rooms.OnRoomListUpdate("{\"data\":[" + (bAnn ? "{\"sfId\":100,\"gameSetId\":1000,\"userCount\":1,\"isLobby\":false}" : "") + "]}");
		Run(6f);
		Assert.Equal(100, Sdk.GetCurrentRoomId());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]	// play now finds no room and creates one
	public void ServerThatStopsAnswering_EndsInTheTimeoutPopupThenTheRoomList(bool bPlayNow)
	{
		Start(10000, false);
		if (bPlayNow)
		{
			Commands.Run("call MainMenu PlayNowButton");
			// Waits up to 4 seconds until ShowLoadScreen is pending, so the server drops while
			// play now is still in progress.
			for (int i = 0; i < 200 && !Rooms.IsInvoking("ShowLoadScreen"); i++)
				Engine.Step(0.02f);
			m_Server.Stop();
			Run(2f);
		}
		else
		{
			Do("call GUI Camera/Menu System BringIn Game Room", 4f);
			m_Server.Stop();
			Do("call " + ROOMS + " OnClickNewRoom", 2f);
		}
		// Three popups must appear in order: the room is unavailable, then the room list is not
		// available, then after 50 more seconds the connection timed out. Ok confirms each one in
		// turn.
		Assert.Contains("This room is full or no longer available.", Ok());
		Assert.Contains("room list not available", Ok());
		Run(50f);
		Assert.Contains("m_LabelDescription: The connection timed out.\n", Ok());
		string sShow = Commands.Show();
		Assert.StartsWith("panel: Game Room\n", sShow);
		// After the last popup, only the room list remains and no timeout text is left on it.
		Assert.DoesNotContain("timed out", sShow);
	}

	[Theory]
	[InlineData(1000, Defs.ROOM_LEVEL.Newbie)]
	[InlineData(1001, Defs.ROOM_LEVEL.Beginner)]
	[InlineData(1002, Defs.ROOM_LEVEL.Advanced)]
	[InlineData(1003, Defs.ROOM_LEVEL.Expert)]
	[InlineData(1004, Defs.ROOM_LEVEL.Master)]
	public void GameSetIdsAndLevelsMapBothWays(int iGameId, Defs.ROOM_LEVEL eLevel)
	{
		// Game sets 1000 to 1004 map to the levels Newbie through Master, in both directions.
		Assert.Equal(eLevel, GameRoom.GameIdToLevel(iGameId));
		Assert.Equal(iGameId, GameRoom.LevelToGameId((int)eLevel));
	}

	[Fact]
	public void UnknownGameSetsAndLevelsFallBackToNewbie()
	{
		// In both directions, an unknown value falls back to Newbie.
		Assert.Equal(Defs.ROOM_LEVEL.Newbie, GameRoom.GameIdToLevel(Defs.GAME_SET_GENERAL));
		Assert.Equal(Defs.GAME_SET_NEWBIE, GameRoom.LevelToGameId((int)Defs.ROOM_LEVEL.None));
	}

	class TestRoom : GameRoom
	{
		/// <summary>
		/// Makes MayCreateEmptyRoom callable from the test.
		/// </summary>
		public bool MayCreateEmpty()
		{
			return MayCreateEmptyRoom();
		}
	}

	static GameRoomItemData Room(int iId, int iPlayers, GameRoomItemData.ROOM_STATE eState)
	{
		// A Beginner room with the given id and state. Its first iPlayers seats hold empty
		// players.
		GameRoomItemData pData = new GameRoomItemData(Defs.ROOM_LEVEL.Beginner, iId, eState, 30);
		for (int i = 0; i < iPlayers; i++)
			pData.SetPlayer(new GameRoomPlayerData(), i);
		return pData;
	}

	// the room menu alone (inactive: nothing of its scene needed)
	static TestRoom RoomMenu()
	{
		// Clears the world, so items added by the test are the only ones present.
		Engine.Reset();
		GameObject pObject = new GameObject("rooms");
		pObject.active = false;
		return pObject.AddComponent<TestRoom>();
	}

	[Theory]
	[InlineData(1000, 5, GameRoomItemData.ROOM_STATE.CountingDown, true)]
	[InlineData(999, 5, GameRoomItemData.ROOM_STATE.CountingDown, false)]
	[InlineData(1000, 6, GameRoomItemData.ROOM_STATE.CountingDown, false)]
	[InlineData(1000, 5, GameRoomItemData.ROOM_STATE.Playing, false)]
	[InlineData(1000, 5, GameRoomItemData.ROOM_STATE.Waiting, false)]
	public void MayEnterRoom_NeedsTheBuyInAFreeSeatAndTheCountdown(int iMoney, int iPlayers, GameRoomItemData.ROOM_STATE eState, bool bMay)
	{
		TestRoom pMenu = RoomMenu();
		Player.m_data = new GameRoomPlayerData { iMoney = iMoney };
		// The cases show a Beginner buy-in of 1,000 (999 fails), six seats (a sixth player
		// blocks), and that only CountingDown admits.
		Assert.Equal(bMay, pMenu.MayEnterRoom(Room(7, iPlayers, eState), false));
	}

	[Theory]
	[InlineData(new int[0], true)]
	[InlineData(new int[] { 5 }, true)]
	[InlineData(new int[] { 5, 4 }, false)]
	[InlineData(new int[] { 6, 1 }, false)]
	public void MayCreateEmptyRoom_OnlyWhenNoListedRoomHasFourOrFewerPlayers(int[] vPlayers, bool bMay)
	{
		TestRoom pMenu = RoomMenu();
		// Index -1 builds the placeholder: id -12345, no players, Waiting. The listed rooms follow
		// as 100, 101 and so on, all counting down.
		for (int i = -1; i < vPlayers.Length; i++)	// the "new room" item first: it never counts
		{
			GameRoomItem pItem = new GameObject("room").AddComponent<GameRoomItem>();
			pItem.m_data = i < 0 ? Room(-12345, 0, GameRoomItemData.ROOM_STATE.Waiting) : Room(100 + i, vPlayers[i], GameRoomItemData.ROOM_STATE.CountingDown);
			pMenu.RoomItemList.Add(pItem);
		}
		// A room with five or six players does not block creating one. A room with four or fewer
		// does: { 5, 4 } and { 6, 1 } both fail.
		Assert.Equal(bMay, pMenu.MayCreateEmpty());
	}

	[Fact]
	public void RoomCookieManager_CookieTextRoundTrip()
	{
		string[] vValues = { null, "25", "1500", "1", "17" };
		// Slot 0 is never set and stays null. Slots 1 to 4 must come back unchanged through ToJson
		// and Load.
		for (int i = 1; i < vValues.Length; i++)
			RoomCookieManager.SetCookie(i, vValues[i], false);
		Assert.Equal(vValues, RoomCookieManager.Load(RoomCookieManager.ToJson()));
		// The JSON text "null" loads as a null array.
		Assert.Null(RoomCookieManager.Load("null"));
	}

	[Fact]
	public void TokenManager_NextTokenIsTheFirstOtherPlayer_ByLogTheFirstNotYetToken_ElseTheOldestOtherOfTheLog()
	{
		Player.m_data = new GameRoomPlayerData { iPlayerId = 7 };
		TokenManager pTokens = TokenManager.GetSelf();
		TokenManager.ClearToken();
		// Player 7 is alone, so the token stays with him.
		Assert.Equal(7, pTokens.GetAnotherToken(new int[] { 7 }, true));
		TokenManager.SetToken(3);
		TokenManager.SetToken(5);
		// The log is 3, 5. With false, 3 is chosen. With true, 9 is chosen, the first listed
		// player not in the log.
		Assert.Equal(3, pTokens.GetAnotherToken(new int[] { 9, 5, 3 }, false));
		Assert.Equal(9, pTokens.GetAnotherToken(new int[] { 9, 5, 3 }, true));
		TokenManager.ClearToken();
		TokenManager.SetToken(9);
		TokenManager.SetToken(3);
		TokenManager.SetToken(5);
		// The log is 9, 3, 5 and all three are present, so 9, the oldest in the log, is chosen.
		// PossibleTokenIds is then 3, 5.
		Assert.Equal(9, pTokens.GetAnotherToken(new int[] { 3, 5, 9 }, true));
		Assert.Equal(new int[] { 3, 5 }, pTokens.PossibleTokenIds);
		TokenManager.ClearToken();
		TokenManager.SetToken(3);
		TokenManager.SetToken(5);
		TokenManager.SetToken(3);	// two players in turn: the oldest of the log is the holder himself
		// The log is 3, 5, 3. The oldest entry is the current holder himself, so 5 is chosen.
		Assert.Equal(5, pTokens.GetAnotherToken(new int[] { 3, 5 }, true));
	}
}
