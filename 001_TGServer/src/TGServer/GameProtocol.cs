/*
 * Message numbers Tank sends to its own player; the same numbering as PacketType.
 */
namespace TGServer
{
    public enum GameProtocol : byte
    {
        YouAreDead = 20,
        AddKill = 26
    }
}
