/*
 * Play-count state of the main menu (MainUI.GetPlayCount).
 */
public enum eSTATE
{
	NONE,
	FIRSTPLAY,
	SECONDPLAY,
	THIRDPLAY,
	FOURTHPLAY,
	FIFTHPLAY,
}
