// Store, trophies and the big slot machine run through the start program's scene against an in-process server,
// and the rules they rest on: slot machine prizes, the cheapest gold pack, trophy categories and collection achievements.
using System;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;
using Sdk = com.solmevio.lordariobingo.LordaRioFacade;

/// <summary>
/// xUnit builds a new instance for each test and calls Dispose after it, so each test starts with
/// no server and stops only the one that LogIn or Session opened.
/// </summary>
public class StoreTests : IDisposable
{
	/// <summary>
	/// Set by LogIn or Session and left null by the tests that use neither, which is why Dispose
	/// checks it.
	/// </summary>
	LordaRioServer.Server m_Server;

	public void Dispose()
	{
		if (m_Server != null)
			m_Server.Stop();
		// The trophies test swaps the shop reply for an empty data list, so the text "null" is put
		// back here before the engine reset.
		LordaRioFacade.m_sShopJsonData = "null";
		Engine.Reset();
	}

	// a new user logged in through the login screen, the welcome bonus popup closed: 15,000 gold
	void LogIn()
	{
		m_Server = HostTests.StartGame("Tom");
		HostTests.RunUntilPanel("LoginScreen");
		Commands.Run("call LoginScreen OnLoginClick");
		HostTests.RunUntilPanel("MainMenu");
		HostTests.Run(3f);
		Commands.Run("call PopupDailyReward ClosePanel");
		HostTests.Run(1f);
	}

	// the user answers the yes/cancel popup with yes
	static string Confirm()
	{
		// The screen is captured before yes is pressed so callers can assert on the question, such
		// as "Buy Shift for 500 gold?"; the second pause lets the result popup appear.
		HostTests.Run(1f);
		string sShow = Commands.Show();
		Commands.Run("call Popup Yes Cancel(Clone) OnConfirmClick");
		HostTests.Run(1f);
		return sShow;
	}

	/// <summary>
	/// Reads the count through the SDK inventory rather than Player.m_data, so tests can check that
	/// both agree.
	/// </summary>
	static int Owned(int iItemId)
	{
		return LordaRioFacade.GetPlayerItemCountById(iItemId);
	}

	[Fact]
	public void Store_ShowsPacksAndPowerups_BuysAPowerupWithGold_NoGoldAndUnpaidPacksBuyNothing()
	{
		LogIn();
		Commands.Run("call MainMenu OnClickProfile");
		HostTests.Run(2f);
		Commands.Run("call PopupProfile OpenStore");
		HostTests.RunUntilPanel("Store");
		string sShow = Commands.Show();
		Assert.Contains("m_StoreGoldPack 1/DescriptionLabel: 30K Bingo Gold\n  m_StoreGoldPack 1/PriceLabel: 4.99\n", sShow);
		Assert.Contains("StoreShift/DescriptionLabel: Shift: drag a number", sShow);
		Assert.Contains("StoreShift/PriceLabel: 500\n", sShow);

		// Shift costs 500 gold: 15,000 - 500 leaves 14,500 money, and the buy adds 5 Shifts.
		Commands.Run("call StoreShift OnBuyClick");
		Assert.Contains("Buy Shift for 500 gold?", Confirm());
		Assert.Contains("m_LabelTitle: Purchase complete", Commands.Show());
		Assert.Equal(14500, Player.m_data.iMoney);
		Assert.Equal(5, Owned(Defs.VITEM_SHIFT));
		// Closes the "Purchase complete" popup, which reuses the yes/cancel popup's confirm
		// button.
		Commands.Run("call Popup Yes Cancel(Clone) OnConfirmClick");

		HostTests.Run(1f);
		// Pack 0 costs real money; after yes no popup is left and the gold stays at 14,500, so
		// nothing is bought.
		Commands.Run("call m_StoreGoldPack 0 OnBuyClick");
		Assert.Contains("Buy 10K Bingo Gold for $1.99?", Confirm());
		Assert.Contains("popup: -\n", Commands.Show());
		Assert.Equal(14500, Owned(Defs.VITEM_BINGO_GOLD));

		// Adding a negative count brings the gold down: 300 - 14,500 = -14,200 leaves 300, below
		// the 500 price.
		LordaRioFacade.AddItemToPlayerInventoryById(Defs.VITEM_BINGO_GOLD, 300 - 14500);
		Commands.Run("call StoreChanceUp OnBuyClick");
		Confirm();
		Assert.Contains("m_LabelDescription: You don't have enough gold.", Commands.Show());
		Assert.Equal(0, Owned(Defs.VITEM_CHANCE_UP));
		Assert.Equal(300, Owned(Defs.VITEM_BINGO_GOLD));
	}

