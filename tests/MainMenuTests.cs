// The main menu jobs (issue 6) run through the host's scenes on the stepped clock, the server stand-in in-process:
// friends, rewards, profile, options, achievements, back key and pause, debug menu.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Sdk = com.solmevio.lordariobingo;
using static HostTests;

/// <summary>
/// Each test starts the game from its splash scene with StartGame, which resets the engine and the
/// game's statics, so tests do not share screen state.
/// </summary>
public class MainMenuTests : IDisposable
{
	/// <summary>
	/// No StartGold is set, so the server's default applies; the first-login asserts imply 10,000
	/// (15,000 shown after the 5,000 welcome bonus).
	/// </summary>
	readonly LordaRioServer.Server m_Server = new LordaRioServer.Server(0);

	public MainMenuTests()
	{
		m_Server.Start();
	}

	public void Dispose()
	{
		m_Server.Stop();
		// The constructor does no reset; StartGame does one before each game start.
		Engine.Reset();
	}

	// another player on the platform, on a connection of its own
	Sdk.Connection Other(string sName)
	{
		// Events for this player are dropped; it only has to exist on the server as a logged-in
		// user.
		Sdk.Connection pOther = new Sdk.Connection(IPAddress.Loopback + ":" + m_Server.Port, e => { });
		pOther.Call("login", new JsonObject { ["name"] = sName, ["avatarUrl"] = "" });
		return pOther;
	}

	// a new start of the game (the game's statics as a new process has them), up to the login screen
	void StartGame(string sUser, string sPrefs = null)
	{
		// Engine.Reset does not clear these game statics, so they are put back by hand to how a
		// new process has them.
		Engine.Reset();
		// The PlayerPrefs file; passing the same path to two starts is how options outlive a
		// restart.
		Engine.PlayerPrefsFile = sPrefs;
		Player.m_data = null;
		Player.Logged = false;
		MainMenu.m_bShowFirstTimeReward = MainMenu.m_bShowDailyReward = false;
		// The facade is pointed at this test's server for every start, after the reset.
		Sdk.LordaRioFacade.Server = IPAddress.Loopback + ":" + m_Server.Port;
		Sdk.LordaRioFacade.UserName = sUser;
		Scenes.BuildSplash();
		// Steps the engine until the login screen is the shown panel.
		RunUntilPanel("LoginScreen");
	}

	static void LogIn()
	{
		Commands.Run("call LoginScreen OnLoginClick");
		// Four seconds of game time for the login round-trip and the main menu to build.
		Run(4f);
	}

	// typed commands, each given its time; then what the screen shows
	static string Play(string sCommands)
	{
		string sOut = "";
		// One command per line; a "call" line gets 1.5 s of game time, anything else 0.1 s, before
		// the next line runs.
		foreach (string sLine in sCommands.Split('\n'))
		{
			sOut += Commands.Run(sLine);
			Run(sLine.StartsWith("call") ? 1.5f : 0.1f);
		}
		// What each command printed, followed by what the screen shows at the end.
		return sOut + Commands.Show();
	}

	[Fact]
	public void FriendsShowNameOnlineStateAndGoldAndFilterOnline()
	{
		// Ann stays connected, so she counts as online, and her gold is read from this cookie.
		Sdk.Connection pAnn = Other("Ann");
		pAnn.Call("setCookie", new JsonObject { ["key"] = Defs.UCOOKIES_GOLD_PLAYER, ["value"] = "2500" });
		// Cid logs in and disconnects at once, so he is known to the server but offline.
		Other("Cid").Close();
		// Gives the server a real moment to register Cid's disconnect before the game asks.
		Thread.Sleep(200);
		StartGame("Bob");
		LogIn();
		string sShow = Commands.Show();
		// Ann is the one friend online; the two players online are Ann and Bob himself.
		Assert.Contains("FriendOnlineLabel: 1 friends online", sShow);
		Assert.Contains("OnlinePlayersLabel: 2 players online", sShow);
		Assert.Contains("NameLabel: Cid", sShow);
		// A regex, so the parentheses are escaped; the 2500 cookie shows with a thousands
		// separator.
		Assert.Matches("FriendItem\\(Clone\\)/MoneyLabel: 2,500", sShow);
		sShow = Play("call MainMenu FilterOnlyOnline");
		Assert.Contains("NameLabel: Ann", sShow);
		Assert.DoesNotContain("NameLabel: Cid", sShow);
		Assert.Contains("NameLabel: Cid", Play("call MainMenu FilterAll"));
		pAnn.Close();
	}

