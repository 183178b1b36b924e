/*
 * One game server as the master server lists it: id, display name and the endpoints to connect to.
 */
using System.Net;

namespace TGServerCommon
{
	public class GameServerInfo
	{
		public long id;
		public string gameServerName;
		public IPEndPoint[] hostInfo;
	}
}
