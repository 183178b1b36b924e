/*
 * A player entity with a username and an hp value.
 */
namespace TGServer.Library
{
    public class Player : Entity
    {
        public Player(string username, Position position) : base(position)
        {
            Username = username;
        }
        public Player()
        {
            Position = new Position();
        }
        public string Username { get; set; }

        internal int hp;
    }
}