	[Fact]
	public void Trophies_ShowOwnedItems_BuyingTheLastOneTakesItsPriceAndUnlocksTheCollection()
	{
		LogIn();
		// Items 120, 121 and 122 are three of the four trophies of category 2; the asserts below
		// show state 0 for an owned slot and state 1 for a missing one.
		foreach (int iItem in new int[] { 120, 121, 122 })
			LordaRioFacade.AddItemToPlayerInventoryById(iItem, 1);
		Commands.Run("call MainMenu OnTrophiesClick");
		HostTests.Run(2f);
		string sShow = Commands.Show();
		Assert.Contains("Category 2/m_Progress 2: state 0\n  Categories/Grid/Category 2/m_Progress 3: state 1\n", sShow);
		Assert.Contains("Category 1/m_Progress 0: state 1\n", sShow);

		Commands.Run("call Category 2 OnClick");
		HostTests.Run(1f);
		sShow = Commands.Show();
		Assert.Contains("m_LabelTitle: Princess\n", sShow);
		Assert.Contains("Item 2/m_BuyButton: disabled\n", sShow);
		Assert.Contains("Item 3/m_LabelName: Princess's Shoe\n  Items/Item 3/m_LabelPrice: 3,750\n", sShow);
		Assert.DoesNotContain("Item 3/m_BuyButton: disabled", sShow);

		Commands.Run("call Item 3 OnClick");
		HostTests.Run(1f);
		Commands.Run("call Popup Yes Cancel(Clone) OnConfirmClick");
		// The engine steps until the purchase is marked in process, so the next click lands while
		// the first buy is still pending.
		while (!PurchasesHandleCallback.IsByingInProcess())
			Engine.Step(0.02f);
		Commands.Run("call Item 0 OnClick");	// refused while the first is in process
		HostTests.Run(1f);
		sShow = Commands.Show();
		Assert.Contains("popup: TrophiesPopupInfo\n", sShow);
		Assert.Contains("Item 3/m_BuyButton: disabled\n", sShow);
		// 15,000 - 3,750 = 11,250, the same number the profile shows at the end.
		Assert.Equal(15000 - 3750, Owned(Defs.VITEM_BINGO_GOLD));
		Assert.Equal(15000 - 3750, Player.m_data.iMoney);
		Assert.Equal(1, Owned(123));
		// GetUnlockedAchievemet returns a comma-separated list, so the collection unlock is found
		// by splitting it.
		Assert.Contains("6", LordaRioFacade.GetUnlockedAchievemet().Split(','));
		// a shop reply without a category's packs: its popup still sets up its items and text
		LordaRioFacade.m_sShopJsonData = "{\"data\":[]}";
		Commands.Run("call TrophiesPopupInfo ClosePanel");
		HostTests.Run(1f);
		Commands.Run("call Category 1 OnClick");
		HostTests.Run(1f);
		sShow = Commands.Show();
		Assert.Contains("m_LabelDescription: Collect all KING trophies", sShow);
		// With no pack data the price label reads 0 while the name still comes through.
		Assert.Contains("Item 0/m_LabelName: King's Crown\n  Items/Item 0/m_LabelPrice: 0\n", sShow);
		// the own profile (the main menu's, closed behind the trophies) shows the gold left
		Commands.Run("call TrophiesPopupInfo ClosePanel");
		Commands.Run("call GUI Camera/Menu System/MainMenu OnClickProfile");
		HostTests.Run(3f);
		Assert.Contains("m_LabelMoney: 11,250\n", Commands.Show());
	}

