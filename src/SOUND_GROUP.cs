// Sound groups the options switch on and off: effects and music. The other names are the effect
// kinds the code plays; they all belong to the effects group.

public enum SOUND_GROUP
{
	eFx = 0,
	eMusic = 1,

	SFX = eFx,
	Effects = eFx,
	COUNTDOWN = eFx,
	SPECIAL_NUMBER = eFx,
	BINGO = eFx,
	CLIP = eFx,
	OTHERS = eFx
}
