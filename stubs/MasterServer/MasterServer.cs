// Stand-in for the game's master server: answers MasterServerManager's host-list request (Lidgren unconnected
// messages, app id MasterServerManager.APPID) and hosts the listed game server itself, the project's own GameServer.
// Addresses come from the channel options the device stand-in gives the game: the master listens on
// sMASTERSERVER_ADDRESS:iMASTERSERVER_PORT, the game server on the same address at iMASTERSERVER_PORT + 1.
// "--no-servers" lists no server (the client then plays single-player). Runs until stopped.
using System;
using System.Net;
using Lidgren.Network;
using TGServer.Server;
using TGServer.Server.Managers;
using TGServerCommon;
using UnityEngine;

static class MasterServer
{
	static void Main(string[] args)
	{
		AndroidConnectChannelOptions options = JsonUtility.FromJson<AndroidConnectChannelOptions>((string)AndroidDevice.Call("MainActivity", null, "GetAndroidConnectChannelOptions", typeof(string), null));
		IPAddress address = NetUtility.Resolve(options.sMASTERSERVER_ADDRESS);
		IPEndPoint gameEndPoint = null;

		if (Array.IndexOf(args, "--no-servers") < 0)
		{
			TankClient3.DATAPATH = Application.persistentDataPath;
			ManagerLogger.NewLogMessageEvent = e => Console.WriteLine("[SERVER]" + e.LogMessage.Message);
			gameEndPoint = new IPEndPoint(address, options.iMASTERSERVER_PORT + 1);
			GameServer game = new GameServer(ManagerLogger.getInstance(), address.ToString(), gameEndPoint.Port, 500, 200.0f, "multi");
			game.Init();
			new System.Threading.Thread(game.Run) { IsBackground = true }.Start();
		}

		NetPeerConfiguration config = new NetPeerConfiguration(MasterServerManager.APPID);
		config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
		config.LocalAddress = address;
		config.Port = options.iMASTERSERVER_PORT;
		NetPeer master = new NetPeer(config);
		master.Start();
		Console.WriteLine("Master server on " + address + ":" + config.Port + ", game server " + (gameEndPoint == null ? "none" : gameEndPoint.ToString()));

		while (true)
		{
			NetIncomingMessage inc = master.WaitMessage(1000);
			if (inc == null)
				continue;
			if (inc.MessageType == NetIncomingMessageType.UnconnectedData && inc.ReadByte() == (byte)MasterServerMessageType.RequestHostList)
			{
				NetOutgoingMessage reply = master.CreateMessage();
				reply.Write((byte)MasterServerMessageType.HostList);
				reply.Write(gameEndPoint == null ? 0 : 1);
				if (gameEndPoint != null)
				{
					reply.Write(1L);
					reply.Write("TankGame " + gameEndPoint.Port);
					reply.Write(gameEndPoint);
				}
				master.SendUnconnectedMessage(reply, inc.SenderEndPoint);
			}
			master.Recycle(inc);
		}
	}
}
