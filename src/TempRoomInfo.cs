using UnityEngine;

public class TempRoomInfo
{
    public int m_iSlot;
    public GameRoomPlayerData m_Player;

    public TempRoomInfo(int m_iSlot, GameRoomPlayerData m_Player)
    {
        this.m_iSlot = m_iSlot;
        this.m_Player = m_Player;
    }
}
