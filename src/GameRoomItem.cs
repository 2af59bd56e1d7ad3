using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Lobby entry for one game room. It keeps the room data, builds the seat views once and turns the
/// room state into label text.
/// </summary>
public class GameRoomItem : BingoUIBase
{
	public GameRoomPlayer PlayerSample;
	[HideInInspector]
	public GameRoomPlayer[] m_vPlayersView = new GameRoomPlayer[Defs.MAX_PLAYER];
	public UIScrollList PlayerListComponent;
	public UIButton m_EnterRoomButton;
	
	public GameRoomItemData m_data = new GameRoomItemData();
	public GameRoom gameRoom;
	
	public bool m_bUpdated = false;
	const float fInterval = 0.3f;
	const int iInvalidRoomId = Defs.NEW_ROOM_ID;

	//Labels
	public SpriteText RoomNameLabel;
    public SpriteText BuyInLabel;
    public SpriteText CurrentState;
	public SpriteText m_PlayersCount;
	public UIContainer m_PotContainer;
	
	protected bool m_bCreated = false;

	public PopupConfirmBuyIn popupConfirmBuyIn;
	
	static string m_sRoomNameLabelText;
	static string m_sPlayingStateText;
	static string m_sWaitingStateText;
	static string m_sWaitingFullStateText;
	static string m_sCountingDownText;
	static string m_sPlayersCountText;
	
	/// <summary>
	/// The templates are static and shared by every item. GetRoomName reads them, so InitLabels
	/// must have run before a name is built.
	/// </summary>
	public override void InitLabels()
	{
		base.InitLabels();
		m_sRoomNameLabelText = Lokaki.GetText(31);
		m_sPlayingStateText = Lokaki.GetText(33);
		m_sWaitingStateText = Lokaki.GetText(163).Replace("\n", " ");
		m_sWaitingFullStateText = Lokaki.GetText(85);
		m_sCountingDownText = Lokaki.GetText(153);
		m_sPlayersCountText = Lokaki.GetText(154);
	}
	
	protected void OnEnable()
	{
		// Skipped during about the first second after a level load. Later, re-enabling the item
		// restarts the countdown if time remains.
		if (Time.timeSinceLevelLoad > 1) StartUpdating();
	}
	
    public void CreateViews()
	{
		// Later calls only hide every seat. The views and the click delegate are created just
		// once, so the handler is never added twice.
		if (m_bCreated)
        {
			for (int iCont = 0; iCont < Defs.MAX_PLAYER; ++iCont) m_vPlayersView[iCont].SetActive(false);
			return;
		}
	
		m_bCreated = true;


        m_EnterRoomButton.AddInputDelegate(OnClick);

        //Creates Views
		float fXOffset = PlayerSample.m_InactiveObject.GetComponent<UIButton>().GetSize().x;
		fXOffset += fInterval;
		
		for (int iCont = 0; iCont < Defs.MAX_PLAYER; ++iCont)
        {
			//Create Player Item
			GameRoomPlayer newPlayerView = (GameRoomPlayer) Instantiate(PlayerSample);

            //Setup parent
            newPlayerView.transform.parent = gameObject.transform;

            //Setup position
            Vector3 Pos = new Vector3();

            // With a spacing of 1.3 the first seat sits at -3.25 and each next one 1.3 further
            // right.
            Pos.x = fXOffset * iCont - (1 * 5 * fXOffset / 2); //here to center.

            newPlayerView.transform.localPosition = Pos;

            newPlayerView.SetActive(false);
			m_vPlayersView[iCont] = newPlayerView;
			m_vPlayersView[iCont].m_pContainer = gameObject.GetComponent<UIListItemContainer>();
		}
	}
	
	public void UpdateName()
	{
		string aux = GetRoomName(m_data);
		RoomNameLabel.Text = aux.ToUpper();
	}
    /// <summary>
    /// Fills "&lt;type&gt;" and "&lt;number&gt;" in the shared template. The placeholder room id
    /// leaves the number empty.
    /// </summary>
    public static string GetRoomName(GameRoomItemData data)
    {
        string aux = m_sRoomNameLabelText;
        aux = aux.Replace("<type>", GameRoom.GetLevelName(data.iType));
        if (data.m_iRoomNumberId == iInvalidRoomId)
        {
            aux = aux.Replace("<number>", string.Empty);
        }
        else
        {
            aux = aux.Replace("<number>", data.m_iRoomNumberId.ToString());
        }
        return (aux);
    }
	
	public void UpdateBuyIn()
	{
		int pot = m_data.GetCurrentPot();
		BuyInLabel.Text = UtilityScript.DecimalFormat(pot);
		
		//The F within the label must be updated as well.
		m_PotContainer.UpdatePosition();
	}
	
