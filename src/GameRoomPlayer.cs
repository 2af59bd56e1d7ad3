using UnityEngine;

public class GameRoomPlayer : BingoPlayerBase
{
	public GameObject m_BusyObjects;
	public GameObject m_InactiveObject;
	protected bool m_bActive = true;
	
	public GameRoomPlayer()
	{
		m_data = new GameRoomPlayerData(this);
	}
	
	/// <summary>
	/// The busy objects and the inactive object are always shown opposite to each other.
	/// </summary>
	public void SetActive(bool bActive)
	{
		// applied every time: spawning or listing the item activates all of its children again
		m_bActive = bActive;
		UtilityScript.SetGameObjectVisible(m_BusyObjects, bActive);
		UtilityScript.SetGameObjectVisible(m_InactiveObject, !bActive);
	}
	
	public override void SetPlayerData(GameRoomPlayerData player, bool bUpdateFields)
	{
		base.SetPlayerData(player, bUpdateFields);
		
		//If there is a player, update active, this also define if the clock is shown
		if (bUpdateFields)
        {
			// A null player marks the seat as empty.
			SetActive(player!= null);
		}
	}
	
}
