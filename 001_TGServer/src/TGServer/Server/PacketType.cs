/*
 * Message numbers of the game protocol. The first byte of every data message is one of these, and
 * the server sends each on the sequence channel of the same number, so every value stays below 32.
 */
namespace TGServer.Server
{
    public enum PacketType : byte
    {
        Login = 0,
        AllPlayers = 2,
        Move = 8,
        Fire = 9,
        SC_ITEM_DROPPED = 10,
        D_ITEM_ADD_REMOVE = 11,
        D_ITEM_REMOVE_ALL = 12,
        D_ITEM_INFO = 13,
        LoginData = 15,
        SC_UPGRADE_UPDATE = 16,
        UPGRADE_DMG = 17,
        UPGRADE_RELOAD = 18,
        UPGRADE_HP = 19,
        SC_GAMEWORLD_PLAYERDAMAGE = 21,
        Dash = 22,
        BOSS_POSITION = 23,
        BOSS_WARNING = 24,
        BOSS_END = 25,
        SC_UPGRADE_LIST = 27,
        TOPRANK = 28,
        PLAYERNAME = 29,
        BEST_PLAYER = 30,
        SC_GAMEWORLD_PLAYERS_DEAD = 31
    }
}
