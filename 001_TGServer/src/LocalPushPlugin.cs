/*
 * Schedules, repeats and cancels Android local notifications by calling static methods on a Java
 * plugin class through AndroidJavaClass. Each call creates the class wrapper and disposes of it
 * when done.
 */
using System;
using UnityEngine;

public static class LocalPushPlugin
{
    private static bool isInit = false;
    private static string LPAClass = "net.lorvoro.plugin.WLocalPush";

	public static void SetLocalPush(int id, string message, TimeSpan targetTimespan)
    {
        // 밀리초로 변환
        long timeSpan = Convert.ToInt64(targetTimespan.TotalMilliseconds);

        using (AndroidJavaClass wLocalPush = new AndroidJavaClass(LPAClass))
        {
            wLocalPush.CallStatic("SetLocalPush", id, message, timeSpan);
        }
    }
    public static void SetLocalPushRepeating(int id, string message, TimeSpan targetTimespan, TimeSpan repeatTimespan)
    {
        // 밀리초로 변환
        long timeSpan = Convert.ToInt64(targetTimespan.TotalMilliseconds);
        // The repeat interval is converted the same way as the first delay.
        long repeatTime = Convert.ToInt64(repeatTimespan.TotalMilliseconds);

        using (AndroidJavaClass wLocalPush = new AndroidJavaClass(LPAClass))
        {
            wLocalPush.CallStatic("SetLocalPushRepeating", id, message, timeSpan, repeatTime);
        }
    }

    public static void CancelNotification(int id)
    {
        using (AndroidJavaClass wLocalPush = new AndroidJavaClass(LPAClass))
        {
            wLocalPush.CallStatic("CancelNotification", id);
        }
    }
}
