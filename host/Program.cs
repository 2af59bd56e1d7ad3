// The start: does Unity's part for the game. It builds the splash and main scenes in code (no scene files, no art),
// runs the frame loop in real time and reads typed commands from stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Sdk = com.solmevio.lordariobingo.LordaRioFacade;

/// <summary>
/// Game frames and typed commands run on this thread, one after the other, never at the same time.
/// </summary>
public static class Program
{
	const int FRAME_MS = 25;

	public static int Main(string[] vArgs)
	{
		// Arguments come in flag/value pairs. A flag with no value after it, or an unknown flag,
		// prints the usage and exits with 1.
		for (int i = 0; i < vArgs.Length; i += 2)
		{
			string sValue = i + 1 < vArgs.Length ? vArgs[i + 1] : null;
			switch (sValue == null ? "" : vArgs[i])
			{
				case "--server": Sdk.Server = sValue; break;
				case "--user": Sdk.UserName = sValue; break;
				case "--prefs": Engine.PlayerPrefsFile = sValue; break;
				default:
					Console.Error.WriteLine("usage: Host [--server host:port] [--user NAME] [--prefs FILE]   (server default: env LORDARIO_SERVER)");
					return 1;
			}
		}
		// Engine logs go to stderr, keeping stdout for the command output.
		Engine.Log = Console.Error;

		// stdin is read on its own thread; the commands run on the loop thread, in order
		BlockingCollection<string> pLines = new BlockingCollection<string>();
		Thread pReader = new Thread(() =>
		{
			string sLine;
			while ((sLine = Console.ReadLine()) != null)
				pLines.Add(sLine);
			// Marks the end of input. The loop stops once every line read before it has run.
			pLines.CompleteAdding();
		});
		// A background thread, so a ReadLine still blocked on stdin does not keep the process
		// alive once Main returns.
		pReader.IsBackground = true;
		pReader.Start();

		Scenes.BuildSplash();
		Stopwatch pWatch = Stopwatch.StartNew();
		double dLast = 0;
		while (!Engine.QuitRequested && !Commands.Quit)
		{
			string sLine;
			// During a `wait` no line is taken, but frames keep stepping, so the game's timers
			// advance.
			if (Engine.Time >= Commands.WaitUntil)
			{
				// At most one command per frame, so each command sees at least one frame stepped
				// after the previous one.
				if (pLines.TryTake(out sLine))
					Console.Write(Commands.Run(sLine));
				else if (pLines.IsCompleted)
					break;
			}
			Thread.Sleep(FRAME_MS);
			// The step is the measured time, not FRAME_MS. A 25 ms sleep plus 40 ms of command
			// work steps about 0.065 s.
			double dNow = pWatch.Elapsed.TotalSeconds;
			Engine.Step((float)(dNow - dLast));
			dLast = dNow;
		}
		return 0;
	}
}

// The scenes, as Unity would load them: objects named as the game finds them, inspector fields filled.
public static class Scenes
{
	public const string MAIN_SCENE = "Main";

	// array fields and the count the code indexes (others get Defs.MAX_PLAYER)
	static readonly Dictionary<string, int> s_dCounts = new Dictionary<string, int>
	{
		{ "m_ButtonPanelTab", 5 }, { "TabPanels", 2 }, { "TabButtons", 2 }, { "m_Progress", Defs.CATEGORY_MAX_ITEM },
		{ "m_vCategories", Defs.MAX_CATEGORY }, { "BingoTexts", Defs.CARD_DIMENSION }, { "pItemList", 3 }, { "m_StoreGoldPack", 4 },
	};

	// fields the game fills itself at run time, or the scene below
	static readonly string[] s_vLeftEmpty = { "m_pWaitingPlayersPopup", "GeneralOptions" };

