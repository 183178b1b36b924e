/*
 * How a toast reads its key: a localisation key, the literal text, or a localised image.
 */
public enum NotificationType
{
	LOCTEXT,
	KEYISTEXT,
	LOCIMAGE,
}
