// States of a round (BingoGameFlow); the numbers travel in token messages, so every client shares this numbering.

public enum StateFlow_e
{
	ST_NONE = 0,
	ST_SERVER_BUILDING,
	ST_WAITING_SERVER,
	ST_CHECKTOKEN,
	ST_COUNTDOWN,
	ST_WAITING_RESOURCES = ST_COUNTDOWN,	// the countdown while cards may be bought (GameMultiplayerScript's name for it)
	ST_SYNCRONIZING,
	ST_GAMERUNNING,
	ST_BINGO,
	ST_SYNCRONIZING_BINGO
}
