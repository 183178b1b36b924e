/*
 * Asks the master server at CLIENTSETTING's address for the live game servers (Lidgren unconnected
 * messages: RequestHostList, answered by HostList = int n, n x (long id, string name, endpoint))
 * and hands the first one, or null, back on the main thread.
 */
using System;
using System.Net;
using Lidgren.Network;

namespace TGServerCommon
{
	public enum MasterServerMessageType : byte
	{
		RequestHostList,
		HostList,
	}

	public class MasterServerManager
	{
		public const string APPID = "TankGameMaster";
		public static readonly MasterServerManager Instance = new MasterServerManager();

		private NetClient masterClient;
		private GameServerInfo lastHost;

		public void Init()
		{
			if (masterClient != null)
				return;

			NetPeerConfiguration config = new NetPeerConfiguration(APPID);
			config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
			masterClient = new NetClient(config);
			masterClient.Start();
		}

		// Waits up to 3 s on a worker thread. useLastHost answers the server found last time without asking.
		public void UpdateFromMasterServer(Action<bool, GameServerInfo> callback, bool useLastHost)
		{
			if (useLastHost && lastHost != null)
			{
				callback(true, lastHost);
				return;
			}
			Init();
			Loom.RunAsync(() =>
			{
				bool isMasterAlive = false;
				GameServerInfo host = null;
				try
				{
					IPEndPoint master = NetUtility.Resolve(CLIENTSETTING.MASTERSERVER_ADDR, CLIENTSETTING.MASTERSERVER_PORT);
					NetOutgoingMessage request = masterClient.CreateMessage();
					request.Write((byte)MasterServerMessageType.RequestHostList);
					masterClient.SendUnconnectedMessage(request, master);

					DateTime until = DateTime.Now.AddSeconds(3);
					while (!isMasterAlive && DateTime.Now < until)
					{
						NetIncomingMessage inc = masterClient.WaitMessage(100);
						if (inc == null)
							continue;
						if (inc.MessageType == NetIncomingMessageType.UnconnectedData && inc.ReadByte() == (byte)MasterServerMessageType.HostList)
						{
							isMasterAlive = true;
							int count = inc.ReadInt32();
							for (int i = 0; i < count; i++)
							{
								GameServerInfo info = new GameServerInfo();
								info.id = inc.ReadInt64();
								info.gameServerName = inc.ReadString();
								info.hostInfo = new IPEndPoint[] { inc.ReadIPEndPoint() };
								if (host == null)
									host = info;
							}
						}
						masterClient.Recycle(inc);
					}
				}
				catch (Exception e)
				{
					UnityEngine.Debug.Log("MasterServer : " + e.Message);
				}
				lastHost = host;
				Loom.QueueOnMainThread(() => callback(isMasterAlive, host));
			});
		}
	}
}
