// Achievement ids reported when a slot machine is opened (big) or won (small).

public enum SlotMachineActivities
{
	BigSlotMachine		= Defs.ACHIEVEMENT_NEW_AT_SLOT_MACHINE,
	SmallSlotMachine	= Defs.ACHIEVEMENT_LUCKY_DAY
}
