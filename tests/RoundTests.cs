// A whole bingo round between two players, each a copy of the game (engine, game, SDK, host) in its own
// AssemblyLoadContext meeting through an in-process server; plus the branches the round rests on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using com.solmevio.lordariobingo;
using Xunit;

/// <summary>
/// No IDisposable: each test starts the server itself and stops it in a finally block.
/// </summary>
public class RoundTests
{
	// one player's game: its assemblies loaded apart, so its engine (one static world) and statics are its own
	class GameCopy : AssemblyLoadContext
	{
		/// <summary>
		/// Everything the game needs to run as a player; these and only these are loaded apart.
		/// </summary>
		static readonly string[] s_vOwn = { "UnityEngine", "Plugins", "Bingo", "LordaRioSdk", "Host" };

		/// <summary>
		/// The context is named after the user; the facade's server and user are set through
		/// reflection before the splash is built, so the game starts against this server as that
		/// user.
		/// </summary>
		public GameCopy(string sServer, string sUser) : base(sUser)
		{
			T("com.solmevio.lordariobingo.LordaRioFacade").GetField("Server").SetValue(null, sServer);
			T("com.solmevio.lordariobingo.LordaRioFacade").GetField("UserName").SetValue(null, sUser);
			// Silences this copy's engine log.
			T("UnityEngine.Engine").GetField("Log").SetValue(null, TextWriter.Null);
			Call("Scenes", "BuildSplash");
		}

