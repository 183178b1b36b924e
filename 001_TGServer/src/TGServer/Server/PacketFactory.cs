/*
 * Maps a received packet type to a command object that handles it. Every call builds a new
 * instance, and nothing is cached.
 */
using System;
using TGServer.Server.Commands;
using TGServer.Library;

namespace TGServer.Server
{
    class PacketFactory
    {
        public static ICommand GetCommand(PacketType packetType)
        {
            ICommand result;

            switch (packetType)
            {
                case PacketType.Login:

                    result = new LoginCommand();

                    break;

                case PacketType.Move:

                    result = new MoveCommand();

                    break;

                case PacketType.Fire:

                    result = new FireCommand();

                    break;
                case PacketType.Dash:

                    result = new DashCommand();

                    break;
                case PacketType.TOPRANK:

                    // Only some commands receive the packet type. PLAYERNAME gets it as a literal
                    // that equals packetType in that case.
                    result = new TopRankCommand(packetType);
                    break;
                case PacketType.PLAYERNAME:

                    result = new PlayerNameCommand(PacketType.PLAYERNAME);

                    break;
                // The three upgrade types share one command class, and the type is passed in so
                // each instance carries which upgrade arrived.
                case PacketType.UPGRADE_DMG:
                case PacketType.UPGRADE_RELOAD:
                case PacketType.UPGRADE_HP:

                    result = new UpgradeCommand(packetType);

                    break;
                default:
                    // Types not listed here throw rather than return null, so callers must pass
                    // only handled types or catch the exception.
                    throw new ArgumentOutOfRangeException("packetType -> " + packetType);

            }

            return result;
        }
    }
}
