/*
 * Holds the server's own version and the client versions it lists as allowed.
 */
namespace TGServer
{
    public static class SERVERSETTING
    {
        public const int SERVER_VER = 8;
        public static readonly int[] ALLOW_CLIENT_VER = {7,8};

    }
}
