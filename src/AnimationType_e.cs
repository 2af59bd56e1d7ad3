// Light patterns of the slot machine frame (SlotMachine_LightAnim).

public enum AnimationType_e
{
	ANIM_SEQUENCIAL = 0,
	ANIM_SWITCH_CROSS,
	ANIM_SWITCH
}
