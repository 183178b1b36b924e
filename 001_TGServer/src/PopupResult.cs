/*
 * Result codes UIResultPopup hands back; TankClient3 goes to the main menu on 2 and plays again on 3.
 */
public enum PopupResult
{
	Close = 2,
	Retry = 3,
}
