/*
 * Drives one bingo round on the client, from loading a room, through the countdown and the ball
 * drawing, to bingo calls and the summary. Awake and Start build the helper objects; OnWake then
 * calls BuildGui, which starts the InitComponents coroutine to build and init the controllers one
 * after another. After that, multiplayer callbacks and user clicks move the round forward. The
 * flag Player.m_data.Token decides which side sets and broadcasts the countdown, ball index and
 * summary; other clients wait for those messages. Each bingo goes through OnFirstBingo or
 * OnBingoCalled, and a bNotify flag keeps received bingos from being sent again.
 */
#define GENERALTEST_ENABLED
#define USE_LORDARIO_SDK

using UnityEngine;
using System.Collections;

public class GamePlayMenu 
	: BingoRoomMenuBase
	, IPlayerFlowHandler {
		
	public UIButton BingoButton;
	
	public PowerupController powerupController;
	public PlayerCardController playerCardController;
	public ChatController chatController;
	public OpponentsController opponentsController;
	public BallDrawingController ballDrawingController;
	public BingoBallDrawingUpdater ballDrawingUpdater;
	public BingoSoundController bingoSoundController;
	public PrepareGame prepareGame;
	public PowerupTutorial tutorialView;
	public BotManager botManager;
	public GameRoom gameRoom;
	public GameMultiplayerScript MultiplayerScript;
	public BingoMoneyController moneyController;
	public BingoGameFlow m_pGameFlow;
	
	/// <summary>
	/// Card whose marks last passed BingoChecker.HasBingo in UpdateBingoButtonState; CallBingo
	/// reads it later to check the card again.
	/// </summary>
	protected PlayerCardBase m_pCardWithBingo;
	public BingoCardSwitcher m_pBingoCardSwitcher;
	public BingoPools m_BingoPools = new BingoPools();
	protected BingoChecker.BINGO_MODE m_CurrentBingoMode;
	protected BingoLineHandler m_BingoLineHandler;
	protected GameObject m_GameBallDrawingModule;
	[SerializeField]
	protected GameObject m_GameCardsModule;
	/// <summary>
	/// Real time since startup when the drawing began, or -1 when no round is being timed; time
	/// played is only added while it is not -1, and it is reset to -1 right after, so a round is
	/// counted once.
	/// </summary>
	public float m_fGameStartedTime = -1f;
	private string m_sConfirmExitText;
	public BingoPopupBase m_pWaitingPlayersPopup;
	/// <summary>
	/// Id of the last bingo winner, -1 after OnWake; PrepareSummary compares it with the local
	/// player id to pick its message.
	/// </summary>
	protected int m_iLastWinnerId;
	public bool m_bLoadFinished;
	private BingoPopupBase m_pQuitStayPopup;
	/// <summary>
	/// Set true just before room info is requested in InitComponents, and cleared in OnDisable.
	/// </summary>
	public bool m_bStartFillRoom;
	public bool m_bGetRoomInfo;
	
	/// <summary>
	/// Most recent instance; Awake replaces it and destroys the older instance's GameObject, so the
	/// newest menu wins.
	/// </summary>
	private static GamePlayMenu m_Instance;
	
	protected void Awake() {
		m_GameBallDrawingModule = GameObject.Find(this.name + "/Game Drawing Module");
		m_BingoLineHandler = new BingoLineHandler(this);
		
		// A second menu destroys the first one's whole GameObject, not only its component.
		if ( GamePlayMenu.m_Instance != null ) {
            Debug.LogWarning( "There were more than 1 GamePlayMenu! : " + this.name, this.gameObject );
			GameObject.Destroy( GamePlayMenu.m_Instance.gameObject );
        }
		GamePlayMenu.m_Instance = this;
    }
	
	public void Log(string msg) {
		Defs.Log("[" + this.name + "] " + msg);
	}
	
	public static GamePlayMenu GetInstance() {
		return GamePlayMenu.m_Instance;
	}
	
	public override void InitLabels() {
		base.InitLabels();
		
		m_sConfirmExitText = Lokaki.GetText(94); // confirm exit dialog message
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		// MultiplayerScript is looked up here, so calls that use it expect Start to have run.
		MultiplayerScript = GameObject.FindObjectOfType(typeof(GameMultiplayerScript)) as GameMultiplayerScript;
		
		m_pBingoCardSwitcher = new BingoCardSwitcher(this.ballDrawingController, this);
		// The switcher listens to card changes on playerCardController.
		playerCardController.AddListener(m_pBingoCardSwitcher);
		// Passing true only toggles the module; it skips the card animation and prepareGame.Show.
		SetCardsModuleVisible( false, true );
		
		m_pGameFlow = new BingoGameFlow(this, this.MultiplayerScript);
		m_GameCardsModule.transform.localPosition = Vector3.zero;
	}
	
	protected override void OnWake() {
		botManager = BotManager.GetSelf();
		// m_pGameFlow is only created in Start, hence the null check before the token holder
		// switches to the server building state.
		if(Player.m_data != null && Player.m_data.Token)
		{
			if(m_pGameFlow != null)
				m_pGameFlow.SetState(StateFlow_e.ST_SERVER_BUILDING);
		}
		
		base.OnWake();
		// Uses the room data the base class holds; BuildGui returns at once if it is null.
		BuildGui(m_RoomData);
		m_fGameStartedTime = -1f;
		m_iLastWinnerId = -1;
		
		TimeoutSystem.StopTimeout();
	}
	
	/// <summary>
	/// Marks the room as counting down, counts one more play, then starts the staged load in
	/// InitComponents.
	/// </summary>
	public void BuildGui( GameRoomItemData data ) {
		
		if ( data == null ) {
			return;
		}
		
		m_RoomData = data;
		
		gameObject.SetActiveRecursively( true );
		
		GetRoomData().roomState = GameRoomItemData.ROOM_STATE.CountingDown;
		GetRoomData().IncreasePlayCount();
		
		StartCoroutine( InitComponents() );
		LordaRioFacade.SetIconVisibility(false);
	}
	
	public void StartCountDown( int iTime ) {
		if( m_pWaitingPlayersPopup != null ) {
			LordaRioFacade.LogPopup("Close waiting player");
			m_pWaitingPlayersPopup.ClosePanel();
			m_pWaitingPlayersPopup = null;
		}
		MultiplayerScript.Log("Start countdown by GamePlayMenu...");
		prepareGame.StartCountdown(iTime);
	}
	
	public void CheckCountDown( int iTime ) {
		// Only lowers the countdown: with 20 s left, a value of 15 sets 15, while 25 is ignored.
		if( iTime < prepareGame.GetRemainingTime() )
			prepareGame.SetRemainingTime(iTime);
	}
	
	public void OnCountDownComplete() {
		// Once the room is Ending, after an exit, a finished countdown no longer reaches the game
		// flow.
		if( GetRoomData().roomState != GameRoomItemData.ROOM_STATE.Ending )
			m_pGameFlow.OnCountDownFinish();
	}
	
	/// <summary>
	/// Tears the round down in the reverse direction of InitComponents: saved money is recovered,
	/// each controller is deinitialised, open popups are closed and every coroutine of this menu is
	/// stopped.
	/// </summary>
	protected override void OnDisable() {
		base.OnDisable();
		
		PlayerMoneySaver.TryRecoverMoney();
		
		m_bGetRoomInfo = false;
		m_bStartFillRoom = false;
		LordaRioFacade.SetIconVisibility(true);
		
		powerupController.DestroyObjects();
		if( powerupController.m_PowerupInUse != null )
			powerupController.m_PowerupInUse.Deactive();
		
		if( m_GameCardsModule.gameObject != null && m_GameCardsModule.gameObject.active ) {
			m_GameCardsModule.SetActiveRecursively(false);
		}
		
		if( Player.m_data != null )
			Player.m_data.RemoveMoneyDelegate( new GameRoomPlayerData.MoneyUpdate(OnMoneyChange) );
		InfoAnimation.Reset();
		
		playerCardController.Deinit();
		opponentsController.Deinit();
		chatController.Deinit();
		powerupController.Deinit();
		ballDrawingController.Deinit();
		ballDrawingUpdater.Deinit();
		bingoSoundController.Deinit();
		prepareGame.Deinit();
		moneyController.Deinit();
		tutorialView.Deinit();

		m_BingoLineHandler.Deinit();
		m_BingoPools.Deinit();
		
		if( botManager != null ) {
			botManager.Deinit();
		}
		

		if( m_pWaitingPlayersPopup != null ) {
			LordaRioFacade.LogPopup("Close waiting player");
			m_pWaitingPlayersPopup.ClosePanel();
			m_pWaitingPlayersPopup = null;
		}
		if( m_pQuitStayPopup != null ) {
			LordaRioFacade.LogPopup("Close quit/Stay");
			m_pQuitStayPopup.ClosePanel();
			m_pQuitStayPopup = null;
		}
		StopAllCoroutines();
	}
	
	protected override void AfterEnable(UIPanelBase panel, EZTransition trans) {
		base.AfterEnable(panel, trans);
	}
	
	/// <summary>
	/// Staged load: each yield lets a frame pass or waits for a controller coroutine, so views
	/// exist before their Init calls run.
	/// </summary>
	protected IEnumerator InitComponents() {          				
		m_bLoadFinished = false;
		// The menu's own entry transition is paused here and resumed only near the end of loading.
		EZTransition animation = GuiController.m_Instance.MenuManager.GetCurrentTransition();
		if( animation.IsRunning() )
			animation.Pause();
		
		EZTransition prevPanelAnimation = GuiController.m_Instance.MenuManager.GetPreviousTransition();
		// Loading waits until the previous panel has finished animating out.
		while( prevPanelAnimation != null && prevPanelAnimation.IsRunning() ) {
			yield return null;
		}
		
		// Money is saved before the round; PrepareToStart releases it and OnDisable recovers it.
		PlayerMoneySaver.SaveCurrentMoney();
		
		yield return StartCoroutine(playerCardController.CreateViews());
		
		// The maximized card controller is made active just for building its views, then hidden
		// again.
		MaximizedCard.GetInstance().playerCardController.gameObject.active = true;
		yield return StartCoroutine(MaximizedCard.GetInstance().playerCardController.CreateViews());
		MaximizedCard.GetInstance().playerCardController.gameObject.active = false;
		
		yield return StartCoroutine(opponentsController.CreateViews());
		
		// The pot starts at zero, and the money listener is added only after the pot labels are
		// reset.
		GetRoomData().SetCurrentPot(0);
		moneyController.SetHousePotInfo(0, false);
		Player.m_data.AddMoneyDelegate( new GameRoomPlayerData.MoneyUpdate(OnMoneyChange) );
		
		m_BingoLineHandler.Init();
		tutorialView.Init();
		ballDrawingController.Init();
		ballDrawingUpdater.Init();
		
		SetGameStartedModulesVisible(false);
		
		yield return StartCoroutine(playerCardController.Init());
		powerupController.Init();

		opponentsController.Init();
		chatController.Init();
		moneyController.Init();
		Summary.ClearGui();
		yield return null;

		botManager.Init();
		yield return null;
		
		// Rounds start in Sequence mode, which also checks the bingo button state again.
		SetBingoMode(BingoChecker.BINGO_MODE.Sequence);
		
		bingoSoundController.Init();
		
		yield return StartCoroutine( opponentsController.InitAllCards(m_RoomData) );
		yield return null;
		
		prepareGame.Init();
		
		yield return new WaitForSeconds(0.5f);
		// Marks that filling the room has begun, just before room info is requested for this room
		// number.
		m_bStartFillRoom = true;
		LordaRioFacade.RequestRoomInfo(m_RoomData.m_iRoomNumberId);
		
		yield return null;
		m_BingoPools.Init();
		
		animation.Unpause();
		yield return new WaitForSeconds( Defs.DEFAULT_ANIM_DUR/2.0f);
		LoadingScreen.Close();
		
		yield return new WaitForSeconds( Defs.DEFAULT_ANIM_DUR );
		m_bLoadFinished = true;
		
		yield return null;
		// A client without the token asks for the remaining time; the token holder starts the
		// countdown itself and sends it to everybody.
		if(!Player.m_data.Token)
		{
			m_pGameFlow.SetState(StateFlow_e.ST_WAITING_SERVER);
			MultiplayerScript.SendRequestTimeRemainingMessage();
		}
		else
		{
			prepareGame.SetRemainingTime(Defs.COUNT_DOWN_TIME);
			MultiplayerScript.ResetUserCardChecker();
			m_pGameFlow.SetState(StateFlow_e.ST_COUNTDOWN);
			MultiplayerScript.SendTokenNotificationMessage();
			MultiplayerScript.SendTimeRemainingMessage(GameMultiplayerScript.COUNTDOWN_SET_EVERYBODY);			
		}
		
		yield return null;
		GeneralTest.GetSelf().OnEnterGamePlay();
	}
	
	/// <summary>
	/// After 0.5 s shows the waiting popup if none is open, and after another 0.5 s starts
	/// synchronisation on the multiplayer script.
	/// </summary>
	protected IEnumerator WaitingOtherPlayers() {
		
		StopCoroutine("WaitingOtherPlayers");
		yield return new WaitForSeconds( 0.5f );
		if( m_pWaitingPlayersPopup == null ) {
			m_pWaitingPlayersPopup = PopupInputDialog.ShowMessage(Lokaki.GetText(164), Lokaki.GetText(158));
			MultiplayerScript.Log("Show Waiting Popup!! ");
		}

		yield return new WaitForSeconds( 0.5f );
		
		if(MultiplayerScript)
			StartCoroutine(MultiplayerScript.StartSyncronization());
	}
	
	public void OnNumberClick( PlayerCardBase playerCardBase, PlayerCardNumber number ) {
		
		// While a powerup is in use, a number click goes to the powerup and is not marked on the
		// card.
		if( powerupController.bHasPowerupInUse ) {
			powerupController.m_PowerupInUse.DoAction( playerCardBase, number );
		}
		else {
			if( playerCardBase.ProcessInput( number ) ) {
				// if card has enough numbers for bingo and not showing
				UpdateBingoButtonState(playerCardBase);
			}
		}
	}
	
	public void UpdateBingoButtonState() {
		if( playerCardController.m_CurrentCardSet != null ) {
			UpdateBingoButtonState( playerCardController.m_CurrentCardSet.m_Card );
		}
	}
	
	/// <summary>
	/// Returns early while the button is already showing. HasBingo returns -1 when the card has no
	/// bingo for the current mode.
	/// </summary>
	public void UpdateBingoButtonState( PlayerCardBase playerCardBase ) {
		if( BingoButton.gameObject.active ) {
			return;
		}
		
		int result = BingoChecker.HasBingo(playerCardBase.m_BallGroupData.m_vBallData, m_CurrentBingoMode);
		
		// if card has enough numbers for bingo and not showing
		if( playerCardBase != null && result != -1 ) {
			
			// In Sequence mode the bingo is called by itself after 0.5 s; in FullCard mode the
			// player has to press the button.
			if( m_CurrentBingoMode == BingoChecker.BINGO_MODE.Sequence ) 
				Invoke("CallBingo", 0.5f);
			else SetBingoEnabled(true);
			
			m_pCardWithBingo = playerCardBase;
		}
		else {
			SetBingoEnabled(false);
		}
	}

	public void SetBingoEnabled(bool bEnable) {
		if( bEnable ) {
			BingoButton.gameObject.active = true;
			ClbSound.Play( BingoAudioList.m_Instance.m_BingoAvailable, SOUND_GROUP.BINGO );
			ApplicationCallback.DoVibration();
			GeneralTest.GetSelf().OnBingoEnabled();
		}
		else {
			BingoButton.gameObject.active = false;
		}
	}
	
	protected void OnExitClick() {
		Log("m_pWaitingPlayersPopup == null? "+(m_pWaitingPlayersPopup==null));
		// With no waiting popup, a click that closes open popups does only that, and a closed
		// quit/stay popup leads to a timer reset after 0.5 s; otherwise the exit is confirmed
		// through a Yes/Cancel dialog.
		if( m_pWaitingPlayersPopup == null && PopupController.CloseAllPopups() ) { 
			if ( m_pQuitStayPopup ) {
				Invoke("ResetTimer", 0.5f);
			}
		}
		else {
			PopupInputDialog.ShowYesCancel( m_sConfirmExitText, OnConfirmExit );
		}
	}
	
	/// <summary>
	/// Leaves the room and ends the round locally: it gives up the token, marks the room as Ending,
	/// goes back to the room panel, and counts the round and the time played.
	/// </summary>
	public void OnConfirmExit()
	{
		Log("GamePlayMenu:OnConfirmExit");
		// Pending money is given back only if the player left while still waiting for the server.
		if(GamePlayMenu.GetInstance().m_pGameFlow.GetState() == StateFlow_e.ST_WAITING_SERVER)
		{
			Player.m_data.RestorePendingMoney ();
		}
		AchievementManager.GetSelf().OnLostBingo();
		LordaRioFacade.LeaveRoom();
		Player.m_data.Token = false;
		MultiplayerScript.OnConfirmExit();
		
		m_pQuitStayPopup = null;
		
		GetRoomData().roomState = GameRoomItemData.ROOM_STATE.Ending;
		gameRoom.OpenPanel();
		SetCardsModuleVisible( false, true );
		PopupController.CloseAllPopups();
		StopAllCoroutines();
		LoadingScreen.Close();
		
		Player.m_data.AddRoundsPlayed(1);
		
		if( m_fGameStartedTime != -1f ) {
			// Time is added in whole minutes: 150.7 s becomes 150 after the cast, and 150/60 gives
			// 2.
			Player.m_data.AddTimePlayed( (int)(Time.realtimeSinceStartup - m_fGameStartedTime)/60 );
		}
		m_fGameStartedTime = -1f;
	}
	
	public int GetCurrentBall() {
		return ballDrawingUpdater.GetCurrentBall();
	}
	
	public void OnReceiveBallIndexFromServer(int iIndex) {
		ballDrawingUpdater.SpeedDrawTo(iIndex);
	}
	
	/// <summary>
	/// Shows and voices the ball, then lets the card switcher check the cards. Only the token
	/// holder stores the current ball index in a room cookie and sends it to the others.
	/// </summary>
	public void OnDrawBall ( int iNumber ) {
		ballDrawingController.DrawBall( iNumber );
		bingoSoundController.PlayNumberSound( iNumber );
		m_pBingoCardSwitcher.StartCheckCard();
		if(Player.m_data.Token)
		{
			RoomCookieManager.SetCookie(Defs.GAME_ROOM_GAME_BALL_INDEX, GetCurrentBall().ToString(), true);
			MultiplayerScript.SendCurrentBallMessage();
		}
	}
	
	public void ShowRestartCountDownDialog() {
		if( m_pWaitingPlayersPopup != null ) {
			LordaRioFacade.LogPopup("Close waiting playuer");
			m_pWaitingPlayersPopup.ClosePanel();
			m_pWaitingPlayersPopup = null;
		}
		
		string sRestartMessage = Lokaki.GetText(160);
		string sCancelExitButtonText = Lokaki.GetText(161);
		string sContinueButtonText = Lokaki.GetText(162);
		Color highlightColor = Defs.POPUP_HIGHLIGHT_COLOR;
		
		// Continue calls ResetTimer and cancel calls OnConfirmExit; if nobody answers, ResetTimer
		// runs by itself after 10 s.
		m_pQuitStayPopup = PopupInputDialog.ShowPopupDialog(PopupInputDialog.INPUT_TYPE.YesCancel, "", sRestartMessage, ResetTimer, OnConfirmExit, sContinueButtonText, sCancelExitButtonText);
		PopupInputDialog.HighlightOccurrences(m_pQuitStayPopup, highlightColor, new string[]{ sCancelExitButtonText, sContinueButtonText });
		
		Invoke("ResetTimer", 10f);
	}
	
	public void OnReadyToStart()
	{
		StartGame();
	}
	
	/// <summary>
	/// If the countdown has already run out, ResetTimer also closes popups and broadcasts;
	/// otherwise only the local remaining time is set back to the full countdown.
	/// </summary>
	public void ContinueCountdown() {
		if ( prepareGame.GetRemainingTime() <= 0 )
			ResetTimer();
		else 
			prepareGame.SetRemainingTime(Defs.COUNT_DOWN_TIME);
	}
	
	/// <summary>
	/// Works like ResetTimer with the shorter minimum buy time, but it does not cancel a pending
	/// ResetTimer invoke.
	/// </summary>
	public void ResetTimerWithMinTime() {
		if(Player.m_data.Token)
		{
			prepareGame.SetRemainingTime(Defs.MIN_TIME_TO_USER_BUY);
			MultiplayerScript.SendTokenNotificationMessage();
			MultiplayerScript.SendTimeRemainingMessage(GameMultiplayerScript.COUNTDOWN_SET_EVERYBODY);
		}
		m_pQuitStayPopup = null;
		PopupController.CloseAllPopups();
	}
	
	public void ResetTimer() {
		// Cancels the 10 s auto reset, so a button press and the timer don't both run it.
		CancelInvoke("ResetTimer");
		if(Player.m_data.Token)
		{
			prepareGame.SetRemainingTime(Defs.COUNT_DOWN_TIME);
			MultiplayerScript.SendTokenNotificationMessage();
			MultiplayerScript.SendTimeRemainingMessage(GameMultiplayerScript.COUNTDOWN_SET_EVERYBODY);
		}
		m_pQuitStayPopup = null;
		PopupController.CloseAllPopups();
	}
	
	/// <summary>
	/// Goes back from starting the game to counting down, closes both popups, and gets the
	/// countdown again, from the server or by sending it.
	/// </summary>
	public void CancelGameStart() {
		StopCoroutine("WaitingOtherPlayers");
		if( m_pWaitingPlayersPopup != null ) {
			LordaRioFacade.LogPopup("Close waiging player");
			m_pWaitingPlayersPopup.ClosePanel();
			m_pWaitingPlayersPopup = null;
		}
		if( m_pQuitStayPopup != null ) {
			LordaRioFacade.LogPopup("Close quit/stay");
			m_pQuitStayPopup.ClosePanel();
			m_pQuitStayPopup = null;
		}
		
		GetRoomData().roomState = GameRoomItemData.ROOM_STATE.CountingDown;
		if(!Player.m_data.Token)
			MultiplayerScript.SendRequestTimeRemainingMessage();
		else
		{
			prepareGame.SetRemainingTime(Defs.COUNT_DOWN_TIME);
			MultiplayerScript.SendTimeRemainingMessage(GameMultiplayerScript.COUNTDOWN_SET_EVERYBODY);
		}
	}
	
	public void StartGame() {
		// The waiting coroutine is stopped by name, which matches the string form used in
		// StartSyncronization.
		StopCoroutine("WaitingOtherPlayers");
		if( m_pWaitingPlayersPopup != null ) {
			LordaRioFacade.LogPopup("Close waiting players");
			m_pWaitingPlayersPopup.ClosePanel();
			m_pWaitingPlayersPopup = null;
		}
		
		// Sets the room to StartingGame; the staged start then runs in PrepareToStart.
		GetRoomData().roomState = GameRoomItemData.ROOM_STATE.StartingGame;
		StartCoroutine( PrepareToStart() );
	}
	
	public void StartSyncronization() {
		MultiplayerScript.Log("StartSyncronization from GamePlayMenu ");
		StartCoroutine("WaitingOtherPlayers");
	}
	
	public void OnFinishSyncronization()
	{
		m_pGameFlow.OnFinishSyncronization();
	}
	
	public bool ArePlayersReady() {
		return opponentsController.IsAllOpponentsReady();
	}
	
	public void CallBingoToWin() {
		StopCoroutine("WaitingOtherPlayers");
		if( m_pWaitingPlayersPopup != null ) {
			LordaRioFacade.LogPopup("Close waiting players");
			m_pWaitingPlayersPopup.ClosePanel();
			m_pWaitingPlayersPopup = null;
		}
		PlayerBingo();
	}
	/// <summary>
	/// In Sequence mode the card stored in m_pCardWithBingo is checked again when the call runs,
	/// since it runs 0.5 s after detection; FullCard calls the player's bingo directly.
	/// </summary>
	public void CallBingo() {
		PlayerCardBase pCardWithBingo = m_pCardWithBingo;
		if( m_CurrentBingoMode == BingoChecker.BINGO_MODE.Sequence ) {
			int iBingoDetectedNumber = BingoChecker.HasBingo(pCardWithBingo.m_BallGroupData.m_vBallData, m_CurrentBingoMode);
			if( iBingoDetectedNumber != -1 )
				OnFirstBingo(Player.m_data.iPlayerId );
		}
		else if( m_CurrentBingoMode == BingoChecker.BINGO_MODE.FullCard ) {
			PlayerBingo();
		}
	}
	
	public bool BallHasDrawn(int iNumber) {
		return ballDrawingController.BallHasDrawn(iNumber);
	}
	
	public void OnFirstBingo( int iPlayerID ) {
		OnFirstBingo( iPlayerID, true );
	}
	
	/// <summary>
	/// bNotify is false when the bingo came from another client, so the message is not sent back.
	/// </summary>
	public void OnFirstBingo( int iPlayerID, bool bNotify ) {
		if( MultiplayerScript && bNotify ) {
			MultiplayerScript.SendBingoMessage(m_CurrentBingoMode);
		}
		m_BingoLineHandler.OnFirstBingo( iPlayerID );
	}
	
	public void PlayerBingo() {
		m_iLastWinnerId = Player.m_data.iPlayerId;
		OnBingoCalled(Player.m_data.iPlayerId);
		ApplicationCallback.DoVibration();
	}
	
	public void OnBingoCalled( int winnerId ) {
		OnBingoCalled( winnerId, true );
	}
	
	/// <summary>
	/// When sent locally, a FullCard call that was not made through the button, in a room with
	/// enough players holding cards, becomes a Sequence first bingo and returns early. Any other
	/// call is sent and counted in the stats. Then the drawing stops, and the summary is prepared
	/// only when AddNewWinner returns 0.
	/// </summary>
	public void OnBingoCalled( int winnerId, bool bNotify ) {
		if( MultiplayerScript && bNotify ) {
			if( m_CurrentBingoMode == BingoChecker.BINGO_MODE.FullCard && !BingoButton.gameObject.active  && GetRoomData().HasEnoughPlayerWithCard() ) {
				m_CurrentBingoMode = BingoChecker.BINGO_MODE.Sequence;
				OnFirstBingo(Player.m_data.iPlayerId);
				return;
			}
			MultiplayerScript.SendBingoMessage(m_CurrentBingoMode);
			Player.m_data.AddBingoWon(1);
			Player.m_data.AddRoundsPlayed(1);
			
			if( m_fGameStartedTime != -1f ) {
				Player.m_data.AddTimePlayed( (int)(Time.realtimeSinceStartup - m_fGameStartedTime)/60 );
			}
			m_fGameStartedTime = -1f;
		}
		
		m_pGameFlow.OnBingo();
		int iWinnerViewIndex = BingoGameUtility.GetPlayerViewIndexByPlayerId( winnerId );
		
		PopupController.CloseAllPopups();
		
		ballDrawingUpdater.StopDrawing();
		
		// If your add new BINGO result is first time, wait bingo animation
		if( Summary.AddNewWinner(opponentsController.m_vOpponents[iWinnerViewIndex].m_PlayerData) == 0 )
			StartCoroutine( PrepareSummary(5f) );
	}

	/// <summary>
	/// Shows a winner or loser message for fWaitTime seconds. Only the token holder then sends the
	/// bingo finish and polls up to 10 times, one second apart, for every user to check. It sends
	/// the summary whether or not they all checked.
	/// </summary>
	protected IEnumerator PrepareSummary(float fWaitTime) {
		m_pGameFlow.SetState(StateFlow_e.ST_SYNCRONIZING_BINGO);
		string Message = string.Empty;
		
		ClbSound.Play( BingoAudioList.m_Instance.m_BingoLineWinner, SOUND_GROUP.BINGO );
		
		if(m_iLastWinnerId == Player.m_data.iPlayerId)
		{
			if(GetRoomData().HasEnoughPlayerWithCard())
				Message = Lokaki.GetText(181);
			else
				Message = Lokaki.GetText(184);
		}
		else
		{
			Message = Lokaki.GetText(182);
		}
		LoadingScreen.Show(Message, false);
		yield return new WaitForSeconds( fWaitTime );
		
		if( Player.m_data.Token) {
			MultiplayerScript.SendBingoFinishMessage();
			
			int iCount = 0;
			// Each pass checks before waiting, so the summary goes out within about 10 s even if
			// some users never report.
			while(iCount < 10) {
				++iCount;
				if(MultiplayerScript.AllUserHadChecked())
					break;
				yield return new WaitForSeconds(1);
			}
			MultiplayerScript.SendSummaryMessage();
		}
	}
	
	/// <summary>
	/// A client that gets the token during bingo synchronisation runs PrepareSummary again with a 1
	/// s wait, so the summary is still sent.
	/// </summary>
	public void OnTokenChanged()
	{
		m_pGameFlow.OnChangeToken();
		if(Player.m_data.Token)
			if(m_pGameFlow.GetState() == StateFlow_e.ST_SYNCRONIZING_BINGO)
				StartCoroutine( PrepareSummary(1.0f) );		
	}
	
	/// <summary>
	/// Ends synchronisation, hides the cards and waits one frame before closing popups and opening
	/// the summary.
	/// </summary>
	public IEnumerator ShowSummary() {
		LoadingScreen.Close();
		m_pGameFlow.OnSyncronizationFinish();
		SetCardsModuleVisible( false, true );
		yield return null;
		
		PopupController.CloseAllPopups();
		Summary.Open();
	}
	
	/// <summary>
	/// Setting the mode checks the bingo button again right away.
	/// </summary>
	public void SetBingoMode( BingoChecker.BINGO_MODE mode ) {
		m_CurrentBingoMode = mode;
		UpdateBingoButtonState();
	}
	
	public BingoChecker.BINGO_MODE GetBingoMode() {
		return m_CurrentBingoMode;
	}
	
	/// <summary>
	/// Received bingos are handled like local ones with bNotify false: Sequence as a first bingo,
	/// FullCard as a called bingo.
	/// </summary>
	public void OnBingoReceived( int winnerId, BingoChecker.BINGO_MODE eBingoMode ) {
		m_iLastWinnerId = winnerId;
		if( eBingoMode == BingoChecker.BINGO_MODE.Sequence ) {
			OnFirstBingo(winnerId, false);
		}
		else if( eBingoMode == BingoChecker.BINGO_MODE.FullCard ) {
			OnBingoCalled(winnerId, false);
		}
	}
	
	public void OnBallListReceived( int[] ballList ) {
		ballDrawingUpdater.SetBallsToDraw( ballList );
	}
	
	public void OnMoneyChange ( int iCurrentMoney, int iBeforeChange ) {
		// Animates the difference: money going from 500 to 350 animates -150, then the label shows
		// 350.
		BingoGameUtility.AnimateMoneyChange( moneyController.m_LabelMyMoney, iCurrentMoney - iBeforeChange );
		moneyController.SetPlayerMoneyInfo(iCurrentMoney);
	}
	
	/// <summary>
	/// Returns at once for a negative room id. Each listed player not yet in the room goes to the
	/// connector's join callback, 0.2 s apart, and null entries are skipped. If this client is then
	/// the only active player and holds no token, it checks for the token and, once it has it,
	/// starts the countdown.
	/// </summary>
	public IEnumerator OnRoomInfoReceived(JsonObjectHelper jHelper) {
		int iRoomId = jHelper.GetInt("roomId");
		if(iRoomId < 0) yield break;

		UserHandleCallback call = GameObject.Find("Connector").GetComponentInChildren<UserHandleCallback>();
		
		ArrayList jsonList = jHelper.ToArray("data");
		for(int i = 0; i < jsonList.Count; ++i)
		{
			if(jsonList[i] == null)
				continue;
			GameRoomPlayerData player = GameRoomPlayerData.CreatePlayer(jsonList[i]);
			if(!GetRoomData().HasPlayer(player))
			{
				call.OnUserJoinRoom(player);
				yield return new WaitForSeconds(0.2f);
			}
		}
		if(GetRoomData().GetActivePlayerAmount() == 1 && !Player.m_data.Token)
		{
			MultiplayerScript.CheckToken();
			if(Player.m_data.Token)
			{
				StartCountDown(Defs.COUNT_DOWN_TIME);
			}
		}
	}
	
	/// <summary>
	/// Input stays disabled from here until OnGameStarted. It waits an extra 0.5 s only when popups
	/// were closed, then shows the game modules and starts the game 3 s later.
	/// </summary>
	protected IEnumerator PrepareToStart() {
		BingoUIBase.guiController.DisableInput();
		if( PopupController.CloseAllPopups() ) {
			yield return new WaitForSeconds( 0.5f );
		}
		
		PlayerMoneySaver.ReleaseSavedMoney();
		prepareGame.Hide(true);
		
		yield return new WaitForSeconds( 0.6f );
		
		SetGameStartedModulesVisible( true );
		
		yield return new WaitForSeconds( 3.0f );
		
		OnGameStarted();
	}
	
	protected void OnGameStarted() {
		GetRoomData().roomState = GameRoomItemData.ROOM_STATE.Playing;
		
		ballDrawingUpdater.StartDrawing();
		
		BingoUIBase.guiController.EnableInput();
		
		opponentsController.UpdateAllButtons();
		
		// The start time taken here is what OnConfirmExit and OnBingoCalled use for time played.
		m_fGameStartedTime = Time.realtimeSinceStartup;
		AchievementManager.GetSelf().CheckCommitedPlayerAchievement();
	}
	
	protected void SetGameStartedModulesVisible( bool bVisible ) {
		SetBingoModuleVisible(bVisible);
		SetCardsModuleVisible(bVisible);
		UpdateAvailableCards();
	}	
	
	
	protected void SetBingoModuleVisible( bool bVisible ) {
		if( bVisible ) {
			m_GameBallDrawingModule.SetActiveRecursively(true);
			// Slides the drawing module down from y 1.75 to its place over 0.5 s, and hides the
			// bingo button for the new round.
			AnimatePosition.Do(m_GameBallDrawingModule, EZAnimation.ANIM_MODE.FromTo, new Vector3(0, 1.75f), Vector3.zero, EZAnimation.cubicOut, 0.5f, 0f, null, null);
			SetBingoEnabled(false);
			ballDrawingController.DeactiveSamples();
		}
		else {
			m_GameBallDrawingModule.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// bOnlyActive only switches the module on or off. When shown with no enabled cards, the
	/// current card index is set to -1 instead of playing the card animation; when hidden, the
	/// scale is reset and prepareGame is shown.
	/// </summary>
	protected void SetCardsModuleVisible( bool bVisible, bool bOnlyActive ) {
		if( m_GameCardsModule.gameObject.active != bVisible )
			m_GameCardsModule.SetActiveRecursively( bVisible );
		if(bOnlyActive)
			return;
		
		if( bVisible ) {
			int iCardAmount = playerCardController.GetEnabledCardAmount();
			int iLastCardIndex = iCardAmount-1;
			if( iLastCardIndex >= 0 ) {
				playerCardController.PrepareCardsAnimation();
			}
			else {
				playerCardController.SetCurrentCardIndex(-1, false);
			}
		}
		else {
			m_GameCardsModule.transform.localScale = Vector3.one;
			prepareGame.Show();
		}
	}
	protected void SetCardsModuleVisible( bool bVisible ) {
		SetCardsModuleVisible(bVisible, false);
	}
	protected void UpdateAvailableCards() {
		playerCardController.UpdateCardsVisibility();
	}
	
	public bool IsEnabled() {
		return base.gameObject.active;
	}
	
	public void OnUserJoin(GameRoomPlayerData user)
	{
		// An open quit/stay popup is closed by ResetTimer, which also restarts the countdown when
		// this client holds the token.
		if(m_pQuitStayPopup != null)
		{
			ResetTimer();
		}
		GetRoomData().AddPlayer(user);
		if(!Player.m_data.Token)
		{
			Log("Testando trocar o estado pra waiting server...");
			// A client without the token in ST_NONE starts waiting for the server: the pending
			// token notification is cancelled and a token check is scheduled m_fTimeToCheckToken +
			// 1 seconds later.
			if(m_pGameFlow.GetState() == StateFlow_e.ST_NONE)
			{
				Log("trocou... tá feliz??");
				m_pGameFlow.SetState(StateFlow_e.ST_WAITING_SERVER);
				MultiplayerScript.CancelInvoke("SendTokenNotificationMessage");
				MultiplayerScript.Invoke("UpdateTokenChecker", MultiplayerScript.m_fTimeToCheckToken + 1);
			}
		}
	}
	
	public void OnUserLeft(GameRoomPlayerData user)
	{
		GetRoomData().RemovePlayer(user);
	}
	
	public void OnTokenMessageReceived(int iState)
	{
		// The integer from the message is cast straight to StateFlow_e.
		StateFlow_e flowState = (StateFlow_e)iState;
		switch(flowState)
		{
		case StateFlow_e.ST_GAMERUNNING:
		case StateFlow_e.ST_SYNCRONIZING_BINGO:
			// If the server reports a running game or bingo synchronisation while this client
			// still waits for the server, the client leaves through OnConfirmExit.
			if(m_pGameFlow.GetState() == StateFlow_e.ST_WAITING_SERVER)
			{
				Log("kick myself because of different state received fron server!!");
				OnConfirmExit();
			}
			break;
		default:
			Log("OnTokenMessageReceived: "+flowState);
			break;
		}
	}
}
