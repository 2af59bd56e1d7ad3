// What draws the balls of a round and knows which ones are out.

public interface IBingoBallDrawer
{
	void DrawBall(int iBallNumber, bool bAnimate);
	void DrawBall(int iBallNumber);
	bool BallHasDrawn(int iNumber);
}
