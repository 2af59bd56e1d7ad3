// Listener of the player's own cards (PlayerCardController calls it on card and number changes).

public interface IPlayerCardListener
{
	void Init(CardControllerBase cardController);
	void Deinit();
	void OnPlayerCardChanged();
	void OnPlayerCardNumberChanged(int row, int col, BallData.STATES newState);
}
