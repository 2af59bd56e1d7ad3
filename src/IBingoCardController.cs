// What owns a set of bingo cards: a player, an opponent's mini cards or a bot.

public interface IBingoCardController
{
	void OnNumberMarked(PlayerCardBase card, int row, int col, BallData.STATES state, bool bAnimate);
	bool SetCurrentCardIndex(int iIndex);
	void SetCardEnabled(int iIndex, bool bEnable);
	BallGroupData GetBallGroupData(int iIndex);
}