	[Fact]
	public void BigSlotMachine_SpinsReelsOneByOne_PaysThePrize_CountsTheWin_RefusesWithoutGold()
	{
		LogIn();
		Commands.Run("call SlotMachine OnBigSlotMachineRequest");
		HostTests.Run(1f);
		Assert.Contains("pSlotPrice: Spin for 500 gold\n  pPlayerMoney: 15,000\n", Commands.Show());

		SmallSlotMachine.iChanceToWin = 10;	// every spin aims at a win
		SlotMachineItemBehaviour[] vReels = ((SmallSlotMachine)UnityEngine.Object.FindObjectOfType(typeof(SmallSlotMachine))).pItemList;
		Commands.Run("call PopupBigSlotMachine StartPlay");
		HostTests.Run(1.1f);
		Assert.True(vReels.All(pReel => pReel.IsSpinning()));
		float[] vStopped = new float[3];
		// Records the engine time at which each reel stops, with 0 meaning still spinning; the
		// loop ends once all three have stopped or after 20 seconds of engine time.
		for (float fEnd = Engine.Time + 20f; Engine.Time < fEnd && vStopped.Contains(0f); )
		{
			Engine.Step(0.02f);
			for (int i = 0; i < 3; i++)
				if (vStopped[i] == 0f && !vReels[i].IsSpinning())
					vStopped[i] = Engine.Time;
		}
		// Put back right after the spin and before any assert can throw, because the static
		// outlives this test.
		SmallSlotMachine.iChanceToWin = 5;
		// Strictly rising stop times mean the reels stop left to right.
		Assert.True(vStopped[0] < vStopped[1] && vStopped[1] < vStopped[2]);
		HostTests.Run(6f);
		// The prize is what is left above 15,000 minus the 500 spin.
		int iPrize = Player.m_data.iMoney - 14500;
		// Ids 100 to 153, 54 in all, are the trophy ids; a trophy prize pays no gold, otherwise
		// the win pays 30, 60 or 90.
		int iTrophies = LordaRioFacade.GetPlayerItemCountById(Enumerable.Range(100, 54).ToArray()).Sum();
		Assert.True(iTrophies == 1 ? iPrize == 0 : new int[] { 30, 60, 90 }.Contains(iPrize));
		Assert.Equal(Player.m_data.iMoney, Owned(Defs.VITEM_BINGO_GOLD));
		Assert.Contains("pPlayerMoney: " + UtilityScript.CurrencyFormat(Player.m_data.iMoney) + "\n", Commands.Show());
		// The -1 is overwritten only if the server's reply arrives, so reading 1 shows the win
		// count was stored on the server.
		Player.m_data.m_iSlotMachineWon = -1;
		LordaRioFacade.RequestUserData(Defs.UCOOKIES_SLOT_MACHINE_WON);
		HostTests.Run(0.1f);
		Assert.Equal(1, Player.m_data.m_iSlotMachineWon);

		// Spending everything but 400 leaves less than the 500 spin price, and the refused spin
		// must not touch it.
		Player.m_data.SpendMoney(Player.m_data.iMoney - 400);
		Commands.Run("call PopupBigSlotMachine StartPlay");
		HostTests.Run(1f);
		Assert.Contains("m_LabelTitle: Not enough gold\n", Commands.Show());
		Assert.Equal(400, Owned(Defs.VITEM_BINGO_GOLD));
	}

	// a logged-in SDK session without the scene, for the rules below
	void Session()
	{
		Engine.Reset();
		// The SDK address is built from the port the server reports after Start.
		m_Server = new LordaRioServer.Server(0);
		m_Server.Start();
		Sdk.Server = IPAddress.Loopback + ":" + m_Server.Port;
		Sdk.UserName = "Ann";
		Sdk.ShowDashboard();
		Player.m_data = new GameRoomPlayerData();
		Player.m_data.iMoney = 1000;
	}

	/// <summary>
	/// The column picks the prize: 6,6,6 in column 0 pays 60, 0,0,0 in column 4 pays 90, 1,1,1 in
	/// column 2 gives trophy 123, while 6,6,5 and 3,4,4 pay nothing.
	/// </summary>
	[Theory]
	[InlineData(0, 6, 6, 6, true, 60, 0)]
	[InlineData(4, 0, 0, 0, true, 90, 0)]
	[InlineData(2, 1, 1, 1, true, 0, 123)]
	[InlineData(0, 6, 6, 5, false, 0, 0)]
	[InlineData(1, 3, 4, 4, false, 0, 0)]
	public void SmallSlotMachine_WonSomething_PaysTheColumnsPrizeOnlyForThreeEqualReels(int iColumn, int iReel0, int iReel1, int iReel2, bool bWon, int iGold, int iItem)
	{
		Session();
		SmallSlotMachine pMachine = new GameObject("machine").AddComponent<SmallSlotMachine>();
		pMachine.pWinShine = new GameObject("shine");
		pMachine.pItemList = new int[] { iReel0, iReel1, iReel2 }.Select(iId =>
		{
			SlotMachineItemBehaviour pReel = new GameObject("reel").AddComponent<SlotMachineItemBehaviour>();
			pReel.SetColumn(iColumn);
			pReel.SetItemByID(iId);
			return pReel;
		}).ToArray();
		pMachine.pAnimationSlot = pMachine.pItemList[0];

		Assert.Equal(bWon, pMachine.WonSomething());
		// Player money starts at 1,000 and the SDK gold at 10,000, so a prize must be added to
		// each of them separately.
		Assert.Equal(1000 + iGold, Player.m_data.iMoney);
		Assert.Equal(10000 + iGold, Owned(Defs.VITEM_BINGO_GOLD));
		if (iItem != 0)
			Assert.Equal(1, Owned(iItem));
	}

