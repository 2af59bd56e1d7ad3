// Game-message receiver of the waiting room (older game flow): UserHandleCallback hands it the room's
// messages while it is active; it only logs them, the round itself is GameMultiplayerScript's.
using UnityEngine;

public class WaitingRoomMultiplayerScript : MonoBehaviour
{
	public void OnMessageReceived(string sMessage)
	{
		Defs.Log("[WaitingRoomMultiplayerScript] " + sMessage);
	}
}
