// A game-play helper that is set up and torn down with the round.

public interface IBingoHandler
{
	void Init();
	void Deinit();
}
