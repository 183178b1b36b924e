/*
 * Hosts one GameRoom behind a Lidgren server with the app id "TankGame". Init starts the socket and
 * the room's update thread; Run pumps the network: hails are approved, data messages go to
 * GameRoom.Data and a closed connection becomes a DeadCommand. The game data is the bundled
 * GameDataObject asset, with its settings lists applied as GameData does; the tables the client
 * cached from its last multiplayer login ("/lgd") take precedence, keeping the asset's AI rows,
 * which that file lacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Lidgren.Network;
using TGDataCommon;
using TGServer.Server.Commands;
using TGServer.Server.Managers;
using UnityEngine;

namespace TGServer.Server
{
    public class GameServer
    {
        public static int singleServerPort = 14242;
        public static string singleServerAddress = IPAddress.Loopback.ToString();

        public NetServer NetServer { get; private set; }
        public float _mapRadius;
        public TGDatacontainer GameDataContainer;
        public List<string> DummyNames;
        public GameRoom Room { get; private set; }

        private ManagerLogger _logger;
        private string _name;
        private Thread roomThread;
        private bool isCancel;

        /// <summary>
        /// A null address or port means the single-player server's.
        /// </summary>
        public GameServer(ManagerLogger logger, string address, int? port, int maxConnections, float mapRadius, string name)
        {
            _logger = logger;
            _mapRadius = mapRadius;
            _name = name;

            GameDataObject gameData = Resources.Load<GameDataObject>("Data/GameDataObject");
            for (int i = 0; i < gameData.gameSettingKey.Count; i++)
                gameData.data.gameSetting.SetData(gameData.gameSettingKey[i], gameData.gameSettingValue[i]);
            GameDataContainer = gameData.data;
            DummyNames = gameData.dummyNames;
            string cached = TankClient3.DATAPATH + "/lgd";
            if (File.Exists(cached))
            {
                try
                {
                    TGDatacontainer lastData = TGDatacontainer.LoadData<TGDatacontainer>(cached);
                    lastData.aiData = GameDataContainer.aiData;
                    GameDataContainer = lastData;
                }
                catch (Exception e)
                {
                    _logger.AddLogError("lgd " + e.Message);
                }
            }

            NetPeerConfiguration config = new NetPeerConfiguration("TankGame");
            config.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
            config.LocalAddress = IPAddress.Parse(address ?? singleServerAddress);
            config.Port = port ?? singleServerPort;
            config.MaximumConnections = maxConnections;
            NetServer = new NetServer(config);
        }

        public void Init()
        {
            NetServer.Start();
            Room = new GameRoom(_name, this, _logger);
            StartRoom();
            _logger.AddLogServer("Server started " + NetServer.Port);
        }

        private void StartRoom()
        {
            roomThread = new Thread(Room.Update) { IsBackground = true, Name = "GameRoom " + _name };
            roomThread.Start();
        }

        public void Run()
        {
            while (!isCancel)
            {
                NetIncomingMessage inc = NetServer.WaitMessage(100);
                if (inc == null)
                    continue;
                switch (inc.MessageType)
                {
                    case NetIncomingMessageType.ConnectionApproval:
                        inc.SenderConnection.Approve();
                        break;
                    case NetIncomingMessageType.Data:
                        Room.Data(inc);
                        break;
                    case NetIncomingMessageType.StatusChanged:
                        NetConnectionStatus status = (NetConnectionStatus)inc.ReadByte();
                        _logger.AddLogDebug(inc.SenderConnection.RemoteEndPoint + " " + status);
                        if (status == NetConnectionStatus.Disconnected)
                            Room.AddDeadCommand(new DeadCommand(inc.SenderConnection, Room));
                        break;
                    case NetIncomingMessageType.WarningMessage:
                    case NetIncomingMessageType.ErrorMessage:
                        _logger.AddLogError(inc.ReadString());
                        break;
                    default:
                        _logger.AddLogDebug(inc.MessageType.ToString());
                        break;
                }
                NetServer.Recycle(inc);
            }
        }

        public void SaveBotData()
        {
            Room.SaveBotData();
        }

        /// <summary>
        /// Also closes the connections and waits until they are gone: Lidgren 1.0.2's Shutdown resets a live
        /// connection's channels and then handles the acks still queued for it, and a late ack of a channel's first
        /// message throws on its network thread, which ends the process. A closed connection is dropped safely.
        /// </summary>
        public void CancelRoom()
        {
            isCancel = true;
            Room.CancelRoom();
            foreach (NetConnection conn in NetServer.Connections)
                conn.Disconnect("dead");
            for (int i = 0; i < 100 && NetServer.ConnectionsCount > 0; i++)
                Thread.Sleep(10);
        }

        /// <summary>
        /// Pausing stops the room's update thread; resuming waits for it to end and starts it again
        /// on the same room.
        /// </summary>
        public void SetPause(bool isPause)
        {
            if (isPause)
            {
                Room.CancelRoom();
            }
            else if (Room.isCancelRoom && !isCancel)
            {
                roomThread.Join();
                Room.isCancelRoom = false;
                StartRoom();
            }
        }
    }
}
