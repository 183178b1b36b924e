/*
 * Event arguments that carry only the username of a player.
 */
using System;

namespace TGServer.Server.MyEventArgs
{
    public class NewPlayerEventArgs : EventArgs
    {
        public NewPlayerEventArgs(string username)
        {
            this.Username = username;
        }

        public string Username
        {
            get;
            set;
        }
    }
}
