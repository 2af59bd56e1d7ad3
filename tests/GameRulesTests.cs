// Rules the game rests on: bingo patterns, card JSON, room seating and pot, JSON reading, texts,
// saved money and the throttling of server calls.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameRulesTests
{
	// a card whose given cells (row, col pairs) are correct, the rest untouched
	static BallData[][] Card(params int[] vCells)
	{
		BallGroupData card = new BallGroupData();
		for (int i = 0; i < vCells.Length; i += 2)
		{
			card.m_vBallData[vCells[i]][vCells[i + 1]].m_State = BallData.STATES.Correct;
		}
		return card.m_vBallData;
	}

	public static IEnumerable<object[]> Patterns()
	{
		for (int i = 0; i < 5; i++)
		{
			// Row i yields pattern i, and column i yields pattern 5 + i.
			yield return new object[] { new int[] { i, 0, i, 1, i, 2, i, 3, i, 4 }, i };
			yield return new object[] { new int[] { 0, i, 1, i, 2, i, 3, i, 4, i }, 5 + i };
		}
		// Pattern 10 is the main diagonal, 11 the other diagonal, and 12 the four corners plus the
		// centre.
		yield return new object[] { new int[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 }, 10 };
		yield return new object[] { new int[] { 0, 4, 1, 3, 2, 2, 3, 1, 4, 0 }, 11 };
		yield return new object[] { new int[] { 0, 0, 0, 4, 2, 2, 4, 0, 4, 4 }, 12 };
		// The middle row without its centre, plus two corners, completes no pattern: the centre
		// counts only when marked Correct.
		yield return new object[] { new int[] { 2, 0, 2, 1, 2, 3, 2, 4, 0, 0, 4, 4 }, -1 };
	}

	[Theory]
	[MemberData(nameof(Patterns))]
	public void BingoChecker_FindsEachLineDiagonalAndCorners(int[] vCells, int iExpected)
	{
		Assert.Equal(iExpected, BingoChecker.HasBingo(Card(vCells)));
	}

	[Fact]
	public void BingoChecker_FullCardNeedsEveryCellCorrect()
	{
		BallData[][] balls = Card();
		foreach (BallData[] row in balls)
		{
			foreach (BallData ball in row)
			{
				ball.m_State = BallData.STATES.Correct;
			}
		}
		// In FullCard mode, a full card gives 0 and a single Marked cell gives -1. The default
		// mode still reports row 0 as pattern 0.
		Assert.Equal(0, BingoChecker.HasBingo(balls, BingoChecker.BINGO_MODE.FullCard));

		balls[3][1].m_State = BallData.STATES.Marked;
		Assert.Equal(-1, BingoChecker.HasBingo(balls, BingoChecker.BINGO_MODE.FullCard));
		Assert.Equal(0, BingoChecker.HasBingo(balls));
	}

	[Fact]
	public void BallGroupData_JsonRoundTripAndLookupByNumber()
	{
		BallGroupData card = new BallGroupData();
		for (int row = 0; row < 5; row++)
		{
			for (int col = 0; col < 5; col++)
			{
				// Column c holds 15c + 1 to 15c + 5. For example, 48 = 15 · 3 + 2 + 1 sits at row
				// 2, column 3. The number 15 would need row 14, so it is absent.
				card.m_vBallData[row][col].iValue = 15 * col + row + 1;
			}
		}
		BallGroupData copy = new BallGroupData();
		copy.FillBallGroupByJson(card.ToJson());

		BallData ball;
		Assert.Equal(card.ToJson(), copy.ToJson());
		Assert.True(copy.TryGetValue(48, out ball));
		Assert.Same(copy.m_vBallData[2][3], ball);
		Assert.False(copy.TryGetValue(15, out ball));
		Assert.Null(ball);
	}

	static GameRoomPlayerData NewPlayer(int iId)
	{
		GameRoomPlayerData player = new GameRoomPlayerData();
		player.iPlayerId = iId;
		return player;
	}

	[Fact]
	public void GameRoomItemData_SeatsRealPlayerInSlotZeroUntilFull()
	{
		GameRoomItemData room = new GameRoomItemData(Defs.ROOM_LEVEL.Newbie);
		GameRoomPlayerData other = NewPlayer(2);
		room.SetPlayer(other, 0);
		GameRoomPlayerData me = NewPlayer(1);

		// With true, the new player takes slot 0 and the occupant moves to slot 1. Four more
		// players fill six seats, and a seventh is refused.
		Assert.True(room.AddPlayer(me, true));
		Assert.Equal(0, me.iSlot);
		Assert.Equal(1, other.iSlot);
		Assert.Same(other, room.vPlayers[1]);

		for (int i = 3; i <= 6; i++)
		{
			Assert.True(room.AddPlayer(NewPlayer(i)));
		}
		Assert.True(room.IsFull());
		Assert.False(room.AddPlayer(NewPlayer(7)));
	}

	[Theory]
	[InlineData(0.25f, 250)]
	[InlineData(0.3333f, 334)]
	[InlineData(2f, 1000)]
	public void GameRoomItemData_PotPercentageRoundsUpAndClamps(float fPercent, int iExpected)
	{
		GameRoomItemData room = new GameRoomItemData(Defs.ROOM_LEVEL.Newbie);
		room.SetCurrentPot(1000);
		// The percentage of a 1,000 pot rounds up: 0.3333 gives 333.3, which becomes 334. Above
		// 100 %, the result is clamped to the whole pot of 1,000.
		Assert.Equal(iExpected, room.GetCurrentPotPercentage(fPercent));
	}

	[Theory]
	[InlineData(GameRoomItemData.ROOM_STATE.Waiting, false)]
	[InlineData(GameRoomItemData.ROOM_STATE.CountingDown, true)]
	[InlineData(GameRoomItemData.ROOM_STATE.StartingGame, false)]
	[InlineData(GameRoomItemData.ROOM_STATE.Playing, false)]
	[InlineData(GameRoomItemData.ROOM_STATE.Ending, false)]
	public void GameRoomItemData_OnlyCountdownAllowsEntering(GameRoomItemData.ROOM_STATE state, bool bAllowed)
	{
		GameRoomItemData room = new GameRoomItemData(Defs.ROOM_LEVEL.Newbie, 1, state, 30);
		Assert.Equal(bAllowed, room.StateAllowEnter());
	}

	[Fact]
	public void JsonObjectHelper_GivesNestedObjectsAsTextAndDefaultsForMissingKeys()
	{
		JsonObjectHelper json = new JsonObjectHelper("{\"type\":4,\"data\":{\"row\":2,\"list\":[7,9]}}");
		// A nested object comes back as JSON text and is parsed by a second helper.
		JsonObjectHelper data = new JsonObjectHelper(json.GetString("data"));

		Assert.True(json.IsInitialized());
		Assert.Equal(4, json.GetInt("type"));
		Assert.Equal(2, data.GetInt("row"));
		Assert.Equal(2, data.ToArray("list").Count);
		// A missing key gives null text, 0, a null array, and IsNull true. A top-level array does
		// not initialize the helper.
		Assert.True(json.IsNull("missing"));
		Assert.Null(json.GetString("missing"));
		Assert.Equal(0, json.GetInt("missing"));
		Assert.Null(json.ToArray("missing"));
		Assert.False(new JsonObjectHelper("[1,2]").IsInitialized());
	}

	class Panel : ILokakiPanel
	{
		/// <summary>
		/// Counts InitLabels calls; a language change must relabel the panel exactly once.
		/// </summary>
		public int m_iLabelled;

		public void InitLabels()
		{
			m_iLabelled++;
		}
	}

	[Fact]
	public void Lokaki_TextsByIdAndKeyAndPanelsRelabelledOnLanguageChange()
	{
		Panel panel = new Panel();
		Lokaki.AddPanel(panel);

		Lokaki.SetCurrentLanguage(Lokaki.LANGUAGES.French);

		Assert.Equal(1, panel.m_iLabelled);
		Assert.Equal(Lokaki.LANGUAGES.French, Lokaki.m_CurrentLanguage);
		Assert.Equal("Loading", Lokaki.GetText(165));
		Assert.Equal("OK", Lokaki.GetText("buyin_accept_btn"));
		Assert.Equal(string.Empty, Lokaki.GetText(-1));
		// Set back to English so later tests read English texts.
		Lokaki.SetCurrentLanguage(Lokaki.LANGUAGES.English);
	}

	[Fact]
	public void PlayerMoneySaver_RestoresSavedMoneyOnlyWhenItsCheckMatches()
	{
		Engine.Reset();
		// The facade is off while saving and restoring locally, and is turned back on at the end.
		LordaRioFacade.m_bEnabled = false;
		Player.m_data = NewPlayer(4711);
		Player.m_data.iMoney = 100;
		PlayerMoneySaver.SaveCurrentMoney();
		Player.m_data.iMoney = 40;

		// Money that dropped to 40 is restored to the saved 100.
		PlayerMoneySaver.TryRecoverMoney();
		Assert.Equal(100, Player.m_data.iMoney);

		// A save of 1,000 whose check text does not match is ignored, and the money stays at 100.
		BingoSaveList.SaveMoneyInfo(1000, false, "forged");
		PlayerMoneySaver.TryRecoverMoney();
		Assert.Equal(100, Player.m_data.iMoney);
		LordaRioFacade.m_bEnabled = true;
	}

	[Fact]
	public void WebServiceCallManager_BlocksTheSameCallForFiveSeconds()
	{
		Engine.Reset();
		WebServiceCallManager.RegisterCall(Defs.WS_CATEGORY_ROOM_INFO, 31);

		Assert.False(WebServiceCallManager.CanCall(Defs.WS_CATEGORY_ROOM_INFO, 31));
		Assert.True(WebServiceCallManager.CanCall(Defs.WS_CATEGORY_ROOM_INFO, 32));
		// 5.5 seconds is past the five-second block, so call 31 is allowed again. Call 32 was
		// never blocked.
		Engine.Step(5.5f);
		Assert.True(WebServiceCallManager.CanCall(Defs.WS_CATEGORY_ROOM_INFO, 31));

		// A call registered without an id is blocked until it is unregistered with id 0.
		WebServiceCallManager.RegisterCall(Defs.WS_CATEGORY_FRIEND_LIST);
		Assert.False(WebServiceCallManager.CanCall(Defs.WS_CATEGORY_FRIEND_LIST));
		WebServiceCallManager.UnRegisterCall(Defs.WS_CATEGORY_FRIEND_LIST, 0);
		Assert.True(WebServiceCallManager.CanCall(Defs.WS_CATEGORY_FRIEND_LIST));
		// Unregisters call 31, so its entry does not remain for later tests.
		WebServiceCallManager.UnRegisterCall(Defs.WS_CATEGORY_ROOM_INFO, 31);
	}
}