	/// <summary>
	/// Scene objects for Activate to switch on. Prefab parts stay out of this list and so stay
	/// inactive.
	/// </summary>
	static List<GameObject> s_lToActivate = new List<GameObject>();
	/// <summary>
	/// The first component of each type made in the current scene; a field falls back to it when no
	/// ancestor has one.
	/// </summary>
	static Dictionary<Type, Component> s_dLinks = new Dictionary<Type, Component>();
	/// <summary>
	/// Components made by Make, waiting for Fill.
	/// </summary>
	static List<Component> s_lPlaced = new List<Component>();
	/// <summary>
	/// Set while a prefab is built or filled, so Make leaves its objects out of s_lToActivate.
	/// </summary>
	static bool s_bInPrefab;

	// splash scene: the initializer with its splash images and loading label; it asks for the main scene
	public static BingoInitializer BuildSplash()
	{
		// Set before the splash runs, so its load request builds the main scene whatever name it
		// asks for.
		Engine.SceneLoader = sName => BuildMain();
		GameObject pRoot = Make("BingoInitializer", null, typeof(BingoInitializer));
		BingoInitializer pInit = pRoot.GetComponent<BingoInitializer>();
		pInit.m_sceneToLoad = MAIN_SCENE;
		pInit.splashScreen = Make("SplashScreen", pRoot, typeof(SplashScreen)).GetComponent<SplashScreen>();
		pInit.m_LabelLoading = Make("Loading Label", null, typeof(SpriteText)).GetComponent<SpriteText>();
		// Fill before Activate, so every Awake sees its fields set.
		Fill();
		pInit.splashScreen.ImagesToShow.states = new TextureAnim[2];	// two images
		pInit.splashScreen.Interval = 2f;
		Activate(null);
		return pInit;
	}

