/*
 * Central logger reached through getInstance. Each Add method wraps its text in a LogMessage with
 * an Id tag and passes it to the static NewLogMessageEvent callback, which ServerManager points at
 * Unity's console. Messages are dropped when no callback is set, and debug messages are also
 * dropped unless IsDebugEnabled is true.
 */
using System;
using TGServer.Server.MyEventArgs;
using TGServer.Server.Util;

namespace TGServer.Server.Managers
{
    public class ManagerLogger
    {
     
        public static bool IsDebugEnabled
        {
            get;
            set;
        }
        public static Action<LogMessageEventArgs> NewLogMessageEvent;        

        private static ManagerLogger instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static ManagerLogger getInstance()
        {
            if (instance == null)
            {
                instance = new ManagerLogger();
            }
            return instance;
        }

        public ManagerLogger()
        {
        }

        public void AddLogMessage(LogMessage logMessage)
        {
            // The null check lets any Add method be called before a callback is assigned, with no
            // exception.
            if (NewLogMessageEvent != null)
            {
             
                NewLogMessageEvent(new LogMessageEventArgs(logMessage));

            }


        }
        void AddLogMessage(string id, string message)
        {
            AddLogMessage(new LogMessage()
            {
                Id = id,
                Message = message
            });
        }

        public void AddLogServer(string message)
        {
            AddLogMessage(new LogMessage()
            {
                Id = "[SERVER]",
                Message = message
            });
        }
        public void AddLogDebug(string message)
        {
            if (IsDebugEnabled)
            {
                AddLogMessage(new LogMessage()
                {
                    Id = "[DEBUG]",
                    Message = message
                });
            }


        }
        public void AddLogError(string message)
        {
            // isError lets a listener tell errors apart, though ServerManager's callback prints
            // only the Message.
            AddLogMessage(new LogMessage()
            {
                Id = "[ERROR]",
                Message = message,
                isError = true
            });

        }
    }
}
