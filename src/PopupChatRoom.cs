using UnityEngine;
using System.Collections.Generic;



public struct ChatItem
{
    public string m_sPlayerName;
    public string m_sMessage;
    public bool m_bShowed;

    public ChatItem(string sPlayerName, string sMessage)
    {
        m_sPlayerName = sPlayerName;
        m_sMessage = sMessage;
        m_bShowed = false;
    }
}

// Description:
// This class handles the chat application. Log the messages, requests the inputs, show the history...
public class PopupChatRoom : BingoPopupBase 
{
    public UIScrollList m_ChatHistoryView;
    public UIListItemContainer m_SampleChatItem;
    protected List<ChatItem> m_lChatHistory;
    public Color m_NameColor;
    public Color m_MessageColor;




    public void Init()
    {
        // The list is replaced, so the history from a previous game is dropped.
        ClearHistoric();
        m_lChatHistory = new List<ChatItem>();
    }

    protected void OnEnable()
    {
        // Enabling rebuilds the view from the history and opens it scrolled to the end.
        ClearHistoric();
        UpdateHistoric();
        m_ChatHistoryView.ScrollPosition = 1;
    }

    #region Companion methods
    // Description:
    // Shows the pop up animating.
    protected override void DoShowAnimation()
    {
        const float DELTA_Y = 8.0f;

        float fZ = gameObject.transform.localPosition.z;
        // Slides in from 8 units above to its resting place, keeping z; OnShow runs when it
        // finishes.
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(0, DELTA_Y, fZ), new Vector3(0, 0, fZ),
            new EZAnimation.Interpolator(EZAnimation.circOut), 0.3f, 0, null, OnShow);
    }

    // Description:
    // Hides the pop up animating.
    protected override void DoHideAnimation()
    {
        // Slides up to y 9, keeping z; OnHide runs when it finishes.
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.To, new Vector3(0,9.0f, gameObject.transform.localPosition.z),
            new EZAnimation.Interpolator(EZAnimation.backIn), 0.3f, 0, null, OnHide);
    }
    #endregion

    #region Chat room functions

    protected void ClearHistoric()
    {
        m_ChatHistoryView.ClearList(true);
    }

    // Description:
    // Reload the chat room with all the messages
    protected void UpdateHistoric()
    {
        if(m_lChatHistory != null)
        {
            foreach (ChatItem chatItem in m_lChatHistory)
            {
                AddMessage(chatItem);
            }
        }
    }

    // Description:
    // Call it when a new message is received to be added. It autodetects when show the player or not.
    public void OnMessageReceive(string sPlayerName, string sMessage)
    {
        ChatItem chatItem = new ChatItem(sPlayerName, sMessage);
        // Every message is recorded even while the popup is closed; Init must have run first, or
        // the list is null.
        m_lChatHistory.Add(chatItem);

        // A hidden popup only stores the message, and OnEnable adds it to the view later.
        if (gameObject.active == true)
        {
            //Do we need to scroll down the chat room?
            bool bShouldScroll = m_ChatHistoryView.ScrollPosition >= 0.9;

            //Only add chat room when it's viewable so the performance gets better
            AddMessage(chatItem);

            if (bShouldScroll)
                m_ChatHistoryView.ScrollListTo(1.0f, 0.5f, EZAnimation.EASING_TYPE.CubicOut);
        }
    }


    // Description:
    // Add message to the chat pup up in game
    protected void AddMessage(ChatItem chatItem)
    {
        UIListItemContainer newItem = (UIListItemContainer)GameObject.Instantiate(m_SampleChatItem);

        newItem.Text = FormatItemToText(chatItem);
        m_ChatHistoryView.AddItem(newItem);
        chatItem.m_bShowed = true;
    }

    protected string FormatItemToText(ChatItem chatItem)
    {
		return string.Format("{0}{1}: {2}{3}", m_NameColor, chatItem.m_sPlayerName, m_MessageColor, chatItem.m_sMessage);
    }

    public void OnRequestType()
    {
        DeviceKeyboardController.Show(OnKeyboardDone, null);
    }

    public void OnKeyboardDone(string sText)
    {
        // Only exactly empty input is skipped; any other text is filtered and sent.
        if (sText != string.Empty)
            GamePlayMenu.GetInstance().MultiplayerScript.SendChatMessage(UtilityScript.FilteredMessage(sText));
    }
    #endregion
}