	[Fact]
	public void GuestHasNoFriends()
	{
		Other("Ann");
		// An empty user name logs in as a guest.
		StartGame("");
		LogIn();
		string sShow = Commands.Show();
		Assert.Contains("FriendOnlineLabel: 0 friends online", sShow);
		// Ann is online, yet a guest gets no friend items at all.
		Assert.DoesNotContain("FriendItem(Clone)", sShow);
	}

	[Fact]
	public void FirstLoginRewardThenNoneTheSameDayThenDailyAfterADay()
	{
		StartGame("Ann");
		LogIn();
		string sShow = Commands.Show();
		// First login: the welcome bonus of 5,000 on top of the start gold, 10,000 + 5,000 =
		// 15,000.
		Assert.Contains("popup: PopupDailyReward\n  TitleLabel: Welcome bonus!\n  MoneyLabel: 5,000", sShow);
		Assert.Contains("ProfileMoneyLabel: 15,000", sShow);
		long lRewarded = Player.m_data.m_lLastReward;
		// The reward stamp is set to the time of this login, within a minute.
		Assert.True(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - lRewarded < 60);

		// A new start the same day shows no reward popup and leaves the stamp as it was.
		StartGame("Ann");
		LogIn();
		Assert.Contains("popup: -", Commands.Show());
		Assert.Equal(lRewarded, Player.m_data.m_lLastReward);

		// Backdates the stamp by two days, so the next login counts as a later day.
		LordaRioFacade.SetUserData(Defs.UCOOKIES_LAST_DAILY_REWARD, (lRewarded - 2 * 24 * 3600).ToString());
		StartGame("Ann");
		LogIn();
		sShow = Commands.Show();
		// The daily bonus is 1,000: 15,000 + 1,000 = 16,000.
		Assert.Contains("popup: PopupDailyReward\n  TitleLabel: Daily bonus!\n  MoneyLabel: 1,000", sShow);
		Assert.Contains("ProfileMoneyLabel: 16,000", sShow);
	}

	[Fact]
	public void ProfilesOfSelfAndFriendFromServerAndUnknownPlayer()
	{
		Sdk.Connection pAnn = Other("Ann");
		// Rounds, bingos, minutes played and gold for Ann, which her profile popup shows.
		foreach ((int iKey, string sValue) in new[] { (Defs.UCOOKIES_ROUNDS_PLAYED, "12"), (Defs.UCOOKIES_BINGOS_WON, "3"), (Defs.UCOOKIES_TIME_PLAYED, "125"), (Defs.UCOOKIES_GOLD_PLAYER, "2500") })
			pAnn.Call("setCookie", new JsonObject { ["key"] = iKey, ["value"] = sValue });
		StartGame("Bob");
		LogIn();
		// The reward popup is closed first; then the first friend item is clicked.
		string sShow = Play("call PopupDailyReward ClosePanel\ncall GUI Camera/Menu System/MainMenu/FriendList/FriendItem(Clone) onClick");
		// 125 minutes show as "2h 5min"; her gold 2500 as "2,500".
		Assert.Contains("popup: PopupProfile\n  m_LabelName: Ann\n  m_LabelPoints: 0\n  m_LabelRanking: 1º\n  m_LabelMoney: 2,500\n  m_LabelTime: 2h 5min\n  m_LabelRounds: 12\n  m_LabelBingo: 3", sShow);
		sShow = Play("call PopupProfile ClosePanel\ncall MainMenu OnClickProfile");
		// Bob's own profile shows his 15,000 after the welcome bonus.
		Assert.Contains("m_LabelName: Bob\n  m_LabelPoints: 0\n  m_LabelRanking: 1º\n  m_LabelMoney: 15,000", sShow);
		Assert.Contains("m_LabelAchievement: 0\n", sShow);	// none yet
		// the debug menu's fake friends are unknown to the server: the popup's error path leaves zeros
		Play("call PopupProfile ClosePanel\ngui !\ngui Player\ngui FakeFriend");
		// Three seconds for the fake friends to show up in the list before one is clicked.
		Run(3f);
		sShow = Play("call GUI Camera/Menu System/MainMenu/FriendList/FriendItem(Clone) onClick");
		// The fake friend's name ends in two digits; the regex accepts any pair.
		Assert.Matches("m_LabelName: Test Friend \\d\\d\n  m_LabelPoints: 0\n  m_LabelRanking: 0º\n  m_LabelMoney: 0\n", sShow);
		pAnn.Close();
	}

