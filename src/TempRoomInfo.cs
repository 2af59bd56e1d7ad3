/*
 * Pairs a room slot index with the player data occupying it.
 */
using UnityEngine;

public class TempRoomInfo
{
    public int m_iSlot;
    public GameRoomPlayerData m_Player;

    public TempRoomInfo(int iSlot, GameRoomPlayerData player)
    {
        m_iSlot = iSlot;
        m_Player = player;
    }
}