	/// <summary>
	/// The packs hold 10,000, 30,000, 75,000 and 200,000: zero gets no pack (-1), an exact 10,000
	/// gets that pack, 20,000 gets 30,000, and needs above 200,000 still get the largest.
	/// </summary>
	[Theory]
	[InlineData(0, -1)]
	[InlineData(5000, 10000)]
	[InlineData(10000, 10000)]
	[InlineData(20000, 30000)]
	[InlineData(199999, 200000)]
	[InlineData(500000, 200000)]
	public void Store_GetCheapestPack_IsTheSmallestPackThatCoversTheNeed(int iNeeded, int iAmount)
	{
		Engine.Reset();
		Store pStore = new GameObject("Store").AddComponent<Store>();
		pStore.m_StoreGoldPack = new int[] { 10000, 30000, 75000, 200000 }.Select(iGold =>
		{
			StoreGoldPack pPack = new GameObject("pack").AddComponent<StoreGoldPack>();
			pPack.Amount = iGold;
			return pPack;
		}).ToArray();
		StoreGoldPack pBest = pStore.GetCheapestPack(iNeeded);
		Assert.Equal(iAmount, pBest == null ? -1 : pBest.Amount);
	}

	[Fact]
	public void AchievementManager_TrophyCategoriesAndTheirCollectionAchievements()
	{
		AchievementManager pManager = AchievementManager.GetSelf();
		// Each category spans ten ids from 100, so 109 is still category 0 and 110 starts category
		// 1; category 5 ends at 153, and 99, 154 and 510 fall outside with -1.
		int[] vIds = { 99, 100, 109, 110, 139, 140, 149, 150, 153, 154, 510 };
		int[] vCategories = { -1, 0, 0, 1, 3, 4, 4, 5, 5, -1, -1 };
		Assert.Equal(vCategories, vIds.Select(pManager.GetTrophyCategory).ToArray());
		// Categories 0 and 5 map to their master achievements, while -1 and 6 have none.
		Assert.Equal(new int[] { -1, Defs.ACHIEVEMENT_JOKER_MASTER, Defs.ACHIEVEMENT_WIZARD_MASTER, -1 },
			new int[] { -1, 0, 5, 6 }.Select(pManager.TrophyIdToAchievementId).ToArray());
	}

	[Theory]
	[InlineData(3, "3")]
	[InlineData(4, "3,8")]
	public void TrophiesPopupInfo_OnTrophieAcquired_UnlocksTheCollectionWithAllFourItems(int iOwned, string sAchievements)
	{
		Session();
		Category pCategory = new GameObject("category").AddComponent<Category>();
		// m_Progress is non-public, so reflection fills it with four toggles before SetCategory
		// marks the first iOwned of them as owned.
		typeof(Category).GetField("m_Progress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(pCategory, Enumerable.Range(0, 4).Select(i => new GameObject("progress").AddComponent<UIStateToggleBtn>()).ToArray());
		pCategory.SetCategory(Enumerable.Range(0, 4).Select(i => i < iOwned).ToArray());
		TrophiesPopupInfo pPopup = new GameObject("popup").AddComponent<TrophiesPopupInfo>();
		pPopup.m_CategoryToShow = pCategory;

		// With three of four owned the call unlocks achievement 3 alone; with all four it unlocks
		// 3 and 8.
		pPopup.OnTrophieAcquired(4, 243);
		Assert.Equal(sAchievements, LordaRioFacade.GetUnlockedAchievemet());
	}
}