	// main scene: menus, popups, connector, pools and the singletons; the GuiController comes last and starts it all
	public static void BuildMain()
	{
		GameObject pCamera = Make("GUI Camera", null, typeof(UIManager));
		GameObject pMenus = Make("Menu System", pCamera, typeof(UIPanelManager));
		Panel(pMenus, "LoginScreen", typeof(LoginScreen));
		GameObject pMain = Panel(pMenus, "MainMenu", typeof(MainMenu));
		GameObject pRoom = Panel(pMenus, "Game Room", typeof(GameRoom));
		Make("back button", pRoom, typeof(UIBtnChangePanel));
		Make("create room button", pRoom, typeof(UIBtnChangePanel));
		Make("getr more", Make("Money Info Bar", pRoom), typeof(UIBtnChangePanel));
		GameObject pPlay = Panel(pMenus, "GamePlayMenu", typeof(GamePlayMenu));
		GameObject pDrawing = Make("Game Drawing Module", pPlay, typeof(BallDrawingController), typeof(BingoBallDrawingUpdater));
		pDrawing.GetComponent<BallDrawingController>().bingoBall = Make("bingoBall", pDrawing, typeof(BingoBall)).GetComponent<BingoBall>();	// the drawn balls' place
		UIButton pBingo = pPlay.GetComponent<GamePlayMenu>().BingoButton = Make("BingoButton", pDrawing, typeof(UIButton)).GetComponent<UIButton>();
		pBingo.Text = "BINGO";	// shown with the balls, once the game runs
		Make("Multiplayer", pPlay, typeof(GameMultiplayerScript)).GetComponent<GameMultiplayerScript>().m_DebugEnable = false;	// a release build
		Store pStore = Panel(pMenus, "Store", typeof(Store)).GetComponent<Store>();
		// the powerups of the shop's slots 0-2 with their texts: name, info and the buy question
		Type[] vPowerups = { typeof(StoreShift), typeof(StoreSingleDaub), typeof(StoreChanceUp) };
		// Parallel to vPowerups: slot i gets info text vInfoIds[i] and name text 86 + i.
		int[] vInfoIds = { 92, 93, 91 };
		pStore.m_StorePowerup = new StorePowerupBase[vPowerups.Length];
		for (int i = 0; i < vPowerups.Length; i++)
		{
			StorePowerupBase pPowerup = pStore.m_StorePowerup[i] = Make(vPowerups[i].Name, pStore.gameObject, vPowerups[i]).GetComponent<StorePowerupBase>();
			pPowerup.NameId = 86 + i;
			pPowerup.ItemInfoLokakiId = vInfoIds[i];
			// The field is non-public and declared on StoreItemBase, so it is looked up there;
			// reflection does not find a base class's private field through the derived type.
			typeof(StoreItemBase).GetField("DescriptionLokakiId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pPowerup, 83);
		}
		// Category and CategoryItem find their menu and popup three and two parents up
		GameObject pTrophies = Panel(pMenus, "TrophiesRoom", typeof(TrophiesMenu));
		GameObject pGrid = Make("Grid", Make("Categories", pTrophies));
		// The array is made here at full length. Fill only fills empty entries, so it leaves these
		// categories as they are.
		Category[] vCategories = pTrophies.GetComponent<TrophiesMenu>().m_vCategories = new Category[Defs.MAX_CATEGORY];
		for (int i = 0; i < vCategories.Length; i++)
			vCategories[i] = Make("Category " + i, pGrid, typeof(Category)).GetComponent<Category>();
		GameObject pSummary = Panel(pMenus, "Summary", typeof(Summary));
		pSummary.GetComponent<Summary>().m_GameRoomPlayerSample = Make("m_GameRoomPlayerSample", pSummary, typeof(BingoPlayerBase), typeof(UIButton)).GetComponent<BingoPlayerBase>();

		MainMenu pMainMenu = pMain.GetComponent<MainMenu>();
		pMainMenu.RadioParent = Make("RadioParent", pMain);
		Make("All", pMainMenu.RadioParent, typeof(UIRadioBtn));
		Make("Online", pMainMenu.RadioParent, typeof(UIRadioBtn));
		pMainMenu.FriendItemPrefab = Make("FriendItem", pMain, typeof(UIListItemContainer), typeof(FriendItem)).GetComponent<UIListItemContainer>();

		GameObject pPopups = Make("Popups", pCamera);
		List<GameObject> lPopups = new List<GameObject>();
		foreach (Type t in new Type[] { typeof(PopupYesCancel), typeof(PopupProfile), typeof(PopupOptions), typeof(PopupConfirmBuyIn),
			typeof(PopupDailyReward), typeof(PopupBigSlotMachine), typeof(PopupChatRoom), typeof(PopupWinner), typeof(TrophiesPopupInfo), typeof(MaximizedCard) })
			lPopups.Add(Make(t == typeof(PopupYesCancel) ? "Popup Yes Cancel" : t.Name, pPopups, t));
		// Index 8 is TrophiesPopupInfo by the order of the type list above. lPopups[2] and
		// lPopups[6] below depend on that order too.
		GameObject pItems = Make("Items", lPopups[8]);
		CategoryItem[] vItems = lPopups[8].GetComponent<TrophiesPopupInfo>().m_CategoryItem;
		for (int i = 0; i < vItems.Length; i++)
			vItems[i] = Make("Item " + i, pItems, typeof(CategoryItem)).GetComponent<CategoryItem>();
		SlotMachine pSlot = Make("SlotMachine", pCamera, typeof(SlotMachine)).GetComponent<SlotMachine>();
		Make("SmallSlotMachine", pSlot.gameObject, typeof(SmallSlotMachine));	// beside every menu (the round spins it); the big popup frames it
		pSlot.gamePlayMenu = pPlay.GetComponent<UIPanel>();
		// Every popup is handed over to be switched off at start; nothing is deleted.
		DisableOnStart pDisable = Make("DisableOnStart", null, typeof(DisableOnStart)).GetComponent<DisableOnStart>();
		pDisable.ObjectsToDisable = lPopups.ToArray();
		pDisable.ObjectsToDelete = new GameObject[0];

		// The name must stay "Connector": SDK answers and the `pause` command send their messages
		// to the object of that name.
		Make("Connector", null, typeof(LordaRioHandleCallback), typeof(UserHandleCallback), typeof(RoomHandleCallback),
			typeof(PurchasesHandleCallback), typeof(ServerInfoHandleCallback));

		GameObject pPools = Make("Pools", null);
		foreach (string sPool in new string[] { "MoneyIconsPool", "LoadingImagesPool" })
			Pool(pPools, sPool);
		foreach (string sPool in new string[] { "CrownsPool", "TapImagesPool" })
			Pool(pPools, sPool, typeof(Renderer)).prefab.renderer.material.mainTexture = new Texture();	// the line winner's crown, the tap hint
		Pool(pPools, "MiniNumbersPool", typeof(MinimizedCardNumber), typeof(UIButton));
		Pool(pPools, "ChatBalloonsPool", typeof(ChatBalloon));
		Pool(pPools, "ShadowsPool", typeof(UIButton));
		Pool(pPools, "TextAnimatorPool", typeof(SpriteText));
		Pool(pPools, GoldBonus.POOL_NAME, typeof(PackedSprite));
		pDrawing.GetComponent<BallDrawingController>().m_BallViewsPool = Pool(pPools, "BallViewsPool", typeof(BingoBall));
		pRoom.GetComponent<GameRoom>().m_RoomViewsPool = Pool(pPools, "RoomViewsPool", typeof(GameRoomItem), typeof(UIListItemContainer));	// a scroll list item

		Make("LoadingScreenObject", null, typeof(LoadingScreenObject));
		Make("CheatSystem", null, typeof(CheatSystem));
		AchievementGui pAchievement = Make("AchievementGui", null, typeof(AchievementGui)).GetComponent<AchievementGui>();
		pAchievement.m_AchievementDescription = Make("Description", pAchievement.gameObject, typeof(SpriteText), typeof(Lokaki)).GetComponent<Lokaki>();	// the banner's text, its first child
		Make("BingoAudioList", null, typeof(BingoAudioList));
		Make("ApplicationCallback", null, typeof(GuiController).Assembly.GetType("ApplicationCallback"));	// internal classes
		Make("Features", null, typeof(GuiController).Assembly.GetType("DeviceKeyboardController"));

		// Made last, so that with Activate(pGui) it starts after every other object of the scene
		// is active.
		GameObject pGui = Make("GuiController", null, typeof(GuiController));
		GuiController pController = pGui.GetComponent<GuiController>();
		pController.m_UIManager = pCamera.GetComponent<UIManager>();
		pController.MenuManager = pMenus.GetComponent<UIPanelManager>();
		// Runs after every Make of the scene, so links can reach any component. It must also run
		// before the lines below, which use children it places: the seat's parts, the options'
		// toggles and the chat line sample.
		Fill();
		// The seat sample lives in the room item prefab, which Fill built inactive.
		GameRoomPlayer pSeat = pRoom.GetComponent<GameRoom>().m_RoomViewsPool.prefab.GetComponent<GameRoomItem>().PlayerSample;
		pSeat.NameLabel.transform.parent = pSeat.m_PlayerImage.transform.parent = pSeat.m_BusyObjects.transform;	// a seat shows its player when taken
		// the options' four toggles (on, off) call their handlers, and are the ones the popup lays out
		PopupOptions pOptions = lPopups[2].GetComponent<PopupOptions>();
		UIStateToggleBtn[] vToggles = { pOptions.m_OptionMasterSound, pOptions.m_OptionSoundFx, pOptions.m_OptionMusic, pOptions.m_OptionVibration };
		string[] vHandlers = { "OnMasterSoundChanged", "OnSoundFxChanged", "OnMusicChanged", "OnVibrationChanged" };
		for (int i = 0; i < vToggles.Length; i++)
		{
			vToggles[i].states = new TextureAnim[2];
			vToggles[i].scriptWithMethodToInvoke = pOptions;
			vToggles[i].methodToInvoke = vHandlers[i];
		}
		// GeneralOptions is in s_vLeftEmpty, so Fill gave it nothing. It gets the four toggles
		// above, in the same order.
		typeof(PopupOptions).GetField("GeneralOptions", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pOptions, vToggles);
		UIListItemContainer pChatLine = lPopups[6].GetComponent<PopupChatRoom>().m_SampleChatItem;
		pChatLine.spriteText = Make("Text", pChatLine.gameObject, typeof(SpriteText)).GetComponent<SpriteText>();	// a chat line's label
		Activate(pGui);
	}

	/// <summary>
	/// Each menu panel carries a UIPanel beside its menu script, so GetComponent&lt;UIPanel&gt;
	/// works on every panel.
	/// </summary>
	static GameObject Panel(GameObject pMenus, string sName, Type tMenu)
	{
		return Make(sName, pMenus, typeof(UIPanel), tMenu);
	}

	// a pool with its one prefab (kept inactive, as an asset would be) carrying the component its Spawn<T> asks for
	static SpawnPool Pool(GameObject pPools, string sName, params Type[] vPrefab)
	{
		SpawnPool pPool = Make(sName, pPools, typeof(SpawnPool)).GetComponent<SpawnPool>();
		// While this is set, Make leaves the prefab out of s_lToActivate. It must be reset before
		// any other Make.
		s_bInPrefab = true;
		pPool.prefab = Make(sName + " prefab", pPool.gameObject, vPrefab);
		s_bInPrefab = false;
		return pPool;
	}

	// a new object, inactive until the scene is complete (so Awake sees its fields filled), with its components
	static GameObject Make(string sName, GameObject pParent, params Type[] vTypes)
	{
		GameObject pObject = new GameObject(sName);
		// Inactive until Activate, whatever its parent's state.
		pObject.active = false;
		if (pParent != null)
			pObject.transform.parent = pParent.transform;
		if (!s_bInPrefab)
			s_lToActivate.Add(pObject);
		foreach (Type t in vTypes)
		{
			Component pComponent = pObject.AddComponent(t);
			s_lPlaced.Add(pComponent);
			// Only the first component of a type is linked. Later ones of that type are reached
			// only through an ancestor.
			if (!s_dLinks.ContainsKey(t))
				s_dLinks[t] = pComponent;
		}
		return pObject;
	}

	// what the inspector holds: every empty serialized field of a component type gets the scene's one component of
	// that game type (or the owner's ancestor's), else a child object carrying it; arrays get their count of children
	static void Fill()
	{
		for (int i = 0; i < s_lPlaced.Count; i++)
			Fill(s_lPlaced[i], 0);
		// Cleared after each scene, so the main scene never links to a splash component and no
		// component is filled twice.
		s_lPlaced.Clear();
		s_dLinks.Clear();
	}

	static void Fill(Component pOwner, int iDepth)
	{
		bool bWasPrefab = s_bInPrefab;
		// An owner that will not be activated is a prefab part, so the children Place makes for it
		// stay inactive too. The flag is restored for the caller at the end.
		s_bInPrefab = !s_lToActivate.Contains(pOwner.gameObject);
		// Walks the fields declared on each class in the game's assembly, base classes included.
		// Engine base classes are never filled.
		for (Type t = pOwner.GetType(); t.Assembly == typeof(GuiController).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo pField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Unity's rule for inspector fields: public or [SerializeField], and not
				// [HideInInspector].
				if (!(pField.IsPublic || pField.IsDefined(typeof(SerializeField), false)) || pField.IsDefined(typeof(HideInInspector), false)
					|| Array.IndexOf(s_vLeftEmpty, pField.Name) >= 0)
					continue;
				Type tField = pField.FieldType;
				if (tField.IsArray && Placeable(tField.GetElementType()))
				{
					Array vItems = (Array)pField.GetValue(pOwner);
					if (vItems == null)
					{
						int iCount;
						// A null array gets its count from s_dCounts by field name, else
						// Defs.MAX_PLAYER. An array already set keeps its length.
						vItems = Array.CreateInstance(tField.GetElementType(), s_dCounts.TryGetValue(pField.Name, out iCount) ? iCount : Defs.MAX_PLAYER);
						pField.SetValue(pOwner, vItems);
					}
					for (int i = 0; i < vItems.Length; i++)
					{
						// Only empty entries get a new child. Array entries are never linked to an
						// existing component.
						if (vItems.GetValue(i) as UnityEngine.Object == null)
							vItems.SetValue(Place(pOwner, pField.Name + " " + i, tField.GetElementType(), iDepth), i);
					}
				}
				else if (Placeable(tField) && pField.GetValue(pOwner) as UnityEngine.Object == null)
				{
					// The nearest match up the owner's own chain comes first, then the scene's
					// first of that type, then a new child.
					pField.SetValue(pOwner, Link(pOwner, tField) ?? Place(pOwner, pField.Name, tField, iDepth));
				}
			}
		}
		s_bInPrefab = bWasPrefab;
	}

