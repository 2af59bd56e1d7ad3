/*
 * A winner popup reached through a static instance, which the first PopupWinner to start claims.
 * ShowWinner stores the player data and opens the panel. The parameterless OpenPanel opens only
 * when player data is set, then passes that data to the winning-player display.
 */
using UnityEngine;

public class PopupWinner : BingoPopupBase {
    protected GameRoomPlayerData m_PlayerData;

    public BingoPlayerBase m_WinningPlayer;

    private static PopupWinner m_Instance;

    public static PopupWinner GetInstance() {
        return m_Instance;
    }

    public static void ShowWinner( GameRoomPlayerData player){
        GetInstance().OpenPanel( player);
    }

    protected override void Start() {
        base.Start();
        if (m_Instance == null) {
            m_Instance = this;
        }
    }

    public override void OpenPanel() {
        if (m_PlayerData != null) {
            base.OpenPanel();
            UpdateComponents();
        }
    }

    public void OpenPanel(GameRoomPlayerData player) {
        this.m_PlayerData = player;
        OpenPanel();
    }

    protected void UpdateComponents() {
        this.m_WinningPlayer.SetPlayerData( this.m_PlayerData);
    }
}
