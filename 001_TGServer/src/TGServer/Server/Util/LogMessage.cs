/*
 * One log entry: a tag such as "[SERVER]", the text, an error flag and the local time. The time is
 * stamped when the object is constructed, not when it is printed.
 */
using System;

namespace TGServer.Server.Util
{
    public class LogMessage
    {
        public LogMessage()
        {
            this.date = DateTime.Now;
        }
        public string Id
        {
            get;
            set;
        }
        public string Message
        {
            get;
            set;
        }
        public bool isError
        {
            get;
            set;
        }
        public DateTime date
        {
            get;
            set;
        }
    }
}
