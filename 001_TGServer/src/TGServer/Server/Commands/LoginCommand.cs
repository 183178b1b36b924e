using System;
using Lidgren.Network;
using TGDataCommon;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// Request: nickname, tank index (byte), level-up flag, flag (byte), skin (byte), resurrection
    /// flag [and TankResurrectionData], client version. Reserves a slot for the player and answers
    /// Login with the uid (9 bits) and LoginData followed by the game settings, level, projectile and
    /// tank rows; then the best player. The tank itself appears on the room's next tick.
    /// </summary>
    public class LoginCommand : Command
    {
        public override void Run()
        {
            string nickname = _inc.ReadString();
            int tankID = _inc.ReadByte();
            bool isLvlUp = _inc.ReadBoolean();
            int flag = _inc.ReadByte();
            int skinID = _inc.ReadByte();
            bool isResurrection = _inc.ReadBoolean();
            TankResurrectionData resurrectionData = null;
            if (isResurrection)
            {
                resurrectionData = new TankResurrectionData();
                _inc.ReadAllFields(resurrectionData);
            }
            int ver = _inc.ReadInt32();

            int slot = _room.FindEmptyEntitySlot();
            if (slot < 0 || Array.IndexOf(SERVERSETTING.ALLOW_CLIENT_VER, ver) < 0)
            {
                _conn.Disconnect(slot < 0 ? "FULL" : "VERSION");
                return;
            }
            _room.AddNewPlayer((uint)slot, tankID, skinID, string.Empty, nickname, flag, _conn, false, isLvlUp, null, isResurrection, resurrectionData, ver);
            _logger.AddLogDebug("Login " + nickname + " : " + slot);

            TGDatacontainer data = _server.GameDataContainer;
            NetOutgoingMessage omsg = _server.NetServer.CreateMessage();
            omsg.Write((byte)PacketType.Login);
            omsg.Write((uint)slot, 9);
            omsg.Write((byte)PacketType.LoginData);
            omsg.Write(data.gameSetting.dict.Count);
            foreach (GameSettingData setting in data.gameSetting.dict)
            {
                omsg.Write(setting.key);
                omsg.Write(setting.value);
            }
            omsg.Write(data.levelNewData.Length);
            foreach (LevelData2 level in data.levelNewData)
                omsg.WriteAllFields(level);
            omsg.Write(data.projectileData.Length);
            foreach (ProjectileData projectile in data.projectileData)
                omsg.WriteAllFields(projectile);
            omsg.Write(data.tankData.Length);
            foreach (TankData tank in data.tankData)
                omsg.WriteAllFields(tank);
            _server.NetServer.SendMessage(omsg, _conn, NetDeliveryMethod.ReliableOrdered, 0);

            // Sent on the login's channel so it arrives after the login answer.
            _server.NetServer.SendMessage(_room._bossManager.BestPlayerMessage(), _conn, NetDeliveryMethod.ReliableOrdered, 0);
        }
    }
}
