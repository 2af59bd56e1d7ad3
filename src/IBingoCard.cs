// One bingo card view (full size or minimized).

public interface IBingoCard
{
	void CreateViews();
	void SetBallState(int row, int col, BallData.STATES state);
}