	[Fact]
	public void OptionsSwitchSoundMusicVibrationAndPersistAcrossRestartInEnglish()
	{
		// The type is internal, so it is found by name and its vibration flag is reached through
		// reflection.
		Type tApp = typeof(GuiController).Assembly.GetType("ApplicationCallback");	// internal
		// Engine.Reset does not restore these statics, so the test sets them back by hand: before
		// the restart, so only the prefs file can turn them off, and at the end, so later tests
		// start from defaults.
		Action Defaults = () =>	// as a new process has them
		{
			ClbSound.SetMasterSoundEnabled(true);
			ClbSound.GetSoundGroup(SOUND_GROUP.eFx).m_bEnabled = true;
			tApp.GetField("m_bMayVibrate").SetValue(null, true);
		};
		// A unique temp file per run, so no earlier run's options leak in.
		string sPrefs = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid() + ".prefs");
		StartGame("Ann", sPrefs);
		LogIn();
		AudioSource pMusic = new GameObject("menu music").AddComponent<AudioSource>();
		// Starts the menu music so the music toggle has something to stop.
		MusicPlayer.TogglePlaySoundWithFade(pMusic, 0f, 0f, 0f);
		const string OPTIONS = "call GUI Camera/Popups/PopupOptions";
		Play(OPTIONS + " OpenOptions");
		Assert.True(pMusic.isPlaying);
		const string TAP = "tap GUI Camera/Popups/PopupOptions/";	// a tap flips a toggle, round its two states
		string sShow = Play(TAP + "m_OptionMusic");
		// Tapping music off stops playback, and the toggle shows state 1.
		Assert.False(pMusic.isPlaying);
		Assert.Contains("m_OptionMusic: state 1", sShow);
		Play(TAP + "m_OptionMusic");
		// A second tap brings the music back and the toggle to state 0.
		Assert.True(pMusic.isPlaying);
		// Three taps switch master sound, sound effects and vibration off; with master off the
		// music stops.
		Play(TAP + "m_OptionMasterSound\n" + TAP + "m_OptionSoundFx\n" + TAP + "m_OptionVibration");
		Assert.False(pMusic.isPlaying);
		tApp.GetMethod("DoVibration").Invoke(null, null);
		// With vibration off, a vibration request leaves the engine's count at zero.
		Assert.Equal(0, Engine.VibrateCount);

