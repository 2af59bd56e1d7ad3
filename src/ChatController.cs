using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


// Description:
// This class routes the received chat messages to the player messengers and to the chat room.
// It also keeps the messengers matched to the players in the room.
public class ChatController : BingoGameComponentBase, IPlayerFlowHandler
{
    public PlayerMessenger m_SamplePlayerMessenger;
    public PopupChatRoom popupChatRoom;

    // One messenger for each player in the screen
    protected PlayerMessenger[] m_vPlayerMessenger = new PlayerMessenger[Defs.MAX_PLAYER];

    protected void Start()
    {
        MinimizedCardController[] vOpponents = gamePlayMenu.opponentsController.m_vOpponents;

        // Messenger i is parented to opponent view i, so the opponents array must hold at least
        // Defs.MAX_PLAYER entries.
        for (int i = 0; i < m_vPlayerMessenger.Length; i++)
        {
            PlayerMessenger messenger = (PlayerMessenger)GameObject.Instantiate(m_SamplePlayerMessenger);
            messenger.m_BalloonsParent = vOpponents[i].transform;
            m_vPlayerMessenger[i] = messenger;
        }

        SetMessengersActive(false);
        // The sample is only a template; it is hidden after the copies are made so it never shows
        // itself.
        m_SamplePlayerMessenger.gameObject.SetActiveRecursively(false);
    }

    public override IEnumerator Init()
    {
        base.Init();
        // Messengers get their players before they are switched on.
        InitPlayerMessengers();
        SetMessengersActive(true);
        popupChatRoom.Init();
        return null;
    }

    public override IEnumerator Deinit()
    {
        base.Deinit();
        SetMessengersActive(false);
        StopAllCoroutines();
        return null;
    }

    // Description:
    // The local player always gets the first messenger, the others follow in room order.
    protected void InitPlayerMessengers()
    {
        // Slot 0 is kept for the local player, and the others take 1, 2, ... in room order. If the
        // local player is not in the list, the last player gets index MAX_PLAYER and the range
        // check drops it.
        int iNextIndex = 1;
        for (int i = 0; i < m_vPlayerMessenger.Length; i++)
        {
            // The room list is read for indices 0 to MAX_PLAYER - 1; a null entry turns that
            // messenger into a ghost.
            GameRoomPlayerData player = gamePlayMenu.GetRoomData().vPlayers[i];
            int iIndex = 0;
            if (player == Player.m_data)
                iIndex = 0;
            else
                iIndex = iNextIndex++;

            SetPlayerMessenger(iIndex, player);
        }
    }

    public void SetPlayerMessenger(int iIndex, GameRoomPlayerData player)
    {
        // Out-of-range indices are ignored without error.
        if (iIndex < 0 || iIndex >= Defs.MAX_PLAYER)
            return;

        PlayerMessenger messenger = m_vPlayerMessenger[iIndex];
        if (player != null)
        {
            // Clearing drops the previous player's queued and visible balloons before the slot is
            // reused.
            messenger.Clear();
            messenger.m_iPlayerId = player.iPlayerId;
            messenger.m_sPlayerName = player.sName;
        }
        else
        {
            // -1 marks the slot as unused, so real player ids never match it.
            messenger.m_iPlayerId = -1;
            messenger.m_sPlayerName = "ghost";
        }
    }

    protected PlayerMessenger GetPlayerMessenger(int iPlayerId)
    {
        foreach (PlayerMessenger messenger in m_vPlayerMessenger)
        {
            // Returns the first match, so player ids must be unique across slots.
            if (messenger != null && messenger.m_iPlayerId == iPlayerId)
                return messenger;
        }
        return null;
    }

    protected void SetMessengersActive(bool bActive)
    {
        foreach (PlayerMessenger messenger in m_vPlayerMessenger)
        {
            if (messenger != null)
                messenger.gameObject.SetActiveRecursively(bActive);
        }
    }

    // Description:
    // Logs the message in the chat room and shows it above the sender.
    public void AddMessage(int iPlayerId, string sMessage)
    {
        PlayerMessenger messenger = GetPlayerMessenger(iPlayerId);
        // Messages from a player without a messenger are dropped, and they are not logged in the
        // chat room either.
        if (messenger == null)
            return;

        // Logged first, so the room history keeps every message even while its balloon waits in
        // the queue.
        popupChatRoom.OnMessageReceive(messenger.m_sPlayerName, sMessage);
        messenger.AddMessageToShow(sMessage);
    }

    public void OnChatClick()
    {
        popupChatRoom.OpenPanel();
        popupChatRoom.OnRequestType();
    }

    public bool IsEnabled()
    {
        return gameObject.active && gamePlayMenu.gameObject.active;
    }

    public void OnUserJoin(GameRoomPlayerData user)
    {
        // Only players not yet in the room data get a slot; the first empty slot index is used as
        // the messenger index.
        if (!gamePlayMenu.GetRoomData().HasPlayer(user))
        {
            int iIndex = gamePlayMenu.GetRoomData().GetFirstEmptySlot();
            SetPlayerMessenger(iIndex, user);
        }
    }

