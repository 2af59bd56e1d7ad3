/*
 * Menu tied to one game room: opening with room data stores it and opens the panel, while the
 * plain OpenPanel reopens only when the player can afford the buy-in, otherwise leaving the room
 * and offering a return to the room list.
 */
using UnityEngine;

public class BingoRoomMenuBase : BingoMenuBase
{
    protected GameRoomItemData m_RoomData;

    public void OpenPanel( GameRoomItemData data )
    {
        m_RoomData = data;
        // Calls the base version directly, skipping the buy-in check in the override.
        base.OpenPanel();
    }

    public override void OpenPanel()
    {
        if (m_RoomData != null)
        {
            if (Player.HasMoney(m_RoomData.iBuyinAmount))
            {
                OpenPanel(m_RoomData);
            }
            else
            {
                // Back to main screen
                LordaRioFacade.LeaveRoom();
                PopupInputDialog.ShowConfirm(Lokaki.GetText(164), Lokaki.GetText(180), new PopupYesCancel.Callback(GoToRoomList));
            }
        }
    }

    public GameRoomItemData GetRoomData()
    {
        return m_RoomData;
    }

    public void GoToRoomList()
    {
        guiController.MenuManager.BringIn("Game Room");
    }
}
