/*
 * Button layout of UICommonPopup (UILoadingPopup takes it too).
 */
public enum CommonPopupType
{
	SIMPLE,
	YESNO,
	YESNO_TIMER,
	WAITING,
}