		protected override Assembly Load(AssemblyName pName)
		{
			return Array.IndexOf(s_vOwn, pName.Name) < 0 ? null : LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, pName.Name + ".dll"));
		}

		public Type T(string sType)
		{
			// Searches the five assemblies in order and takes the first that has the type; First
			// throws if none does. LoadFromAssemblyName goes through Load, so the copy's own
			// assembly is used.
			return s_vOwn.Select(s => LoadFromAssemblyName(new AssemblyName(s)).GetType(sType)).First(t => t != null);
		}

		public object Call(string sType, string sMethod, params object[] vArgs)
		{
			// Static methods only, public or not; the test cannot name the copy's types at compile
			// time.
			return T(sType).GetMethod(sMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, vArgs);
		}

		public object Enum(string sType, string sValue)
		{
			// The value must be of the copy's own enum type, which a type from the test's own load
			// is not.
			return System.Enum.Parse(T(sType), sValue);
		}

		public string Run(string sCommand)
		{
			return (string)Call("Commands", "Run", sCommand);
		}

		public string Show()
		{
			return Run("show");
		}

		public void Step(float fSeconds)
		{
			Call("UnityEngine.Engine", "Step", fSeconds);
		}

		/// <summary>
		/// dynamic, because the copy's objects are of types the test assembly does not share.
		/// </summary>
		public dynamic Menu()
		{
			return Call("GamePlayMenu", "GetInstance");
		}

		public dynamic Player()
		{
			return T("Player").GetField("m_data").GetValue(null);
		}

		public dynamic Find(string sPath, string sComponent)
		{
			// Finds the object by path in this copy's world and takes the named component from it.
			return ((dynamic)Call("UnityEngine.GameObject", "Find", sPath)).GetComponent(T(sComponent));
		}
	}

	/// <summary>
	/// Port 0; players connect to the port read after Start.
	/// </summary>
	LordaRioServer.Server m_Server = new LordaRioServer.Server(0);
	/// <summary>
	/// Bob stays null in the branch tests, where only Ann runs a game.
	/// </summary>
	GameCopy m_Ann, m_Bob;

	// the players' frames side by side; the network gets a (real) moment between frames
	void Run(float fSeconds)
	{
		// Both games step in 0.1 s frames, one after the other; the 1 ms sleep gives messages on
		// the loopback time to arrive.
		for (float t = 0f; t < fSeconds; t += 0.1f)
		{
			m_Ann.Step(0.1f);
			if (m_Bob != null)
				m_Bob.Step(0.1f);
			Thread.Sleep(1);
		}
	}

	// runs until the condition holds (at most fSeconds)
	bool Until(Func<bool> pDone, float fSeconds)
	{
		// Checks every 0.5 s of game time, e.g. 15 s allows up to 30 checks; the last check
		// decides the result.
		for (float t = 0f; t < fSeconds && !pDone(); t += 0.5f)
			Run(0.5f);
		return pDone();
	}

	GameCopy Start(string sUser)
	{
		GameCopy pPlayer = new GameCopy(IPAddress.Loopback + ":" + m_Server.Port, sUser);
		// 160 frames of 0.05 s, 8 s of game time, for the splash to reach the login screen before
		// the click.
		for (float t = 0f; t < 8f; t += 0.05f)
			pPlayer.Step(0.05f);
		pPlayer.Run("call LoginScreen OnLoginClick");
		return pPlayer;
	}

	// calls a method of an object of a game copy (types of its own load context as arguments)
	static object Do(object pTarget, string sMethod, params object[] vArgs)
	{
		// Picks by name, argument count and arguments that fit each parameter type, so the method
		// taking the copy's enum is the one found.
		return pTarget.GetType().GetMethods().First(m => m.Name == sMethod && m.GetParameters().Length == vArgs.Length
			&& m.GetParameters().Zip(vArgs, (p, a) => p.ParameterType.IsInstanceOfType(a)).All(b => b)).Invoke(pTarget, vArgs);
	}

	// the player's screen shows the text
	static void Sees(GameCopy pPlayer, string sText)
	{
		string sShow = pPlayer.Show();
		// The whole screen text goes into the failure message.
		Assert.True(sShow.Contains(sText), "not seen: " + sText + "\n" + sShow);
	}

	static int Number(string sShow, string sLabel)
	{
		// Reads the number after "label: ", e.g. "m_LabelHousePot: 3,375" gives 3375, and -1 when
		// the label is absent.
		Match m = Regex.Match(sShow, Regex.Escape(sLabel) + ": ([-0-9,]+)");
		return m.Success ? int.Parse(m.Groups[1].Value.Replace(",", "")) : -1;
	}

	static string Balls(string sShow)
	{
		// The drawn ball numbers on screen, in display order, joined by spaces; empty before any
		// draw.
		return string.Join(" ", Regex.Matches(sShow, @"BallViewsPool prefab\(Clone\)/m_LabelNumber: (\d+)").Select(m => m.Groups[1].Value));
	}

	[Fact]
	public void TwoPlayersPlayARoundFromCountdownToSummaryThenOneLeaves()
	{
		m_Server.Start();
		m_Ann = Start("Ann");
		m_Bob = Start("Bob");
		try
		{
			Run(3f);
			m_Ann.Run("call PopupDailyReward ClosePanel");
			m_Bob.Run("call PopupDailyReward ClosePanel");
			m_Ann.Run("call GUI Camera/Menu System BringIn Game Room");
			Run(3f);
			m_Ann.Run("call Game Room OnClickNewRoom");
			Run(6f);
			m_Bob.Run("call MainMenu PlayNowButton");

			// 1. countdown and cards: the token holder's countdown on both screens, a card each, then Bob buys the other four
			Assert.True(Until(() => Number(m_Ann.Show(), "m_LabelHousePot") == 1000 && Number(m_Bob.Show(), "m_LabelHousePot") == 1000, 15f), m_Bob.Show());
			Sees(m_Ann, "m_vOpponents 1/m_PlayerName: Bob");
			Sees(m_Bob, "m_vOpponents 1/m_PlayerName: Ann");
			// Both count down from the token holder's time, so they may differ by at most 2.
			Assert.InRange(Number(m_Bob.Show(), "m_LabelCounterObject") - Number(m_Ann.Show(), "m_LabelCounterObject"), -2, 2);
			Assert.Equal(new[] { 14500, 14500 }, new[] { (int)m_Ann.Player().iMoney, (int)m_Bob.Player().iMoney });
			m_Bob.Run("call GamePlayMenu/prepareGame OnClickBuyAllCard");
			Run(1f);
			// Four more cards at 500 each cost 2,000: the pot rises to 3,000, Bob's gold falls to
			// 12,500.
			Sees(m_Bob, "m_LabelDescription: Buy 4 card(s) for 2,000 gold?");
			m_Bob.Run("call Popup Yes Cancel(Clone) OnConfirmClick");
			Assert.True(Until(() => Number(m_Ann.Show(), "m_LabelHousePot") == 3000 && Number(m_Bob.Show(), "m_LabelHousePot") == 3000, 5f), m_Bob.Show());
			Assert.Equal(12500, (int)m_Bob.Player().iMoney);

			// 5. chat, through the word filter: a balloon by the sender on the other screen, a line in both histories
			m_Bob.Run("call GamePlayMenu/chatController OnChatClick");
			Run(1f);
			// The last word goes through the word filter and shows as asterisks on both screens.
			m_Bob.Run("type good luck, fuck");
			Assert.True(Until(() => m_Ann.Show().Contains("m_vOpponents 1/ChatBalloonsPool prefab(Clone)/m_LabelContent: good luck, ****"), 3f), m_Ann.Show());
			Sees(m_Bob, "m_SampleChatItem(Clone)/Text: Bob: good luck, ****");
			m_Bob.Run("call PopupChatRoom ClosePanel");
			m_Ann.Run("call GamePlayMenu/chatController OnChatClick");
			Run(1f);
			Sees(m_Ann, "m_SampleChatItem(Clone)/Text: Bob: good luck, ****");
			m_Ann.Run("call PopupChatRoom ClosePanel");

			// 6. the small slot machine spins and pays the prize its map gives for the reels (a sure win here)
			dynamic pSlot = m_Ann.Find("SmallSlotMachine", "SmallSlotMachine");
			// The chance is a static field, set through reflection on the copy's type.
			pSlot.GetType().GetField("iChanceToWin").SetValue(null, 10);
			int iSlotWins = m_Ann.Player().m_iSlotMachineWon, iGold = m_Ann.Player().iMoney;
			m_Ann.Run("call GUI Camera/SlotMachine OnMiniSlotMachineRequest");
			Assert.True(Until(() => (int)m_Ann.Player().m_iSlotMachineWon == iSlotWins + 1, 15f));
			int[,] vMap = (int[,])pSlot.GetType().GetField("m_iItemListMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pSlot);
			// The expected prize is read from the machine's own private map, using the first
			// reel's column and its current item.
			int iPrize = vMap[(int)pSlot.pItemList[0].iItemPackColumn, Math.Abs((int)pSlot.pItemList[0].GetRealCurrentSlotItemID() - 7)];
			Assert.Equal(iGold + (iPrize < 100 ? iPrize : 0), (int)m_Ann.Player().iMoney);

			// 2. at zero the token holder syncs and both draw the same balls
			Assert.True(Until(() => Balls(m_Ann.Show()) != "", 25f));
			Run(1f);
			string sBalls = Balls(m_Ann.Show());
			Assert.Equal(sBalls, Balls(m_Bob.Show()));
			Run(4f);
			// Four seconds are enough for the next ball to be drawn.
			Assert.NotEqual(sBalls, Balls(m_Ann.Show()));	// the next ball, Defs.NORMAL_DRAW_INTERVAL later
			Assert.Equal(Balls(m_Ann.Show()), Balls(m_Bob.Show()));

			// 3, 4. marks, a bonus click, the first line (a crown on both screens), the full card
			bool bFirstLine = false, bBonus = false;
			GameCopy pWinner = null;
			// Up to 300 s of game time, one check a second, until one player can call bingo.
			for (int i = 0; i < 300 && pWinner == null; i++)
			{
				Run(1f);
				foreach (GameCopy p in new[] { m_Ann, m_Bob })
				{
					string sShow = p.Show();
					Match pTap = Regex.Match(sShow, @"bolinha (\d+)/TapImagesPool prefab\(Clone\): picture");
					// The first bonus number seen on either card is clicked once; it pays between
					// 10 and 29 gold.
					if (!bBonus && pTap.Success)
					{
						int iBefore = p.Player().iMoney;
						p.Run("call GamePlayMenu/playerCardController/m_SampleCard(Clone)/PlayerCardNumbersParent/bolinha " + pTap.Groups[1].Value + " OnClick");
						Run(4f);
						Assert.InRange((int)p.Player().iMoney - iBefore, 10, 29);
						bBonus = true;
					}
					Match pCrown = Regex.Match(sShow, @"m_vOpponents (\d)/CrownsPool prefab\(Clone\): picture");
					if (!bFirstLine && pCrown.Success)
					{
						GameCopy pOther = p == m_Ann ? m_Bob : m_Ann;
						// Each screen lists its own player and the opponent in swapped slots, so
						// the crown in slot d on one screen is in slot 1 - d on the other.
						string sCrown = "m_vOpponents " + (1 - int.Parse(pCrown.Groups[1].Value)) + "/CrownsPool prefab(Clone): picture";
						Assert.True(Until(() => pOther.Show().Contains(sCrown), 3f), pOther.Show());
						Run(1f);
						// Worked: 3,000 × 1.25 = 3,750, a tenth of it is 375, and 3,750 - 375 =
						// 3,375.
						Assert.Equal(3375, Number(p.Show(), "m_LabelHousePot"));	// a tenth of the pot (3,000 + 25% from the house) went to the line
						Assert.Equal(3375, Number(pOther.Show(), "m_LabelHousePot"));
						bFirstLine = true;
					}
					// The bingo button shows its label only to the player whose card can call it.
					if (sShow.Contains("Game Drawing Module/BingoButton: [BINGO]"))
						pWinner = p;
				}
			}
			Assert.True(bFirstLine && bBonus && pWinner != null);
			Sees(m_Ann, "m_vOpponents 1/m_MinimizedCard/NumberSample(Clone)/m_StatesObject: state 4");	// Bob's marks (correct), mirrored
			int iWon = pWinner.Player().m_iBingoWon, iMinutes = pWinner.Player().m_iTimePlayed;
			pWinner.Run("call GamePlayMenu CallBingo");
			// Both players reach the summary after the bingo call, within 20 s.
			Assert.True(Until(() => m_Ann.Show().StartsWith("panel: Summary") && m_Bob.Show().StartsWith("panel: Summary"), 20f));
			Run(0.5f);	// the panels wake a frame after they open
			string sWinner = "m_GameRoomPlayerSample(Clone)/NameLabel: " + (pWinner == m_Ann ? "Ann" : "Bob");
			Sees(m_Ann, sWinner);
			Sees(m_Bob, sWinner);
			// The summary total is the pot left after the line prize.
			Sees(m_Bob, "m_LabelTotal: Total: 3,375");
			Sees(m_Bob, "m_LabelCountDown: Next round in");
			Assert.Equal(iWon + 1, (int)pWinner.Player().m_iBingoWon);
			// The round adds at least 4 minutes to the winner's time played.
			Assert.True(pWinner.Player().m_iTimePlayed >= iMinutes + 4);

			// the next round in the same room, a card each again
			Assert.True(Until(() => Number(m_Ann.Show(), "m_LabelHousePot") == 1000 && Number(m_Bob.Show(), "m_LabelHousePot") == 1000, 30f));

			// 7. Ann leaves before it starts: back to the rooms with her card's gold, Bob is told and holds the token alone
			int iRounds = m_Ann.Player().m_iRoundsPlayed, iMoney = m_Ann.Player().iMoney;
			m_Ann.Run("call GamePlayMenu OnExitClick");
			Run(1f);
			Sees(m_Ann, "Do you really want to leave the game?");
			m_Ann.Run("call Popup Yes Cancel(Clone) OnConfirmClick");
			// Bob's screen drops Ann's name once he is told she left.
			Assert.True(Until(() => !m_Bob.Show().Contains("Ann"), 5f), m_Bob.Show());
			Assert.StartsWith("panel: Game Room", m_Ann.Show());
			Assert.Equal(iRounds + 1, (int)m_Ann.Player().m_iRoundsPlayed);
			// Ann's unplayed card is refunded: her gold rises by its 500, and the round still
			// counts as played.
			Assert.Equal(iMoney + 500, (int)m_Ann.Player().iMoney);
			Assert.True((bool)m_Bob.Player().Token);
			// Alone with the token, Bob's game reports that there are too few players, within 35
			// s.
			Assert.True(Until(() => m_Bob.Show().Contains("There are not enough players to start the game"), 35f), m_Bob.Show());
		}
		finally
		{
			m_Server.Stop();
		}
	}

	// ---- the branches: Ann in her own room holding the token, Zed (and Yan, Wes) a bare connection to the
	// same server that joins, talks and leaves as another player's game would

	Connection m_Zed;
	int m_iZedId;
	/// <summary>
	/// Filled by Zed's connection callback; each add and read locks the list.
	/// </summary>
	readonly List<JsonObject> m_vZedHeard = new List<JsonObject>();

	/// <summary>
	/// Starts the server and Ann alone, opens a new room, waits until her menu has loaded and the
	/// countdown runs, then Zed joins; returns Ann's game menu.
	/// </summary>
	dynamic AnnInHerRoomWithZed()
	{
		m_Server.Start();
		m_Ann = Start("Ann");
		Run(3f);
		m_Ann.Run("call PopupDailyReward ClosePanel");
		m_Ann.Run("call GUI Camera/Menu System BringIn Game Room");
		Run(2f);
		m_Ann.Run("call Game Room OnClickNewRoom");
		Assert.True(Until(() => m_Ann.Menu().m_bLoadFinished && m_Ann.Menu().m_pGameFlow.GetState().ToString() == "ST_COUNTDOWN", 20f));
		m_Zed = Joins("Zed", out m_iZedId, e => { lock (m_vZedHeard) m_vZedHeard.Add(e); });
		return m_Ann.Menu();
	}

	// another bare connection that logs in and joins Ann's room
	Connection Joins(string sName, out int iId, Action<JsonObject> pHeard = null)
	{
		Connection pOther = new Connection(IPAddress.Loopback + ":" + m_Server.Port, pHeard ?? (e => { }));
		// The login answer carries the user id that the game messages use as userId.
		iId = (int)pOther.Call("login", new JsonObject { ["name"] = sName, ["avatarUrl"] = "" })["id"];
		// Joins by the room number Ann's game holds.
		Does(pOther, "joinRoom", new JsonObject { ["roomId"] = (int)m_Ann.Menu().GetRoomData().m_iRoomNumberId });
		return pOther;
	}

	void ZedSays(int iType, string sData)
	{
		Says(m_Zed, m_iZedId, iType, sData);
	}

	void Says(Connection pWho, int iWho, int iType, string sData)
	{
		// The data is itself a JSON string, nested inside the message that MiniJSON encodes.
		Hashtable pMessage = new Hashtable { ["userId"] = iWho, ["type"] = iType, ["data"] = sData };
		Does(pWho, "gameMessage", new JsonObject { ["message"] = MiniJSON.JsonEncode(pMessage) });
	}

	void ZedDoes(string sOp, JsonObject jArgs = null)
	{
		Does(m_Zed, sOp, jArgs);
	}

	// a bare connection's request; the server has passed on what it makes the others hear before it answers, give it a real moment to arrive
	void Does(Connection pWho, string sOp, JsonObject jArgs = null)
	{
		pWho.Call(sOp, jArgs);
		Thread.Sleep(50);
		// A second of both games' frames, so Ann's game handles what the server passed on.
		Run(1f);
	}

	// the data of the game messages of that type that reached Zed
	List<JsonObjectHelper> ZedHeard(int iType)
	{
		// A real moment first, for Ann's replies to reach Zed's connection.
		Thread.Sleep(50);
		lock (m_vZedHeard)
		{
			return m_vZedHeard.Where(e => (string)e["event"] == "gameMessage").Select(e => new JsonObjectHelper((string)e["message"]))
				.Where(j => j.GetInt("type") == iType).Select(j => new JsonObjectHelper(j.GetString("data"))).ToList();
		}
	}

	[Fact]
	public void GetRandomizedBallList_IsAPermutationOf1To75()
	{
		// Sorted, the list equals 1 to 75, so each ball is there exactly once.
		Assert.Equal(Enumerable.Range(1, 75), GameMultiplayerScript.GetRandomizedBallList().OrderBy(i => i));
	}

	[Theory]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_READY)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_BALL_MARKED)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_BINGO)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_BALL_LIST)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_CHAT)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_ARE_YOU_READY)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_CARD_UPDATE)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_TOKEN_NOTIFICATION)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_COUNTDOWN)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_HOUSEPOT)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_CHECK_BALL)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_BINGO_FINISH)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_SUMMARY)]
	[InlineData(GameMultiplayerScript.MESSAGE_TYPE_TIME_REMAINING)]
	public void OnMessageReceived_FromAnotherPlayer(int iType)
	{
		dynamic pMenu = AnnInHerRoomWithZed();
		try
		{
			int iAnn = m_Ann.Player().iPlayerId;
			// Only card0 holds a card; the others are the string "null".
			string sCards = MiniJSON.JsonEncode(new Hashtable { ["card0"] = PlayerCardBase.tempInit().ToJson(), ["card1"] = "null", ["card2"] = "null", ["card3"] = "null", ["card4"] = "null" });
			// Slot 1 of Ann's opponents is Zed.
			dynamic pZedCards = pMenu.opponentsController.m_vOpponents[1];
			switch (iType)
			{
				case GameMultiplayerScript.MESSAGE_TYPE_READY:
					ZedSays(iType, sCards);
					Assert.Equal(OpponentsController.OPPONENT_STATUS_READY, (int)pMenu.opponentsController.m_bOpponentStatus[1]);
					// Only card 0 is enabled, as the message gave one card.
					Assert.Equal(new[] { true, false, false, false, false }, (bool[])pZedCards.m_vEnabledCards);
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_BALL_MARKED:
					ZedSays(GameMultiplayerScript.MESSAGE_TYPE_READY, sCards);
					ZedSays(iType, "{\"cardNumber\":0,\"row\":1,\"col\":3,\"state\":4}");
					// Row 1, column 3 of Zed's card; state 4 shows as Correct.
					Assert.Equal("Correct", pZedCards.m_MinimizedCard.GetNumberView(1, 3).GetState().ToString());
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_BINGO:
					ZedSays(iType, "{\"bingoMode\":1}");
					Sees(m_Ann, "m_vOpponents 1/CrownsPool prefab(Clone): picture");
					// bingoMode 1 puts the round in full-card mode, and Ann's screen shows a crown
					// for Zed.
					Assert.Equal("FullCard", pMenu.GetBingoMode().ToString());
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_BALL_LIST:
					int[] vBalls = GameMultiplayerScript.GetRandomizedBallList();
					ZedSays(iType, MiniJSON.JsonEncode(new Hashtable { ["list"] = vBalls }));
					Assert.Equal("ST_GAMERUNNING", pMenu.m_pGameFlow.GetState().ToString());
					Run(4f);
					// The first ball in the list is shown with two digits after four seconds.
					Sees(m_Ann, "BallViewsPool prefab(Clone)/m_LabelNumber: " + vBalls[0].ToString("00"));
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_CHAT:
					ZedSays(iType, "{\"message\":\"hi Ann\"}");
					Sees(m_Ann, "m_vOpponents 1/ChatBalloonsPool prefab(Clone)/m_LabelContent: hi Ann");
					Joins("Yan", out _).Close();	// the newcomer's messenger is cleared, Zed's balloon stays
					Sees(m_Ann, "m_vOpponents 1/ChatBalloonsPool prefab(Clone)/m_LabelContent: hi Ann");
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_ARE_YOU_READY:
					ZedSays(iType, sCards);
					Assert.True((bool)pZedCards.IsCardEnabled(0));
					// Ann answers with a single READY carrying her first card's JSON.
					Assert.Equal((string)pMenu.playerCardController.GetBallGroupData(0).ToJson(), ZedHeard(GameMultiplayerScript.MESSAGE_TYPE_READY).Single().GetString("card0"));
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_CARD_UPDATE:
					ZedSays(iType, "{\"iUserId\":" + m_iZedId + "}");
					// An update naming Zed himself gets no READY from Ann; one naming Ann gets
					// exactly one.
					Assert.Empty(ZedHeard(GameMultiplayerScript.MESSAGE_TYPE_READY));
					ZedSays(iType, "{\"iUserId\":" + iAnn + "}");
					Assert.Single(ZedHeard(GameMultiplayerScript.MESSAGE_TYPE_READY));
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_TOKEN_NOTIFICATION:
					ZedSays(iType, "{\"tokenList\":[" + m_iZedId + "," + iAnn + ",-1],\"gameState\":4}");
					// Zed is first in the token list, so Ann no longer holds the token.
					Assert.False((bool)m_Ann.Player().Token);
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_COUNTDOWN:
					ZedSays(iType, "{\"message\":\"Giveme the time!\"}");
					Assert.NotEmpty(ZedHeard(GameMultiplayerScript.MESSAGE_TYPE_TOKEN_NOTIFICATION));
					// Ann, as token holder, answers the request with a token notice and with a
					// time addressed to Zed.
					Assert.Contains(ZedHeard(GameMultiplayerScript.MESSAGE_TYPE_TIME_REMAINING), j => j.GetInt("iUserId") == m_iZedId && j.GetInt("timeRemaining") > 0);
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_HOUSEPOT:
					ZedSays(iType, "{\"iGold\":1000,\"iUserId\":" + iAnn + "}");
					Assert.Equal(1500, (int)pMenu.GetRoomData().GetCurrentPot());
					// Zed's 1,000 on top of Ann's 500 card makes 1,500, sent on to the room with
					// userId -1.
					Assert.Contains(ZedHeard(iType), j => j.GetInt("iUserId") == -1 && j.GetInt("iGold") == 1500);
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_CHECK_BALL:
					ZedSays(iType, "{\"iCurrentBall\":7}");
					object pUpdater = pMenu.ballDrawingUpdater;
					// A private field, read through reflection.
					Assert.Equal(7, pUpdater.GetType().GetField("m_iServerCurrentBall", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pUpdater));
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_BINGO_FINISH:
					ZedSays(iType, "{\"message\":\"ok\"}");
					Assert.Contains(m_iZedId, (int[])pMenu.MultiplayerScript.m_iUserChecker);
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_SUMMARY:
					ZedSays(GameMultiplayerScript.MESSAGE_TYPE_BINGO, "{\"bingoMode\":0}");
					ZedSays(iType, "{\"message\":\"\"}");
					// A bingo and then a summary message bring Ann to the summary panel with Zed
					// on it.
					Assert.True(Until(() => m_Ann.Show().StartsWith("panel: Summary"), 3f), m_Ann.Show());
					Sees(m_Ann, "NameLabel: Zed");
					break;
				case GameMultiplayerScript.MESSAGE_TYPE_TIME_REMAINING:
					ZedSays(iType, "{\"timeRemaining\":12,\"iUserId\":-2}");
					// Twelve seconds were sent; about a second of frames runs after they arrive,
					// leaving 10 to 11.
					Assert.InRange((int)pMenu.prepareGame.GetRemainingTime(), 10, 11);
					break;
			}
		}
		finally
		{
			m_Zed.Close();
			m_Server.Stop();
		}
	}

	[Theory]
	[InlineData("ST_COUNTDOWN", "ST_COUNTDOWN", null)]
	[InlineData("ST_WAITING_SERVER", "ST_COUNTDOWN", "There are not enough players to start the game")]
	[InlineData("ST_SYNCRONIZING", "ST_COUNTDOWN", "There are not enough players to start the game")]
	[InlineData("ST_GAMERUNNING", "ST_BINGO", "BINGO! You won, as the last player with cards")]
	public void BingoGameFlow_WhenThePlayerLeavesIn(string sState, string sThen, string sShown)
	{
		dynamic pMenu = AnnInHerRoomWithZed();
		try
		{
			// Zed is made token holder first, so his leaving moves the token to Ann.
			ZedSays(GameMultiplayerScript.MESSAGE_TYPE_TOKEN_NOTIFICATION, "{\"tokenList\":[" + m_iZedId + ",-1,-1],\"gameState\":4}");
			// Do, because SetState takes the copy's own enum value.
			Do(pMenu.m_pGameFlow, "SetState", m_Ann.Enum("StateFlow_e", sState));
			Run(2f);
			ZedDoes("leaveRoom");	// Zed holds the token: it moves to Ann, who is alone
			Assert.True((bool)m_Ann.Player().Token);
			Assert.Equal(sThen, pMenu.m_pGameFlow.GetState().ToString());
			if (sShown == null)
				Assert.StartsWith("panel: GamePlayMenu\n", m_Ann.Show());
			else
				Sees(m_Ann, sShown);
		}
		finally
		{
			m_Zed.Close();
			m_Server.Stop();
		}
	}

	[Fact]
	public void HousePot_DropsByTheBetsOfAPlayerWhoLeavesBeforeTheStart_AndKeepsThoseOfThePlayersAfterHim()
	{
		dynamic pMenu = AnnInHerRoomWithZed();
		Connection pYan = Joins("Yan", out int iYan), pWes = Joins("Wes", out _);
		try
		{
			ZedSays(GameMultiplayerScript.MESSAGE_TYPE_HOUSEPOT, "{\"iGold\":1000,\"iUserId\":" + m_Ann.Player().iPlayerId + "}");
			// Ann's 500 card plus Zed's 1,000 gives 1,500.
			Assert.True(Until(() => Number(m_Ann.Show(), "m_LabelHousePot") == 1500, 2f));
			ZedDoes("leaveRoom");
			// Zed leaves before the start, and his 1,000 is taken off: 500.
			Assert.True(Until(() => Number(m_Ann.Show(), "m_LabelHousePot") == 500, 2f));
			Assert.Equal(500, (int)pMenu.GetRoomData().GetCurrentPot());
			Says(pYan, iYan, GameMultiplayerScript.MESSAGE_TYPE_HOUSEPOT, "{\"iGold\":1000,\"iUserId\":" + m_Ann.Player().iPlayerId + "}");	// Zed's slot is empty now
			// Yan's 1,000 is counted again, back to 1,500.
			Assert.Equal(1500, (int)pMenu.GetRoomData().GetCurrentPot());
		}
		finally
		{
			m_Zed.Close();
			pYan.Close();
			pWes.Close();
			m_Server.Stop();
		}
	}

	[Fact]
	public void PrepareGame_StartCountdown_GivesTheFirstCardOnlyToAPlayerWhoCanPayIt()
	{
		dynamic pMenu = AnnInHerRoomWithZed();
		try
		{
			// Card 0 is switched off and Ann holds only 100 gold, under the 500 a card costs.
			Do(pMenu.playerCardController, "SetCardEnabled", 0, false);
			m_Ann.Player().iMoney = 100;
			pMenu.prepareGame.StartCountdown(30);
			// No card is given and the gold stays 100.
			Assert.Equal(0, (int)pMenu.playerCardController.GetEnabledCardAmount());
			Assert.Equal(100, (int)m_Ann.Player().iMoney);
		}
		finally
		{
			m_Zed.Close();
			m_Server.Stop();
		}
	}

	[Fact]
	public void HousePot_HoldsAllTheCardsOfAPlayerWhoGetsTheTokenBackInTheCountdown()
	{
		dynamic pMenu = AnnInHerRoomWithZed();
		try
		{
			// Two more cards; with her first, three cards of 500.
			pMenu.prepareGame.BuyCard(2);
			ZedSays(GameMultiplayerScript.MESSAGE_TYPE_TOKEN_NOTIFICATION, "{\"tokenList\":[" + m_iZedId + ",-1,-1],\"gameState\":4}");
			ZedDoes("leaveRoom");	// the token comes back to Ann, with her three cards
			Connection pYan = Joins("Yan", out int iYan);
			Says(pYan, iYan, GameMultiplayerScript.MESSAGE_TYPE_HOUSEPOT, "{\"iGold\":1000,\"iUserId\":" + m_Ann.Player().iPlayerId + "}");
			pYan.Close();
			// 1,500 for her three cards plus Yan's 1,000 gives 2,500.
			Assert.Equal(2500, (int)pMenu.GetRoomData().GetCurrentPot());
		}
		finally
		{
			m_Zed.Close();
			m_Server.Stop();
		}
	}

	[Fact]
	public void PlayerCardBase_ProcessInput_CyclesTheMarkAndPaysTheBonus()
	{
		dynamic pMenu = AnnInHerRoomWithZed();
		try
		{
			dynamic pCard = pMenu.playerCardController.m_vPlayerCard[0].m_Card;
			dynamic pNumber = pCard.GetNumberView(0, 0);
			// Checks the number's state before each click, then returns whether the card took the
			// click.
			Func<string, bool> Click = sWas =>
			{
				Assert.Equal(sWas, pNumber.GetState().ToString());
				return pCard.ProcessInput(pNumber);
			};
			Do(pCard, "SetBallState", 0, 0, m_Ann.Enum("BallData+STATES", "Normal"));
			// Normal and Marked switch back and forth on each click.
			Assert.True(Click("Normal"));
			Assert.True(Click("Marked"));
			// Drawing this number makes the next click mark it Correct.
			pMenu.ballDrawingController.DrawBall((int)pNumber.m_iNumber, false);
			Assert.True(Click("Normal"));
			// A Correct number no longer takes clicks.
			Assert.False(Click("Correct"));
			Do(pCard, "SetBallState", 0, 0, m_Ann.Enum("BallData+STATES", "Bonus"));
			Assert.True(Click("Bonus"));
			int iMoney = m_Ann.Player().iMoney;
			Assert.True(Click("MarkedBonus"));
			// A marked bonus number ends as Correct once clicked.
			Assert.Equal("Correct", pNumber.GetState().ToString());
			Run(4f);
			// After four seconds, the bonus paid between 10 and 29 gold.
			Assert.InRange((int)m_Ann.Player().iMoney - iMoney, 10, 29);
			dynamic pIcon = pMenu.moneyController.m_MyMoneyIcon.transform, pParent = pIcon.parent;	// the gold flew from the number to the player's money
			List<float> vLanded = new List<float>();
			for (int i = 0; i < pParent.childCount; i++)
				if (pParent.GetChild(i).name == "MoneyIconsPool prefab(Clone)")
					vLanded.Add(pParent.GetChild(i).localPosition.x);
			// Three money icons, each ending at the x of the player's money icon.
			Assert.Equal(new float[] { pIcon.localPosition.x, pIcon.localPosition.x, pIcon.localPosition.x }, vLanded);
		}
		finally
		{
			m_Zed.Close();
			m_Server.Stop();
		}
	}
}
