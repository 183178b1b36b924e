// Stand-in for the game's master server: answers MasterServerManager's host-list request (Lidgren unconnected
// messages, app id MasterServerManager.APPID) and hosts the listed game server itself, the project's own GameServer.
// Addresses come from the channel options the device stand-in gives the game: the master listens on
// sMASTERSERVER_ADDRESS:iMASTERSERVER_PORT, the game server on the same address at iMASTERSERVER_PORT + 1.
// Run: MasterServer [--no-servers] (lists no server, so the client plays single-player); runs until stopped.
// In-process: MasterServer.Start(listServers) / Stop().
using System;
using System.Net;
using System.Threading;
using Lidgren.Network;
using TGServer.Server;
using TGServer.Server.Managers;
using TGServerCommon;
using UnityEngine;

public static class MasterServer
{
	static NetPeer master;
	static GameServer game;

	static void Main(string[] args)
	{
		Start(Array.IndexOf(args, "--no-servers") < 0);
		Thread.Sleep(Timeout.Infinite);
	}

	public static void Start(bool listServers)
	{
		AndroidConnectChannelOptions options = JsonUtility.FromJson<AndroidConnectChannelOptions>((string)AndroidDevice.Call("MainActivity", null, "GetAndroidConnectChannelOptions", typeof(string), null));
		IPAddress address = NetUtility.Resolve(options.sMASTERSERVER_ADDRESS);
		IPEndPoint gameEndPoint = listServers ? new IPEndPoint(address, options.iMASTERSERVER_PORT + 1) : null;

		if (listServers)
		{
			TankClient3.DATAPATH = Application.persistentDataPath;
			if (ManagerLogger.NewLogMessageEvent == null)
				ManagerLogger.NewLogMessageEvent = e => Console.WriteLine("[SERVER]" + e.LogMessage.Message);
			game = new GameServer(ManagerLogger.getInstance(), address.ToString(), gameEndPoint.Port, 500, 200.0f, "multi");
			game.Init();
			new Thread(game.Run) { IsBackground = true }.Start();
		}

		NetPeerConfiguration config = new NetPeerConfiguration(MasterServerManager.APPID);
		config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
		config.LocalAddress = address;
		config.Port = options.iMASTERSERVER_PORT;
		master = new NetPeer(config);
		master.RegisterReceivedCallback(state => Answer((NetPeer)state, gameEndPoint), new SynchronizationContext());
		master.Start();
		Console.WriteLine("Master server on " + address + ":" + config.Port + ", game server " + (listServers ? gameEndPoint.ToString() : "none"));
	}

	public static void Stop()
	{
		master?.Shutdown("stop");
		if (game != null)
		{
			game.CancelRoom();
			game.NetServer.Shutdown("stop");
		}
		master = null;
		game = null;
	}

	// HostList: int n, n x (long id, string name, endpoint).
	static void Answer(NetPeer peer, IPEndPoint gameEndPoint)
	{
		NetIncomingMessage inc;
		while ((inc = peer.ReadMessage()) != null)
		{
			if (inc.MessageType == NetIncomingMessageType.UnconnectedData && inc.ReadByte() == (byte)MasterServerMessageType.RequestHostList)
			{
				NetOutgoingMessage reply = peer.CreateMessage();
				reply.Write((byte)MasterServerMessageType.HostList);
				reply.Write(gameEndPoint == null ? 0 : 1);
				if (gameEndPoint != null)
				{
					reply.Write(1L);
					reply.Write("TankGame " + gameEndPoint.Port);
					reply.Write(gameEndPoint);
				}
				peer.SendUnconnectedMessage(reply, inc.SenderEndPoint);
			}
			peer.Recycle(inc);
		}
	}
}