		// a new start: the options come back from the PlayerPrefs file
		Defaults();
		StartGame("Ann", sPrefs);
		// The prefs were already read during the start, so the file can go now.
		File.Delete(sPrefs);
		// Effects stay off, music stays enabled because it was tapped twice, and vibration stays
		// off, all from the file.
		Assert.False(ClbSound.MayPlaySoundGroup(SOUND_GROUP.eFx));
		Assert.True(ClbSound.GetSoundGroup(SOUND_GROUP.eMusic).m_bEnabled);
		Assert.False((bool)tApp.GetField("m_bMayVibrate").GetValue(null));
		Assert.Equal("English", PlayerPrefs.GetString("Language"));
		Run(1.5f);	// the scene's popups are put away a second after it loads
		sShow = Play(OPTIONS + " OpenOptions");
		// Restored after the popup was shown; sShow already holds the states that came from the
		// file.
		Defaults();
		// State 1 marks an option switched off, state 0 one left on; music is the only one on.
		Assert.Contains("m_OptionMasterSound: state 1\n  m_OptionSoundFx: state 1\n  m_OptionMusic: state 0\n  m_OptionVibration: state 1\n", sShow);
	}

	[Fact]
	public void UnlockedAchievementShowsBannerWithPointsAndQueuesGamePointsMedal()
	{
		// Dee already has 7 achievements: 175 game points
		Sdk.Connection pDee = Other("Dee");
		for (int i = 0; i < 7; i++)
			pDee.Call("achieve", new JsonObject { ["id"] = 100 + i });
		pDee.Close();
		// Lets the server take Dee's disconnect before the game logs in as Dee.
		Thread.Sleep(200);
		StartGame("Dee");
		LogIn();
		// One more achievement is worth 25 points: 175 + 25 = 200, over the bronze threshold of
		// 150.
		LordaRioFacade.AchieveItem(Defs.ACHIEVEMENT_FIRST_BINGO);
		Run(1f);
		Assert.Contains("achievement:\n  Description:  + 25\n", Commands.Show());
		// The points medal is unlocked as well, beside the first-bingo achievement.
		Assert.Contains(Defs.ACHIEVEMENT_MEDAL_BRONZE.ToString(), LordaRioFacade.GetUnlockedAchievemet().Split(','));
		Run(6.5f);
		// 7.5 s in, a banner with the same text is still up; after 7 s more there is none.
		Assert.Contains("achievement:\n  Description:  + 25\n", Commands.Show());
		Run(7f);
		Assert.DoesNotContain("achievement:", Commands.Show());
	}

	/// <summary>
	/// 150 unlocks nothing and 151 unlocks bronze, so the bronze threshold is strictly above 150;
	/// 500 and 800 each unlock only their own medal.
	/// </summary>
	[Theory]
	[InlineData(150, -1)]
	[InlineData(151, Defs.ACHIEVEMENT_MEDAL_BRONZE)]
	[InlineData(500, Defs.ACHIEVEMENT_MEDAL_SILVER)]
	[InlineData(800, Defs.ACHIEVEMENT_MEDAL_GOLD)]
	public void GamePointsAchievementAtItsThreshold(int iPoints, int iUnlocked)
	{
		StartGame("Eve");
		LogIn();
		Player.m_data.m_iGamePoints = iPoints;
		AchievementManager.GetSelf().CheckGamePointsAchievement();
		// An empty string when nothing is unlocked; otherwise only that medal's id.
		Assert.Equal(iUnlocked < 0 ? "" : iUnlocked.ToString(), LordaRioFacade.GetUnlockedAchievemet());
	}

	[Fact]
	public void BackKeyAsksToExitOnLoginAndMainMenuAndPauseLeavesTheRoom()
	{
		StartGame("Ann");
		// The back key on the login screen asks to quit instead of quitting.
		string sShow = Play("key Escape");
		Assert.Contains("popup: Popup Yes Cancel(Clone)\n  m_LabelDescription: Do you want to quit the game?", sShow);
		// Cancel leaves the login screen shown with no popup and no quit request.
		Assert.StartsWith("panel: LoginScreen\npopup: -", Play("call Popup Yes Cancel(Clone) OnCancelClick"));
		Assert.False(Engine.QuitRequested);

		LogIn();
		Play("call PopupDailyReward ClosePanel\ncall MainMenu PlayNowButton");
		// Five seconds for Play Now to place the player in a room; the id must then be positive.
		Run(5f);
		int iRoom = Sdk.LordaRioFacade.GetCurrentRoomId();
		Assert.True(iRoom > 0);
		// Pausing in the room goes back to the main menu and leaves the room.
		Assert.StartsWith("panel: MainMenu", Play("pause"));
		Assert.False(Sdk.LordaRioFacade.IsInGameRoom());
		// A fresh connection's room list no longer holds that room id.
		Assert.DoesNotContain("\"sfId\":" + iRoom + ",", Other("Ann2").Call("roomList", new JsonObject { ["gameSetId"] = -1 }).ToJsonString());

		Assert.Contains("Do you want to quit the game?", Play("key Escape"));
		// A second for the popup to settle before its confirm button is called.
		Run(1f);
		Play("call Popup Yes Cancel(Clone) OnConfirmClick");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void DebugMenuGoldButtonsChangeGoldOnServerAndScreen()
	{
		StartGame("Ann");
		LogIn();
		// The debug menu opened at its Player page: 15,000 + 10,000 = 25,000.
		string sShow = Play("gui !\ngui Player\ngui +10k Gold");
		Assert.Contains("MONEY: 25000 ", sShow);
		// While the menu is open, its buttons show up in the output.
		Assert.Contains("gui: Player >>>\n", sShow);	// the menu's buttons, while it is open
		Assert.Contains("gui: -10k Gold\n", sShow);
		Assert.Equal(25000, LordaRioFacade.GetPlayerItemCountById(Defs.VITEM_BINGO_GOLD));
		// Two presses: 25,000 - 20,000 = 5,000.
		Assert.Contains("MONEY: 5000 ", Play("gui -10k Gold\ngui -10k Gold"));
		Assert.Equal(5000, LordaRioFacade.GetPlayerItemCountById(Defs.VITEM_BINGO_GOLD));
	}
}
