/*
 * Wraps one LogMessage so that ManagerLogger can hand it to its callback as event arguments.
 */
using TGServer.Server.Util;
using System;

namespace TGServer.Server.MyEventArgs
{
    public class LogMessageEventArgs : EventArgs
    {
  
        public LogMessageEventArgs(LogMessage logMessage)
        {
            this.LogMessage = logMessage;
        }
        public LogMessage LogMessage
        {
            get;
            set;
        }
    }
}