	static bool Placeable(Type t)
	{
		// Abstract types and bare MonoBehaviour cannot be added as components, so such fields stay
		// empty.
		return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(MonoBehaviour));
	}

	static object Link(Component pOwner, Type t)
	{
		// Engine types are never shared: each such field gets its own new child.
		if (t.Assembly != typeof(GuiController).Assembly || t == typeof(Lokaki))
			return null;	// a label is each field's own
		// Starts at the owner's own object, so a component beside the owner wins over any
		// ancestor's.
		for (Transform pAt = pOwner.transform; pAt != null; pAt = pAt.parent)
		{
			Component pFound = pAt.gameObject.GetComponent(t);
			if (pFound != null)
				return pFound;
		}
		Component pLinked;
		return s_dLinks.TryGetValue(t, out pLinked) ? pLinked : null;
	}

	static object Place(Component pOwner, string sName, Type t, int iDepth)
	{
		// Place creates children only for depths 0 to 6. A type that holds its own type stops
		// after seven levels, and deeper fields stay null.
		if (iDepth > 6)
			return null;
		GameObject pChild = Make(sName, pOwner.gameObject);
		// The name is checked before the type: any field whose name contains "Image" gets a
		// Renderer, whatever its type.
		if (sName.Contains("Image"))
			pChild.AddComponent<Renderer>();	// a picture
		else if (t == typeof(GameObject) || typeof(CardNumberBase).IsAssignableFrom(t) || typeof(MinimizedCardBase).IsAssignableFrom(t))
			pChild.AddComponent<UIButton>();	// the sprite the code fades, sizes or presses
		// GameObject and Transform fields get the bare child, with nothing further filled.
		if (t == typeof(GameObject))
			return pChild;
		if (t == typeof(Transform))
			return pChild.transform;
		if (t == typeof(Lokaki))
			pChild.AddComponent<SpriteText>();	// the label it sets
		Component pComponent = pChild.AddComponent(t);
		// Filled at once, one level deeper, since this child did not exist when the Fill pass
		// began.
		Fill(pComponent, iDepth + 1);
		return pComponent;
	}

	// as Unity does once the scene is loaded: children first, so an Awake finds its children; pLast starts last
	static void Activate(GameObject pLast)
	{
		// Parents are always made before their children, so walking backwards switches children on
		// first.
		for (int i = s_lToActivate.Count - 1; i >= 0; i--)
		{
			if (s_lToActivate[i] != pLast)
				s_lToActivate[i].active = true;
		}
		if (pLast != null)
			pLast.active = true;
		// Emptied so the next scene activates only its own objects.
		s_lToActivate.Clear();
	}
}

