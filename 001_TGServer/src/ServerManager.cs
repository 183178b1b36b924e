/*
 * Runs an in-process game server beside the Unity client. ServerStart builds a single GameServer,
 * routes its log output to the main thread and runs its loop on a background thread through Loom.
 * ServerPause and ServerStop save bot data before they pause or shut down. The static
 * currentServer is the only shared state, and null means that no server is running.
 */
using System;
using System.Diagnostics;
using TGServer.Server;
using TGServer.Server.Managers;
using TGServer.Server.MyEventArgs;
using UnityEngine;

public class ServerManager
{
    static ServerManager instance;
    public static GameServer currentServer = null;

    public ServerManager() {


    }

    public static void ServerStart()
    {
        // A second call while a server is running is ignored, so only one server exists at a time.
        if (currentServer != null)
            return;

        UnityEngine.Debug.Log("server start!!");
        ManagerLogger.NewLogMessageEvent = DebugLog;
        ManagerLogger.IsDebugEnabled = false;
        try
        {
            currentServer = new GameServer(ManagerLogger.getInstance(), null, null, 500, 200.0f, "single");
        }
        catch (Exception e)
        {

            UnityEngine.Debug.Log(e);
            return;
        }


        currentServer.Init();      
     
        Loom.RunAsync(currentServer.Run);
    }

    static void DebugLog(LogMessageEventArgs e)
    {
        // Server.Run works on a background thread, so log lines are queued onto Unity's main
        // thread before they are printed.
        Loom.QueueOnMainThread(() => {           

            UnityEngine.Debug.Log("[SERVER]" + e.LogMessage.Message);
        });     
    }


    public static void ServerStop()
    {
        if (currentServer != null)
        {
            currentServer.SaveBotData();            

            if (currentServer != null)
            {
                currentServer.CancelRoom();
                currentServer.NetServer.Shutdown("dead");
            }
        }

        // This is cleared even when no server was running, so the next ServerStart builds a fresh
        // one.
        currentServer = null;
    }

    public static void ServerPause(bool isPause)
    {
        if (currentServer != null)
        {
            if(isPause)
                currentServer.SaveBotData();

            UnityEngine.Debug.Log("Server Pause " + isPause);
            currentServer.SetPause(isPause);
        }
            
    }
}