	public void UpdateState()
	{
		string aux = string.Empty;
		StopAllCoroutines();	// the countdown timer runs only while counting down (StartUpdating)
		if (m_data.roomState == GameRoomItemData.ROOM_STATE.Playing)
        {
			// "<balls>" takes the last ball index received and "<total>" the number of balls in a
			// draw.
			aux = m_sPlayingStateText.Replace("<balls>", m_iDrawBallIndex.ToString()).Replace("<total>", Defs.MAX_DRAWN_BALLS.ToString());

			//Stop timer coroutine
			StopAllCoroutines();
			m_bCountdownStarted = false;
		}
        else if (m_data.roomState == GameRoomItemData.ROOM_STATE.CountingDown)
        {
			// Keeps the label's current text; the timer coroutine writes the remaining time into
			// it.
			StartUpdating();
			aux = CurrentState.Text;
		}
        else if (m_data.IsFull())
        {
			aux = m_sWaitingFullStateText;
		}
        else if (m_data.m_iRoomNumberId == iInvalidRoomId)
        {
            //Is not initialized.
            aux = string.Empty;
        }
        else if (m_data.roomState == GameRoomItemData.ROOM_STATE.Ending)
        {
            aux = string.Empty;
        }
        else
        {
			//Is not PLAYING, nor COUNTING DOWN, nor ENDING. can be WAIT
			aux = m_sWaitingStateText;
		}

        //Update the text on screens.
        CurrentState.Text = aux;
	}

    public void UpdateUsers()
    {
        // Only rooms with a real id send a request; nothing on screen changes in this method.
        if (m_data.m_iRoomNumberId != iInvalidRoomId)
        {
            LordaRioFacade.RequestRoomInfo(m_data.m_iRoomNumberId);
        }
    }

	public void UpdatePlayers()
    {
		int iAmount = m_data.GetActivePlayerAmount();
		m_PlayersCount.Text = m_sPlayersCountText.Replace("<Players>", iAmount.ToString()).Replace("<TotalPlayers>", Defs.MAX_PLAYER.ToString());
	}
	
	public void UpdateRoomData()
	{
		//Packet
        if (m_data.m_iRoomNumberId != iInvalidRoomId)
		{
            LordaRioFacade.UpdateGameRoomCookieData(m_data.m_iRoomNumberId);
		}
	}
	
	public void UpdateAllInfo()
	{
		UtilityScript.LogInfo("UpdateAllInfo");
		UpdateName();
		UpdateBuyIn();
		UpdateState();
		UpdateUsers();
		UpdatePlayers();
		UpdateRoomData();
	}
	
	//Only usefull when is Full
	public void UpdateBasicData()
	{
		UpdateUsers();
		UpdatePlayers();
		UpdateRoomData();
	}

	//Assign the player to the player position (if it is not set, the model is replaced by a "busy" model)
	public void SetPlayer(int iPosition, GameRoomPlayerData newPlayer)
	{
		//Store data:
		m_data.vPlayers[iPosition] = newPlayer;
		
		//Update
		m_vPlayersView[iPosition].SetPlayerData(newPlayer);
	}
	
	protected void OnClick(ref POINTER_INFO ptr)
	{
		// Only a tap lasting between 0.025 and 0.75 seconds opens the room, so drags and long
		// presses do nothing.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && ptr.timeSinceTap > 0.025f && ptr.timeSinceTap < 0.750f)
		{
			gameRoom.OnClickRoomItem(m_data);
		}
	}
	
	//
	// TIMERS _________________________________________________________________________________________
	protected void StartUpdating()
	{
		// Coroutines cannot be started on an inactive object, hence the check.
		if (gameObject.active)
		{
			StopAllCoroutines();
			//Start timer
			if (m_data.iRemainingTimeToStart > 0) StartCoroutine(UpdateTimer());
		}
	}
	
	//This value gives us information about the count down timer. It resets it if it differs from the current one by more than 8 seconds.
	//Otherwise it will be ignored.
	public void ReStartUpdatetime(int iValue)
	{
		// Example: local 30 against server 40 differ by 10, so the timer is reset to 40. A server
		// value of 35 is ignored unless the label shows the waiting text.
		if (Mathf.Abs(m_data.iRemainingTimeToStart - iValue) > 8 ||  //If the current time is different by more than 8 seconds from the value from server. It must be re-syncronized.
			CurrentState.Text == m_sWaitingStateText)										 //Or if it is Waitting player for this room (this needs to be updated because the count down timer)
		{
			//Reset
			m_data.iRemainingTimeToStart = iValue;
			
			//Start Up
			StopCoroutine("UpdateTimer");
			if (m_data.iRemainingTimeToStart > 0) StartCoroutine(UpdateTimer());
		}
	}
	
	protected string GetCountDowntime(int iRemainingTime)
	{
		// Example: 125 seconds gives "2:05". Minutes are not capped at 59, so 3700 gives "61:40".
		TimeSpan remainingSpan = new TimeSpan(0, 0, iRemainingTime);
		string sReturn = string.Format("{0}:{1:00}", Math.Floor(remainingSpan.TotalMinutes), remainingSpan.Seconds );
		
		return sReturn;
	}
	
	public void UpdateRemainingTime()
	{
		CurrentState.Text = GetCountDowntime(m_data.iRemainingTimeToStart);
	}
	
	protected IEnumerator UpdateTimer()
	{
		if (m_data.iRemainingTimeToStart <= 0)
        {
			yield return null;
			
		}
		m_bCountdownStarted = true;

		// Runs until UpdateState or StartUpdating stops it. It redraws about every 0.9 seconds and
		// never lowers the remaining time itself.
		while (true)
        {
            UpdateRemainingTime();
            yield return new WaitForSeconds(0.9f);
		}
	}
	
	public int m_iDrawBallIndex = 0;				//Marks the current ball for the draw. (updated from server)
	public bool m_bCountdownStarted = false;		//Controls the Count Down start. If it was started the word is not changed.
}
