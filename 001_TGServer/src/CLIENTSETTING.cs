/*
 * Client settings filled from the channel options at start (FrontEnd.Awake): the master server address.
 */
public static class CLIENTSETTING
{
	public static string MASTERSERVER_ADDR;
	public static int MASTERSERVER_PORT;
}