    public void OnUserLeft(GameRoomPlayerData user)
    {
        if (gamePlayMenu.GetRoomData().HasPlayer(user))
        {
            int iIndex = BingoGameUtility.GetPlayerViewIndexByPlayerId(user.iPlayerId);
            // A null player resets the slot to a ghost.
            SetPlayerMessenger(iIndex, null);
        }
    }
}


// Description:
// This class handles the chat elements according to the players
// PlayerMessenger class is instantiated 6 times, one for each player in the screen
// 
public class PlayerMessenger : MonoBehaviour
{
    // Time a balloon stays visible
    protected const float BALLOON_SHOW_TIME = 5.0f;
    // Wait before showing the next queued message
    protected const float BALLOON_FROM_HIDE_TO_NEXT_SHOW = 5.0f;
    // Wait when no message is queued anymore
    protected const float BALLOON_FROM_ANIM_FINISHED = 8.0f;

    [HideInInspector]
    public int m_iPlayerId;

    [HideInInspector]
    public string m_sPlayerName;

    // String queue to show or being showed
    protected System.Collections.ArrayList m_lMessages = new System.Collections.ArrayList();

    // Parent transform to blow the balloons above
    [HideInInspector]
    public Transform m_BalloonsParent;

    public ChatBalloon m_SampleChatBalloon;


    protected ChatBalloon m_CurrentBalloon;
    protected float m_fInvokedTime;
    protected static SpawnPool m_pChatBalloonPool;

	public static SpawnPool GetChatBalloonPool()
	{
		// The pool is looked up once and then shared by every messenger.
		if (m_pChatBalloonPool == null) 
		{
			m_pChatBalloonPool = PoolManager.Pools.GetPool<SpawnPool>("ChatBalloonsPool");
		}
		return m_pChatBalloonPool;
	}


    // Description:
    // The attempts to show an sMessage in the screen.
    // Handle the fading out and the queue.
    public void AddMessageToShow(string sMessage)
    {
        // Each new message restarts the coroutine. The wait is recomputed from m_fInvokedTime, so
        // the current balloon still gets its full show time.
        m_lMessages.Add(sMessage);
        StopAllCoroutines();
        StartCoroutine(ShowNext());
    }


    // Description:
    // Controls the hide chat balloons and the next in the queue up.
    protected IEnumerator ShowNext()
    {
        while (m_lMessages.Count > 0)
        {
            // Syncs with it self...
            float fTimeToWait = BALLOON_SHOW_TIME - (Time.time - m_fInvokedTime);
            if (fTimeToWait < 0)
            {
                HideCurrentMessage();
                ShowMessage();
                // After this wait the loop checks again. The last message stays 8 s before the
                // final hide, while earlier ones stay about 5 s before the next one replaces them.
                if (m_lMessages.Count > 0)
                    yield return new WaitForSeconds(BALLOON_FROM_HIDE_TO_NEXT_SHOW);
                else
                    yield return new WaitForSeconds(BALLOON_FROM_ANIM_FINISHED);
            }
            else
                yield return new WaitForSeconds(fTimeToWait);
        }
        HideCurrentMessage();
    }


    protected void ShowMessage()
    {
        // An inactive parent is switched on so the balloon can show under it.
        if (m_BalloonsParent.gameObject.active == false)
            m_BalloonsParent.gameObject.active = true;

        if (m_BalloonsParent.gameObject.active == true)
        {
            ChatBalloon newBalloonMessage = GetChatBalloonPool().Spawn<ChatBalloon>();
            newBalloonMessage.gameObject.transform.parent = m_BalloonsParent;

            // The queue is first in, first out: the oldest message is shown and removed.
            int iMessageIndex = 0;
            newBalloonMessage.ShowMessage((string)m_lMessages[iMessageIndex]);

            m_lMessages.RemoveAt(iMessageIndex);
            m_fInvokedTime = Time.time; //Necessary to show in time before next...

            m_CurrentBalloon = newBalloonMessage;
        }
    }

    protected void HideCurrentMessage()
    {
        if (m_CurrentBalloon != null)
        {
            // The balloon returns to the pool only when its hide animation completes, in
            // OnHideMessage.
            m_CurrentBalloon.HideMessage(OnHideMessage);
            m_CurrentBalloon = null;
        }
    }

    protected void OnHideMessage(EZAnimation anim)
    {
        // The animation subject is the balloon's GameObject, which goes back to the shared pool.
        GameObject go = (GameObject)anim.GetSubject();
        
        if (go != null)
            PlayerMessenger.GetChatBalloonPool().Despawn(go);
    }

    public void Clear()
    {
        // Despawns at once, without the hide animation.
        if (m_CurrentBalloon != null)
            GetChatBalloonPool().Despawn(m_CurrentBalloon.gameObject);
        m_lMessages.Clear();
        m_CurrentBalloon = null;
        m_fInvokedTime = 0;
    }

}
