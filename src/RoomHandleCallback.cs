// SDK callback component on "Connector" for rooms: polls the room list every Defs.TIME_TO_UPDATE_ROOM while started,
// and hands the SDK's room answers (list, room info, room cookie) to GameRoom and GamePlayMenu.
using UnityEngine;

public class RoomHandleCallback : MonoBehaviour
{
	public GameRoom m_GameRoomScript;
	public bool m_bRoomUpdate = false;
	
	private float m_fNextUpdate;
	
	// BingoGameFlow.ToRoomState backwards, for NotifyRoomState
	private static readonly StateFlow_e[] m_vFlowOfRoomState = { StateFlow_e.ST_NONE, StateFlow_e.ST_COUNTDOWN, StateFlow_e.ST_SYNCRONIZING, StateFlow_e.ST_GAMERUNNING, StateFlow_e.ST_BINGO };
	
	public void StartRoomUpdate(bool bNow = false)
	{
		m_bRoomUpdate = true;
		m_fNextUpdate = bNow ? Time.time : Time.time + Defs.TIME_TO_UPDATE_ROOM;
	}
	
	public void CancelRoomUpdate()
	{
		m_bRoomUpdate = false;
	}
	
	void Update()
	{
		if (m_bRoomUpdate && Time.time >= m_fNextUpdate)
		{
			m_fNextUpdate = Time.time + Defs.TIME_TO_UPDATE_ROOM;
			LordaRioFacade.RequestRoomList(GameRoom.LevelToGameId((int)m_GameRoomScript.CurrentLevel));
		}
	}
	
	// {data:[{sfId, gameSetId, userCount, isLobby}, ...]}: the rooms to show, or the candidates of "play now"
	public void OnRoomListUpdate(string sJsonData)
	{
		if (m_GameRoomScript.PlayNowStatus)
		{
			m_GameRoomScript.OnRoomListUpdate(sJsonData);
		}
		else if (m_bRoomUpdate)
		{
			m_GameRoomScript.FillRooms(sJsonData);
		}
	}
	
	public void OnRoomListRequestError(string sError)
	{
		m_GameRoomScript.OnRoomListRequestError(sError);
	}
	
	// {roomId (-1 when gone), requestedId, data:[players]}
	public void OnRoomInfoReceived(string sJsonData)
	{
		JsonObjectHelper jHelper = new JsonObjectHelper(sJsonData);
		WebServiceCallManager.UnRegisterCall(Defs.WS_CATEGORY_ROOM_INFO, jHelper.GetInt("requestedId"));
		
		m_GameRoomScript.UpdateRoomInfo(jHelper);
		
		GamePlayMenu menu = GamePlayMenu.GetInstance();
		if (menu != null && menu.m_bStartFillRoom && menu.GetRoomData().m_iRoomNumberId == jHelper.GetInt("roomId"))
		{
			menu.StartCoroutine(menu.OnRoomInfoReceived(jHelper));
		}
	}
	
	// {roomId, key, cookie}: the master cookie updates the room's view, then the game decides whether to join
	public void OnGameRoomCookieReceived(string sJsonData)
	{
		JsonObjectHelper jHelper = new JsonObjectHelper(sJsonData);
		int iRoomId = jHelper.GetInt("roomId");
		string sCookie = jHelper.GetString("cookie");
		WebServiceCallManager.UnRegisterCall(Defs.WS_CATEGORY_ROOM_COOKIE, iRoomId);
		
		if (m_GameRoomScript.PlayNowStatus)
		{
			m_GameRoomScript.OnGameRoomCookieDownload(iRoomId, jHelper.GetInt("key"), sCookie);
			return;
		}
		
		string[] vCookie = RoomCookieManager.Load(sCookie);
		int iState = vCookie == null ? 0 : ToInt(vCookie[Defs.GAME_ROOM_GAME_STATUS]);
		foreach (GameRoomItem item in m_GameRoomScript.RoomItemList)
		{
			if (vCookie != null && item.m_data.m_iRoomNumberId == iRoomId)
			{
				item.m_data.roomState = (GameRoomItemData.ROOM_STATE)iState;
				item.m_data.SetCurrentPot(ToInt(vCookie[Defs.GAME_ROOM_HOUSE_POT]));
				item.m_iDrawBallIndex = ToInt(vCookie[Defs.GAME_ROOM_GAME_BALL_INDEX]);
				item.ReStartUpdatetime(ToInt(vCookie[Defs.GAME_ROOM_TIME]));
				item.UpdateBuyIn();
				item.UpdateState();
			}
		}
		
		m_GameRoomScript.NotifyRoomState(iRoomId, m_vFlowOfRoomState[Mathf.Clamp(iState, 0, m_vFlowOfRoomState.Length - 1)]);
	}
	
	public void OnGameRoomCookieFailed(string sRoomId)
	{
		int iRoomId = int.Parse(sRoomId);
		WebServiceCallManager.UnRegisterCall(Defs.WS_CATEGORY_ROOM_COOKIE, iRoomId);
		m_GameRoomScript.NotifyRoomStateFail(iRoomId);
	}
	
	private static int ToInt(string sValue)
	{
		int iValue;
		int.TryParse(sValue, out iValue);
		return iValue;
	}
}
