// States of one slot machine reel (SlotMachineItemBehaviour).

public enum SlotMachineState_e
{
	/// <summary>
	/// Values run from 0 to 4 in declaration order; reordering renumbers them.
	/// </summary>
	STATE_INIT = 0,
	STATE_MAIN_LOOP,
	STATE_MAIN_LOOP_WAITING_ID,
	STATE_FINISHING,
	STATE_FINISHED
}
