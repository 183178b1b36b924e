/*
 * Exposes the promotional platform's native functions to C# as public static wrappers. Each
 * wrapper passes its arguments unchanged to an extern bound to the statically linked __Internal
 * library. Nothing is checked or returned on the C# side.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class AlvaraPromoUnity
{
    /// <summary>
    /// Key, secret, channel ID and flag go straight through without any checks, including for null.
    /// </summary>
    public static void initWithAppkey(string appkey, string appsecret, string chanelID, bool flag)
    {
        _initWithAppkey(appkey, appsecret, chanelID, flag);
    }

    public static void showPushPlatWithShowType()
    {
        _showPushPlatWithShowType();
    }

    public static void getTaskList()
    {   
        _getTaskList();
    }

    public static void getAward()
    {
        _getAward();
    }

    public static void commitTaskWithEventID(string eventID)
    {
        _commitTaskWithEventID(eventID);
    }

    //调用自定义平台的.a或.framework里的函数，不要混淆
    [DllImport("__Internal")]
    private static extern void _initWithAppkey(string appkey, string appsecret, string chanelID, bool flag);

    [DllImport("__Internal")]
    private static extern void _showPushPlatWithShowType();

    [DllImport("__Internal")]
    private static extern void _getAward();

    [DllImport("__Internal")]
    private static extern void _getTaskList();

    [DllImport("__Internal")]
    private static extern void _commitTaskWithEventID(string eventID);
}
