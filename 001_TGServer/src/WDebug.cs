/*
 * Developer server override, used instead of the listed server when the channel option bDEVWENEE is set.
 * A developer build fills it in; nothing is set here.
 */
public static class WDebug
{
	public static string DEVADDRESS;
	public static int DEVPORT;
}
