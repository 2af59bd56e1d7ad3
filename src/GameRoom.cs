#define GENERALTEST_ENABLED

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameRoom: BingoMenuBase
{
	const int m_iRoomLevelLabelsStartId     = 26;
	const int MAX_PLAYERS_IN_ROOM			= 6;

    public UIScrollList RoomList;
	public GameRoomItem RoomItemSample;
	public WaitingRoom waitingRoom;
	public GameRoomItemData m_ClickedGameRoom;
	public SpriteText LabelMoneyInfo;
	public UIPanelTab[ ] m_ButtonPanelTab;
	public SpawnPool m_RoomViewsPool;
	
	[SerializeField]
	protected GameObject m_LoadingPanel;
	private bool m_bQuiting = false;
	public bool m_bWaitingPlayerEnter = false;
	public bool m_bWaitingPlayerEnter_asUser = false;
	public bool m_bUpdatePlayerRoom = false;
	public List<GameRoomItem> RoomItemList = new List<GameRoomItem> ();
	string m_sMoneyText;
	
	[HideInInspector]	
	public Defs.ROOM_LEVEL CurrentLevel = Defs.ROOM_LEVEL.None;

	protected bool m_bPlayNowStatus = false;
	public bool PlayNowStatus
	{
		get{
			return m_bPlayNowStatus;
		}
		set{
			m_bPlayNowStatus = value;
		}
	}

	public void Log(string msg){
		Defs.Log ("[" + name + "] " + msg);
	}

	#region overrides

	public override void InitLabels()
	{
		base.InitLabels();
		m_sMoneyText = Lokaki.GetText(25);
	}
	
	// Use this for initialization
	protected void Awake()
	{
		m_RoomViewsPool.m_PreloadAmount = 1;
	}
	
	protected override void Start()
	{
		base.Start();
		RoomList.m_bAutoScroll = false;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		ClearRoomList();
		m_bQuiting = false;
	}

	public void RefreshMoney()
	{
		if( Player.m_data != null )
		{
			LabelMoneyInfo.Text = m_sMoneyText.Replace("<money>", UtilityScript.CurrencyFormat(Player.m_data.iMoney)).ToUpper(); 
		}
	}

	protected override void OnWake()
	{
		base.OnWake();

		RefreshMoney();

		m_RoomViewsPool.ClearExcess(true);
		ImageToDownload.GetLoadingObjPool().ClearExcess(true);
		
		UpdateTabView();
	}
	
	protected override void AfterEnable( UIPanelBase panel, EZTransition trans )
	{
		base.AfterEnable(panel, trans);

		if( PlayNowStatus )
		{
			OnStartProcessingPlayNow();
		}else{
			Invoke("RetrieveRooms", 0);
		}

		LordaRioFacade.LeaveRoom();

		Invoke("RefreshMoney", 2.0f);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		ClearRoomList();
		m_bUpdatePlayerRoom = false;
	}

	public void OnRoomListRequestError( string ErrorMsg )
	{
		LoadingScreen.Close ();

		if (CheatSystem.pSelf != null && CheatSystem.pSelf.EnableDebug) 
		{
			PopupInputDialog.ShowConfirm (ErrorMsg);
		}
	}

	public void RetrieveRooms(Defs.ROOM_LEVEL level)
	{	
		if (level == Defs.ROOM_LEVEL.None)
		{
			level = Defs.ROOM_LEVEL.Newbie;
		}
		
		CurrentLevel = level;
		UpdateTabView();
		ClearRoomList();
		Log("RetrieveRooms(" + CurrentLevel + ")");
		
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			LoadingScreen.Show(Lokaki.GetText(167));

			RoomHandleCallback connector = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
			if(connector != null) connector.StartRoomUpdate (true);
		}
	}
	
	public void OnStartProcessingPlayNow()
	{
		PNListIndex = -1;
		PNJsonList = null;

		CurrentLevel = Defs.ROOM_LEVEL.Newbie;
		
		UIBtnChangePanel b = GameObject.Find("GUI Camera/Menu System/Game Room/back button").GetComponentInChildren<UIBtnChangePanel> ();
		if (b != null)
			b.SetControlState (UIButton.CONTROL_STATE.DISABLED);

		UIBtnChangePanel c = GameObject.Find("GUI Camera/Menu System/Game Room/create room button").GetComponentInChildren<UIBtnChangePanel> ();
		if (c != null)
			c.SetControlState (UIButton.CONTROL_STATE.DISABLED);
		
		UIBtnChangePanel m = GameObject.Find("GUI Camera/Menu System/Game Room/Money Info Bar/getr more").GetComponentInChildren<UIBtnChangePanel> ();
		if (m != null)
			m.SetControlState (UIButton.CONTROL_STATE.DISABLED);

		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
		{
			LordaRioFacade.RequestRoomList();
		}

		SetListContentVisible( false );

		LoadingScreen.Show(Lokaki.GetText(177));
		
		TimeoutSystem.StartTimeout(CheckPlayNowTimeOut, CheckPlayNowTimeOut);
	}

	public void OnStopProcessingPlayNow()
	{
		PlayNowStatus = false;

		UIBtnChangePanel b = GameObject.Find("GUI Camera/Menu System/Game Room/back button").GetComponentInChildren<UIBtnChangePanel> ();
		if (b != null)
			b.SetControlState (UIButton.CONTROL_STATE.NORMAL);

		UIBtnChangePanel c = GameObject.Find("GUI Camera/Menu System/Game Room/create room button").GetComponentInChildren<UIBtnChangePanel> ();
		if (c != null)
			c.SetControlState (UIButton.CONTROL_STATE.NORMAL);
		
		UIBtnChangePanel m = GameObject.Find("GUI Camera/Menu System/Game Room/Money Info Bar/getr more").GetComponentInChildren<UIBtnChangePanel> ();
		if (m != null)
			m.SetControlState (UIButton.CONTROL_STATE.NORMAL);

		LoadingScreen.Close();

		TimeoutSystem.StopTimeout();
	}
	
	public void CheckPlayNowTimeOut()
	{
		if( PlayNowStatus )
		{
			OnStopProcessingPlayNow();
			Invoke("RetrieveRooms", 0.5f);
		}
	}

	protected ArrayList PNJsonList;
	protected int PNListIndex;
	public void OnRoomListUpdate(string sJsonData)
	{
		LordaRioFacade.Log("script", "#### OnRoomListUpdate: " + sJsonData);
		JsonObjectHelper helper	= new JsonObjectHelper(sJsonData);
		if (helper.IsInitialized()) 
		{
			ArrayList jsonList	= helper.ToArray("data");
			PNJsonList = jsonList;
			if (jsonList == null)
			{
				CheckPlayNow(true);
				return;
			}

			CheckNextRoomForPlayNow();
		}else{
			LordaRioFacade.Log("facade", "could not get list of rooms");
			CheckPlayNow(true);
		}
	}

	public void OnGameRoomCookieDownload( int iRoomId, int iKey, string sCookie )
	{
		Log("#### [OnGameRoomCookieDownload] iKey:"+iKey+" iRoomId:"+iRoomId+" sCookie:"+sCookie);
		string[] vCookie = RoomCookieManager.Load( sCookie );

		if(iKey != Defs.GAME_ROOM_MASTER_COOKIE){
			Log("#### [OnGameRoomCookieDownload] skiping");
			return;
		}

		if(sCookie == "null")
		{
			CheckNextRoomForPlayNow();
		}else{
			int iState = 1;
			try{
				iState = int.Parse(vCookie[Defs.GAME_ROOM_GAME_STATUS]);
			}catch{
				iState = 1;
				Log("Error converting cookie to int (Defs.GAME_ROOM_GAME_STATUS)");
			}
			
			GameRoomItemData.ROOM_STATE eState = (GameRoomItemData.ROOM_STATE)iState;
			if(eState == GameRoomItemData.ROOM_STATE.CountingDown)
			{
				OnStopProcessingPlayNow ();
				EnterRoom (new GameRoomItemData (CurrentLevel, iRoomId, GameRoomItemData.ROOM_STATE.CountingDown, Defs.COUNT_DOWN_TIME), true);
			}else{
				CheckNextRoomForPlayNow();
			}
		}
	}

	public void CheckNextRoomForPlayNow()
	{
		if( PNJsonList == null ) return;

		PNListIndex++;

		int iArraySizeToCheck;
		if (PNJsonList.Count > 0 && PNJsonList[PNJsonList.Count-1] == null)
			iArraySizeToCheck = PNJsonList.Count-1;
		else
			iArraySizeToCheck = PNJsonList.Count;

		if(PNListIndex < iArraySizeToCheck)
		{
			if(PNJsonList[PNListIndex] == null)
			{
				CheckNextRoomForPlayNow();
				return;
			}

			JsonObjectHelper jHelper = new JsonObjectHelper(PNJsonList[PNListIndex]);
			if(!jHelper.IsInitialized())
			{
				CheckNextRoomForPlayNow();
				Defs.W("could not create room data");
				return;
			}
			
			if(jHelper.GetBool("isLobby"))
			{
				CheckNextRoomForPlayNow();
				return;
			}
			
			int iGameId = 0;
			try{
				iGameId = jHelper.GetInt("gameSetId");
			}catch{
				CheckNextRoomForPlayNow();
				Defs.W("could not converte gamesetid");
				return;
			}

			Defs.ROOM_LEVEL eLevelRoom = GameIdToLevel(iGameId);
			int iMinMoney = Defs.RoomSetting[(int)eLevelRoom].GetHighestBuyIn();
			Log("buying of room "+jHelper.GetInt("sfId")+" is "+iMinMoney+" myMoney: "+Player.m_data.iMoney+" gameSetId: "+iGameId);
			
			if(jHelper.GetBool("isLobby") || Player.m_data.iMoney < iMinMoney)
			{
				CheckNextRoomForPlayNow();
				return;
			}
			
			int iUserCount = jHelper.GetInt("userCount");
			if(iUserCount > 0 && iUserCount < MAX_PLAYERS_IN_ROOM)
			{
				int iRoomId = jHelper.GetInt("sfId");

				CurrentLevel = eLevelRoom;
				Log("RequestRoomInfo: "+iRoomId);
				LordaRioFacade.UpdateGameRoomCookieData( iRoomId );
				
				TimeoutSystem.StartTimeout(CheckPlayNowTimeOut, CheckPlayNowTimeOut);
			}else{
				CheckNextRoomForPlayNow();
			}
		}else{
			CheckPlayNow(true);
		}
	}

	public void RetrieveRooms()
	{
		RetrieveRooms( CurrentLevel );
	}

	public void UpdateRoomInfo( JsonObjectHelper jHelper )
	{
		int roomId	= jHelper.GetInt("roomId");
		bool bNotFound = false;
		if( roomId < 0 )
		{
			roomId = jHelper.GetInt("requestedId");	
			bNotFound = true;
		}

		for( int i = 0; i < RoomItemList.Count; i++ )
		{
			GameRoomItem roomView = RoomItemList[i];
			if( roomView )
			{
				if( roomView.m_data.m_iRoomNumberId == roomId )
				{					
					if( bNotFound )
					{
						StopCoroutine("UpdatePlayerRoom");
						RoomItemList.Remove( roomView );
						StartCoroutine("UpdatePlayerRoom");
					}else{
						ArrayList jsonList	= jHelper.ToArray("data");

						TempRoomInfo[] roonInfo = new TempRoomInfo[MAX_PLAYERS_IN_ROOM];

						for( int j = 0; j < jsonList.Count; j++ )
						{
							if(jsonList[j] == null)
								continue;
							roonInfo[j] = new TempRoomInfo( j, GameRoomPlayerData.CreatePlayer(jsonList[j]));
						}

						UpdateRoomInfo( i, roonInfo );
					}

					break;
				}
			}else{
				UtilityScript.LogError("Room["+i+"] is null");
			}
		}
	}
	
	protected void UpdateRoomInfo( int i, TempRoomInfo[ ] roomInfo )
	{
		int iCount = 0;
		bool[] arrPlyers = new bool[MAX_PLAYERS_IN_ROOM];
		for( int j = 0; j < MAX_PLAYERS_IN_ROOM; j++ )
		{
			TempRoomInfo playerInfo = roomInfo[j];
			if( playerInfo != null )
			{
				iCount ++;
				arrPlyers[playerInfo.m_iSlot] = true;
			}
		}

		if(iCount < MAX_PLAYERS_IN_ROOM)
		{
			SetRoomItemPlayer( i, 0, null );
			TempRoomInfo superPlayerOld = null;
			int iNpcSlot = -1;
			for( int j = 0; j < MAX_PLAYERS_IN_ROOM; j++ )
			{
				TempRoomInfo playerInfo = roomInfo[j];
				if(playerInfo != null)
				{
					if(playerInfo.m_iSlot != 0)
					{
						SetRoomItemPlayer( i, playerInfo.m_iSlot, playerInfo.m_Player );
					}else{
						superPlayerOld = playerInfo;
					}
				}

				if(!arrPlyers[j])
				{
					if(iNpcSlot == -1) iNpcSlot = j;
					SetRoomItemPlayer( i, j, null );
				}
			}

			if(superPlayerOld != null)
			{
				superPlayerOld.m_iSlot = iNpcSlot;

				SetRoomItemPlayer( i, iNpcSlot, superPlayerOld.m_Player );
			}

		}else{
			for( int j = 0; j < MAX_PLAYERS_IN_ROOM; j++ )
			{
				SetRoomItemPlayer( i, roomInfo[j].m_iSlot, roomInfo[j].m_Player );
			}
		}

		Log("UpdateRoomInfo [i:"+i+"] [count: "+RoomItemList.Count+"]");

		if( i < RoomItemList.Count )
		{
			GameRoomItem roomView = RoomItemList[i];
			roomView.UpdatePlayers();
			roomView.UpdateState();
		}else{
			Log ("index out of range in RoomItemList [count: "+RoomItemList.Count+"]");
		}
	}
	
	public void CheckPlayNowNoArgs()
	{
		CheckPlayNow(false);
	}
	
	public void CheckPlayNow( bool bCreateRoom )
	{
		PlayNowStatus = false;

		UIBtnChangePanel b = GameObject.Find("GUI Camera/Menu System/Game Room/back button").GetComponentInChildren<UIBtnChangePanel> ();
		if (b != null)
			b.SetControlState (UIButton.CONTROL_STATE.NORMAL);

		UIBtnChangePanel c = GameObject.Find("GUI Camera/Menu System/Game Room/create room button").GetComponentInChildren<UIBtnChangePanel> ();
		if (c != null)
			c.SetControlState (UIButton.CONTROL_STATE.NORMAL);

		OnStopProcessingPlayNow();
		if(bCreateRoom)
		{
			NewRoom(Defs.ROOM_LEVEL.Newbie);
		}
	}
	#endregion
	
	#region fill rooms
	public void FillRooms(string sJsonData)
	{		
		// se chamar funcao de fill enquanto ele ta sendo populado mata o processo anterior 	
		
		TimeoutSystem.StopTimeout();
		StopCoroutine("_FillRooms");
		StartCoroutine("_FillRooms", sJsonData);
	}
	
	public GameRoomItem CreateRoomView( int iRoomNumber, Defs.ROOM_LEVEL level)
	{		
		GameRoomItem roomItem = m_RoomViewsPool.Spawn<GameRoomItem>();

		if( roomItem == null )
		{
			Debug.LogWarning("GameRoomItem component missing in pool: "+m_RoomViewsPool.name, m_RoomViewsPool.gameObject);
			return null;
		}
		
		roomItem.CreateViews();
		roomItem.m_data.Reset();
		roomItem.m_data.m_iRoomNumberId = iRoomNumber;
		roomItem.m_data.iType = level;

		try{
			RoomList.AddItem(roomItem.gameObject);
		}catch{
			Defs.W("error trying to create RoomView");
		}
		
		return roomItem;
	}
	
	protected IEnumerator CreateEmptyRooms()
	{
		for( int i = 0; i < 1; i++ )
		{
			yield return null;
			
			GameRoomItem item = CreateRoomView(Defs.NEW_ROOM_ID, CurrentLevel);
			
			if( item == null ) continue;
			
			yield return null;
			RoomItemList.Add( item );
			item.UpdateAllInfo();
			
			TempRoomInfo[ ] roonInfo = new TempRoomInfo[MAX_PLAYERS_IN_ROOM];
			
			for( int j = 0; j < MAX_PLAYERS_IN_ROOM; j++ )
			{
				if(item.m_data.vPlayers[j] != null)
					roonInfo[j] = new TempRoomInfo( j, item.m_data.vPlayers[j] );
				else
					roonInfo[j] = null;
			}
			
			yield return null;
			UpdateRoomInfo( RoomItemList.Count - 1, roonInfo );
		}
	}
	
	protected IEnumerator _FillRooms(string sJsonData)
	{
		if( !MayFillRooms() ) yield break;
		
		SetListContentVisible( false );
		
		yield return null;
		JsonObjectHelper jHelper	= new JsonObjectHelper(sJsonData);
		if (jHelper.IsInitialized()) 
		{
			ArrayList jsonList	= jHelper.ToArray("data");
			if( jsonList == null ){
				OnFillRoomsEnd();
				yield break;
			}
			
			int iArraySize = (jsonList.Count > 0 && jsonList[jsonList.Count-1] == null? jsonList.Count-1 : jsonList.Count);
			
			for( int i = 0; i < iArraySize; i++ )
			{
				if( !MayFillRooms() )
				{
					OnFillRoomsEnd();
					yield break;
				}
				
				yield return null;
				
				if(jsonList[i] == null)
					continue;

				JsonObjectHelper data		= new JsonObjectHelper(jsonList[i]);
				if( data.GetBool("isLobby") )
					continue;

				int iLevel = Defs.GAME_SET_NEWBIE + (int)CurrentLevel;
				if( data.GetInt("gameSetId") != iLevel )
					continue;

				if( data.GetInt("userCount") >= MAX_PLAYERS_IN_ROOM )
					continue;

				GameRoomItem roomView = null;
				
				foreach( GameRoomItem item in RoomItemList )
				{
					if( item.m_data.m_iRoomNumberId == data.GetInt("sfId") )
					{
						roomView	= item;
						item.m_bUpdated			= true;
						Log(">>> Room reaproveitada! [iType:"+roomView.m_data.iType+"]  [iBuyinAmount:"+roomView.m_data.iBuyinAmount+"]  [roomState:"+roomView.m_data.roomState+"]");
					}
				}

				// Couldn't find an old room, create one
				if( roomView == null )
				{
					roomView = CreateRoomView(data.GetInt("sfId"), CurrentLevel);
					yield return null;
					RoomItemList.Add( roomView );
					roomView.m_bUpdated = true;
				}
				
				roomView.UpdateAllInfo();
				yield return new WaitForSeconds(0.3f);
			}

			yield return null;
			// remove all rooms that didn't get updated
			// (rooms that got enough players and were removed from list)
			for( int i = RoomItemList.Count-1; i >= 0; i-- )
			{
				if( !RoomItemList[i].m_bUpdated ) 
				{
					RoomList.RemoveItem( RoomItemList[i].gameObject.GetComponent(typeof(IUIListObject)) as IUIListObject, true ); // primeiro remove da lista
					RoomItemList.RemoveAt( i ); // depois da instancia
				}else{
					RoomItemList[i].m_bUpdated = false;
				}
			}

		}else{
			print ("could not get list of rooms");
		}

		// update player rooms
		StopCoroutine("UpdatePlayerRoom");
		StartCoroutine("UpdatePlayerRoom");

		if(MayCreateEmptyRoom())
		{
			yield return StartCoroutine( CreateEmptyRooms() );
		}
		
		yield return null;
		OnFillRoomsEnd();

		
		#if GENERALTEST_ENABLED
		GeneralTest.GetSelf().OnEnterGameRoom();
		#endif
	}
	
	public IEnumerator WaitOneSecond()
	{
		yield return new WaitForSeconds(1.0f);
	}

	public void StopRoomUpdate()
	{
		StopCoroutine("UpdatePlayerRoom");
	}
	
	public IEnumerator UpdatePlayerRoom()
	{
		yield return new WaitForSeconds(0.5f);
		m_bUpdatePlayerRoom = true;
		while(m_bUpdatePlayerRoom)
		{
			if(!LordaRioFacade.IsUserLoggedIn() || RoomItemList == null){
				m_bUpdatePlayerRoom = false;
				break;
			}
			int iCount = RoomItemList.Count;
			for( int i = 0; i < iCount; i++ )
			{
				if( i >= RoomItemList.Count ) continue; // a room deve ter sido removida
				
				GameRoomItem room = RoomItemList[i];
				if( room == null ) continue;

				room.UpdateBasicData();
				
				yield return new WaitForSeconds(2.0f);
			}

			yield return new WaitForSeconds(0.5f);
		}
	}
	
	protected bool MayFillRooms()
	{
		return ( GuiController.m_Instance.MenuManager.CurrentPanel == selfPanel );
	}
	
	protected void OnFillRoomsEnd()
	{
		SetListContentVisible( true );
		LoadingScreen.Close();
	}
	
	protected bool MayCreateEmptyRoom()
	{
		foreach( GameRoomItem room in RoomItemList )
		{
			if( room != null && room.m_data.m_iRoomNumberId != Defs.NEW_ROOM_ID )
			{
				int iCount = room.m_data.GetActivePlayerAmount();
				if( iCount <= 4 )
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	protected void SetRoomItemPlayer( int iRoomIndex, int iSlot, GameRoomPlayerData player )
	{
		if( iRoomIndex < RoomItemList.Count )
			RoomItemList[iRoomIndex].SetPlayer( iSlot, player );
	}
	#endregion
	
	#region action requests


	public void ClearRoomList()
	{
		RoomList.ClearList(false);
		m_RoomViewsPool.DespawnAll();
		RoomItemList.Clear();

		StopCoroutine("UpdatePlayerRoom");
		m_bUpdatePlayerRoom = false;

		RoomHandleCallback connector = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
		if(connector != null) connector.CancelRoomUpdate();
	}
	
	protected void RetrieveNewbie()
	{
		RetrieveRooms(Defs.ROOM_LEVEL.Newbie);
	}
	
	protected void RetrieveBeginner()
	{
		RetrieveRooms(Defs.ROOM_LEVEL.Beginner);
	}
	
	protected void RetrieveAdvanced()
	{
		RetrieveRooms(Defs.ROOM_LEVEL.Advanced);
	}
	
	protected void RetrieveExpert()
	{
		RetrieveRooms(Defs.ROOM_LEVEL.Expert);
	}
	
	protected void RetrieveMaster()
	{
		RetrieveRooms(Defs.ROOM_LEVEL.Master);
	}
	
	public static string GetLevelName( Defs.ROOM_LEVEL level )
	{
		return Lokaki.GetText(m_iRoomLevelLabelsStartId + (int)level);
	}
	#endregion
	
	#region room functions
	public void EnterRoom(GameRoomItemData data, bool bEnterRoom)
	{
		RoomHandleCallback connector = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
		if(connector != null) connector.CancelRoomUpdate();

		m_ClickedGameRoom = data;
		
		if(bEnterRoom)
		{
			ManualHide();
			JoinGameRoom();
		}else{		
			LordaRioFacade.SetGameID(1);
			TimeoutSystem.StopTimeout();
			
			data.ClearPlayerList();
			data.AddPlayer( Player.m_data, true);
			
			string aux = string.Empty;
			for(int i = 0; i < MAX_PLAYERS_IN_ROOM; i++ )
			{
				if( data.vPlayers[i] != null )
				{
					aux += "[" + data.vPlayers[i].sName + "]  ";
				}else{
					aux += "[null]  ";
				}
			}
			
			GamePlayMenu.GetInstance().m_bGetRoomInfo = true;
			
			GamePlayMenu.GetInstance().OpenPanel(data);
		}
	}
	
	public void BackButton()
	{
		m_bQuiting = false;
	}
	
	public void EnterClickedRoom()
	{
		TokenManager.ClearToken();
		EnterRoom(m_ClickedGameRoom, true);
	}
	
	public void OnClickRoomItem( GameRoomItemData roomItemData )
	{
		if(roomItemData.m_iRoomNumberId == Defs.NEW_ROOM_ID)
		{
			ClbSound.Play(BingoAudioList.m_Instance.m_ButtonClick, SOUND_GROUP.SFX);
			OnClickNewRoom();
			return;
		}

		if( MayEnterRoom(roomItemData, true) )
		{
			ClbSound.Play(BingoAudioList.m_Instance.m_ButtonClick, SOUND_GROUP.SFX);
			m_ClickedGameRoom = roomItemData;
			PopupConfirmBuyIn.GetInsance().OpenConfirmBuyIn(roomItemData.GetCurrentPot(), Player.m_data.iMoney, roomItemData.iBuyinAmount );
		}else{
			ClbSound.Play(BingoAudioList.m_Instance.m_DenyClick, SOUND_GROUP.SFX);
		}
	}
	
	public bool MayEnterRoom( GameRoomItemData roomItemData, bool bWarnError )
	{
		return MayEnterRoom(roomItemData, bWarnError, true);
	}

	public bool MayEnterRoom( GameRoomItemData roomItemData, bool bWarnError, bool bTestRoomState)
	{
		if( !Player.HasMoney(roomItemData.iBuyinAmount) )
		{
			if( bWarnError )
			{
				PopupInputDialog.ShowConfirm(Lokaki.GetText(44));
			}
			return false;
		}
		
		if( roomItemData.IsFull() )
		{
			if( bWarnError )
			{
				PopupInputDialog.ShowConfirm(Lokaki.GetText(166));
			}
			
			return false;
		}

		if( roomItemData.IsGameStartedStatus() || (bTestRoomState && !roomItemData.StateAllowEnter()) )
		{
			if( bWarnError ) 
			{
				LoadingScreen.Close();
				PopupInputDialog.ShowConfirm(Lokaki.GetText(168), BackToGameRoom);
				m_bWaitingPlayerEnter_asUser = m_bWaitingPlayerEnter = false;
			}
			return false;
		}
		
		return true;
	}

	public bool MayCreateRoom( Defs.ROOM_LEVEL roomLevel, bool bWarnError)
	{	
		int iMinMoney = Defs.RoomSetting[(int)roomLevel].GetHighestBuyIn();
		if( !Player.HasMoney(iMinMoney) )
		{
			if( bWarnError ) 
			{
				string bodyText = Lokaki.GetText(173);
				string moneyText = UtilityScript.CurrencyFormat(iMinMoney);
				string typeText = GameRoom.GetLevelName(roomLevel);
				bodyText = bodyText.Replace("<money>", moneyText).Replace("<type>", typeText);
				BingoPopupBase popup = PopupInputDialog.ShowConfirm(Lokaki.GetText(174), bodyText);
				PopupInputDialog.HighlightOccurrences(popup, Defs.POPUP_HIGHLIGHT_COLOR, new string[]{moneyText, typeText});
			}
			return false;
		}
		
		return true;
	}

	protected void NewRoom(Defs.ROOM_LEVEL level)
	{

		if(!MayCreateRoom(level, true))
		{
			Log ("NAO FOI POSSIVEL CRIAR - Level:"+level);
			return;
		}
		CurrentLevel = level;

		RoomHandleCallback connector = GameObject.Find("Connector").GetComponentInChildren<RoomHandleCallback>();
		if(connector != null) connector.CancelRoomUpdate();
		
		TokenManager.ClearToken();
		m_ClickedGameRoom = null;
		m_bWaitingPlayerEnter = true;
		Player.m_data.Token = true;
		GamePlayMenu.GetInstance().MultiplayerScript.CheckToken();
		ManualHide();		
		Invoke("ShowLoadScreen", Defs.DEFAULT_ANIM_DUR);
		TimeoutSystem.StartTimeout(BackToGameRoom, OnTimeOut);

	}
	
	public void OnClickNewRoom()
	{
		NewRoom(CurrentLevel);
	}
	
	public void ManualHide()
	{
		BingoUIBase.guiController.MenuManager.Dismiss( UIPanelManager.MENU_DIRECTION.Auto );
		if( slotMachine != null ) slotMachine.Hide();
	}
	
	public static int LevelToGameId(int iCurLevel)
	{
        if (iCurLevel == 0) { return Defs.GAME_SET_NEWBIE; }
        else if (iCurLevel == 1) { return Defs.GAME_SET_BEGINNER; }
        else if (iCurLevel == 2) { return Defs.GAME_SET_ADVANCED; }
        else if (iCurLevel == 3) { return Defs.GAME_SET_EXPERT; }
		else if (iCurLevel == 4) { return Defs.GAME_SET_MASTER; }

		return Defs.GAME_SET_NEWBIE;
	}
	
	public static Defs.ROOM_LEVEL GameIdToLevel(int iGameId)
	{		
		if (iGameId == Defs.GAME_SET_NEWBIE) return Defs.ROOM_LEVEL.Newbie;
		if (iGameId == Defs.GAME_SET_BEGINNER) return Defs.ROOM_LEVEL.Beginner;
		if (iGameId == Defs.GAME_SET_ADVANCED) return Defs.ROOM_LEVEL.Advanced;
		if (iGameId == Defs.GAME_SET_EXPERT) return Defs.ROOM_LEVEL.Expert;
		if (iGameId == Defs.GAME_SET_MASTER) return Defs.ROOM_LEVEL.Master;

		return Defs.ROOM_LEVEL.Newbie;
	}
	
	public void ShowLoadScreen()
	{
		int iGameId = LevelToGameId((int)CurrentLevel);
		LordaRioFacade.CreateGameRoom("my room", iGameId);
		
		LoadingScreen.Show(Lokaki.GetText(165));
	}
	
	private void UpdateGameRoomCookie()
	{
		m_bWaitingPlayerEnter_asUser = true;
		LordaRioFacade.UpdateGameRoomCookieData( m_ClickedGameRoom.m_iRoomNumberId );
	}
	
	private void JoinGameRoom()
	{
		LoadingScreen.Show(Lokaki.GetText(165));
		Invoke("UpdateGameRoomCookie", Defs.DEFAULT_ANIM_DUR);
			
		TimeoutSystem.StartTimeout(BackToGameRoom, OnTimeOut);
	}
	
	public void NotifyRoomStateFail(int iRoomId)
	{
		if(PlayNowStatus)
		{
			CheckNextRoomForPlayNow();
			return;
		}

		if(!(m_bWaitingPlayerEnter || m_bWaitingPlayerEnter_asUser)) 
			return;
		
		TimeoutSystem.StopTimeout();
		
		PopupInputDialog.ShowConfirm( Lokaki.GetText(169), BackToGameRoom );
	}
	
	public void NotifyRoomState(int iRoomId, StateFlow_e eState)
	{
		Log ("NotifyRoomState("+iRoomId+", "+eState+").. "+m_bWaitingPlayerEnter+"  ||  "+m_bWaitingPlayerEnter_asUser);

		if(!(m_bWaitingPlayerEnter || m_bWaitingPlayerEnter_asUser)) 
		{
			Log ("Returned!!");
			return;
		}

		if( m_ClickedGameRoom == null || m_ClickedGameRoom.m_iRoomNumberId != iRoomId )
			return;

		if( MayEnterRoom(m_ClickedGameRoom, true) )
		{
			Log("LordaRioFacade.JoinGameRoom...");
			LordaRioFacade.JoinGameRoom( m_ClickedGameRoom.m_iRoomNumberId );
		}
		else
		{
			Log ("didn't join!!!!");
		}
	}
	
	private void OnTimeOut()
	{
		LordaRioFacade.LeaveRoom();
		LoadingScreen.Close();
	}
	
	private void BackToGameRoom()
	{
		m_bWaitingPlayerEnter_asUser = m_bWaitingPlayerEnter = false;
		LoadingScreen.Close();
		GuiController.m_Instance.MenuManager.BringIn("Game Room");
	}

	#region Callbacks from Multiplayer Stuff
	public void OnPlayerEnterRoom()
	{
		OnPlayerEnterRoom(1);
	}

	public void OnPlayerEnterRoom(int iRoomId)
	{
		if(!(m_bWaitingPlayerEnter || m_bWaitingPlayerEnter_asUser))
			return;

		if(iRoomId >= 0)
		{
			BotManager b = BotManager.GetSelf();
			b.Clean();
			EnterRoom( new GameRoomItemData( CurrentLevel, iRoomId, GameRoomItemData.ROOM_STATE.CountingDown, Defs.COUNT_DOWN_TIME ), false );

			RoomCookieManager.SetCookie(Defs.GAME_ROOM_GAME_STATUS, ((int)GameRoomItemData.ROOM_STATE.CountingDown).ToString(), true);
		}else{
			PopupInputDialog.ShowConfirm(Lokaki.GetText(159));
		}
		m_bWaitingPlayerEnter_asUser = m_bWaitingPlayerEnter = false;
	}
	#endregion
	
	#region OnRoomListUpdate
	
	protected IEnumerator _OnRoomListUpdate(string sJsonData)
	{
		LordaRioFacade.Log("script", "#### _OnRoomListUpdate");

		SetListContentVisible(false);
		LoadingScreen.Show(Lokaki.GetText(165));
		
		yield return null;
		JsonObjectHelper jHelper = new JsonObjectHelper(sJsonData);
		if (jHelper.IsInitialized()) 
		{
			ArrayList jsonList	= jHelper.ToArray("data");
			PNJsonList = jsonList;
			if (jsonList == null)
			{
				CheckPlayNow(true);
				OnFillRoomsEnd();
				yield break;
			}
			
			CheckNextRoomForPlayNow();
			yield return null;
		}else{
			LordaRioFacade.Log("facade", "could not get list of rooms");
		}
		
		yield return null;
		OnFillRoomsEnd();
	}

	#endregion
	protected void UpdateTabView(Defs.ROOM_LEVEL level)
	{
		int iIndex = (int)level;
		if (iIndex >= 0 && iIndex < 5)
		{
			m_ButtonPanelTab[iIndex].Value = true;
		}
	}
	
	protected void UpdateTabView()
	{
		UpdateTabView(CurrentLevel);
	}	
	
	protected void SetListContentVisible( bool bVisible )
	{
		Vector3 pos = m_LoadingPanel.transform.localPosition;
		if( bVisible )
			pos.z = 0.3f;
		else
			pos.z = -1.0f;
		
		m_LoadingPanel.transform.localPosition = pos;
	}
	#endregion
}
