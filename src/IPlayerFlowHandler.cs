// Told when a player joins or leaves the room (UserHandleCallback notifies the registered handlers).

public interface IPlayerFlowHandler
{
	bool IsEnabled();
	void OnUserJoin(GameRoomPlayerData user);
	void OnUserLeft(GameRoomPlayerData user);
}
