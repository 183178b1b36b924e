/*
 * Connection state of the in-game client. The order matters: TankClient3 tests >= LOGIN_SUCCESS.
 */
public enum ClientStat
{
	WAITING,
	CONNECTING,
	CONNECTED,
	LOGIN_SUCCESS,
	DISCONNECT_READY,
}