// The typed commands, one per line; Run gives the text to print.
public static class Commands
{
	public static float WaitUntil;	// no further command before this engine time (`wait`)
	public static bool Quit;

	public static string Run(string sLine)
	{
		// Only the first word is the command. The rest stays one string, with its inner spaces
		// kept.
		string[] vWords = sLine.Trim().Split(new char[] { ' ' }, 2);
		string sRest = vWords.Length > 1 ? vWords[1].Trim() : "";
		try
		{
			switch (vWords[0])
			{
				case "call": return Call(sRest.Split(' '));
				case "show": return Show();
				case "tap": return Tap(sRest);
				// Seconds from now in engine time, parsed with the invariant culture so "0.5"
				// works under any locale. A bad number ends in the catch below.
				case "wait": WaitUntil = Engine.Time + float.Parse(sRest, CultureInfo.InvariantCulture); return "";
				case "gui": Engine.PressGuiButton(sRest); return "";
				case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), sRest, true)); return "";
				case "type": Engine.TypeText(sRest); return "";
				case "pause": Engine.PauseApp(); UnityPlayer.UnitySendMessage("Connector", "OnApplicationResume", ""); return "";	// the SDK tells the game it is back
				case "quit": Quit = true; return "";
				case "": return "";
				default: return "unknown command: " + sLine + "\n";
			}
		}
		catch (Exception e)
		{
			// Any failure is printed with the command word in front, and the loop goes on.
			return vWords[0] + ": " + e.Message + "\n";
		}
	}

	// call <object path> <method> [arg]: the longest leading words that name an active object are its path
	static string Call(string[] vWords)
	{
		// Tries the longest path first. For "call Menu System Show 2", "Menu System Show" with
		// method "2" is tried, then "Menu System" with method "Show" and argument "2". The first
		// object found wins.
		for (int iMethod = vWords.Length - 1; iMethod > 0; iMethod--)
		{
			GameObject pObject = GameObject.Find(string.Join(" ", vWords, 0, iMethod));
			if (pObject == null)
				continue;
			if (iMethod == vWords.Length - 1)
				pObject.SendMessage(vWords[iMethod]);
			else
				pObject.SendMessage(vWords[iMethod], string.Join(" ", vWords, iMethod + 1, vWords.Length - iMethod - 1));
			return "";
		}
		// a button wired to a script on an inactive object (a closed popup) reaches it as EZ GUI does: by Invoke,
		// on the component that has the method
		string sPath = string.Join(" ", vWords, 0, vWords.Length - 1), sMethod = vWords[vWords.Length - 1];
		foreach (GameObject pObject in Engine.Objects)
		{
			// Only inactive objects are searched, matched by name or full path. Here the last word
			// is always the method, with no argument.
			if (pObject.active || (pObject.name != sPath && Path(pObject, null) != sPath))
				continue;
			foreach (MonoBehaviour pScript in pObject.GetComponents<MonoBehaviour>())
			{
				// Any member of that name, public or not; the first script of the object that has
				// one gets the call.
				if (pScript.GetType().GetMember(sMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0)
				{
					pScript.Invoke(sMethod, 0f);
					return "";
				}
			}
		}
		return "call: no active object for '" + string.Join(" ", vWords) + "'\n";
	}

	// tap <object path>: the pointer taps that control (a room item's button), as EZ GUI's UIManager tells its input delegates
	static string Tap(string sPath)
	{
		// Only a '#' after the first character counts.
		int iAt = sPath.LastIndexOf('#');	// "path#n": the n-th active object on that path (room items share one)
		GameObject pObject = GameObject.Find(iAt > 0 ? sPath.Substring(0, iAt) : sPath);
		if (iAt > 0)
		{
			List<GameObject> lSame = new List<GameObject>();
			foreach (GameObject pAny in Engine.Objects)
			{
				if (pAny.active && Path(pAny, null) == sPath.Substring(0, iAt))
					lSame.Add(pAny);
			}
			// n counts from 0 in Engine.Objects order. An n out of range gives the no-control
			// answer; a non-number fails into Run's catch.
			int iIndex = int.Parse(sPath.Substring(iAt + 1));
			pObject = iIndex < lSame.Count ? lSame[iIndex] : null;
		}
		AutoSpriteControlBase pControl = pObject != null ? pObject.GetComponent<AutoSpriteControlBase>() : null;
		if (pControl == null)
			return "tap: no active control at '" + sPath + "'\n";
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP, timeSinceTap = 0.1f };
		pControl.OnInput(ref ptr);
		return "";
	}

	// the current panel, the open popup and the visible texts and pictures under them
	public static string Show()
	{
		StringBuilder pOut = new StringBuilder();
		// No GuiController yet means the splash scene: print the image in view and every active
		// text.
		if (GuiController.m_Instance == null)
		{
			SplashScreen pSplash = (SplashScreen)UnityEngine.Object.FindObjectOfType(typeof(SplashScreen));
			if (pSplash != null && pSplash.ImagesToShow.transform.localPosition == Vector3.zero)
				pOut.Append("splash image " + ((int)typeof(SplashScreen).GetField("m_iImageCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pSplash) + 1) + "\n");
			// A null root lists every active object, each at its full path.
			Texts(pOut, null);
			return pOut.ToString();
		}
		UIPanelBase pPanel = GuiController.m_Instance.MenuManager.CurrentPanel;
		pOut.Append("panel: " + (pPanel != null ? pPanel.name : "-") + "\n");
		if (pPanel != null)
			Texts(pOut, pPanel.gameObject);
		BingoPopupBase pPopup = PopupController.GetCurrentPopup();
		pOut.Append("popup: " + (pPopup != null ? pPopup.name : "-") + "\n");
		if (pPopup != null)
			Texts(pOut, pPopup.gameObject);
		if (LoadingScreen.m_Instance != null && LoadingScreen.m_Instance.gameObject.active)
			Texts(pOut, LoadingScreen.m_Instance.gameObject);
		if (Achievement.Instance != null && Achievement.Instance.m_AchievementDescription.gameObject.active)
			Texts(pOut.Append("achievement:\n"), Achievement.Instance.gameObject);
		foreach (string sLabel in Engine.GuiLabels)
			pOut.Append("gui: " + sLabel.Trim() + "\n");
		return pOut.ToString();
	}

	static void Texts(StringBuilder pOut, GameObject pRoot)
	{
		foreach (GameObject pObject in Engine.Objects)
		{
			string sPath = Path(pObject, pRoot);
			if (!pObject.active || sPath == null)
				continue;
			SpriteText pText = pObject.GetComponent<SpriteText>();
			if (pText != null && pText.Text != "")
				pOut.Append("  " + sPath + ": " + Regex.Replace(pText.Text, @"RGBA\([^)]*\)|\[#[0-9A-Fa-f]+\]", "") + "\n");
			AutoSpriteControlBase pButton = pObject.GetComponent<AutoSpriteControlBase>();
			// A button's own text is printed only when no SpriteText sits on it or below it, since
			// such a label prints its own line.
			if (pButton != null && pButton.Text != "" && pObject.GetComponentInChildren<SpriteText>() == null)
				pOut.Append("  " + sPath + ": [" + pButton.Text + "]\n");
			// Every toggle's state is printed except a card number's in state 0, so a card lists
			// only its marked numbers.
			if (pButton is UIStateToggleBtn && (((UIStateToggleBtn)pButton).StateNum != 0 || pObject.transform.parent == null || pObject.transform.parent.GetComponent<CardNumberBase>() == null))
				pOut.Append("  " + sPath + ": state " + ((UIStateToggleBtn)pButton).StateNum + "\n");	// a card's numbers: the marked ones (BallData.STATES)
			if (pButton is UIButton && ((UIButton)pButton).controlState == UIButton.CONTROL_STATE.DISABLED)
				pOut.Append("  " + sPath + ": disabled\n");
			Renderer pImage = pObject.GetComponent<Renderer>();
			// A Renderer counts as a picture only once its material has a texture.
			if (pImage != null && pImage.material.mainTexture != null)
				pOut.Append("  " + sPath + ": picture\n");
		}
	}

	// the object's path below pRoot (null if not under it)
	static string Path(GameObject pObject, GameObject pRoot)
	{
		// The root itself never meets itself among its parents, so it gives null and its own texts
		// are not listed.
		string sPath = pObject.name;
		for (Transform pAt = pObject.transform.parent; pAt != null; pAt = pAt.parent)
		{
			if (pAt.gameObject == pRoot)
				return sPath;
			sPath = pAt.gameObject.name + "/" + sPath;
		}
		return pRoot == null ? sPath : null;
	}
}
