// The waiting-room screen of an older game flow; GameRoom still has a field of this type, nothing else uses it.
using UnityEngine;

public class WaitingRoom : MonoBehaviour
{
}
