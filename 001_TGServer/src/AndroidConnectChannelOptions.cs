/*
 * Carries one build channel's settings: server endpoints, an interstitial ad unit id, platform
 * numbers and feature switches. FrontEnd.Awake replaces the default instance with one parsed from
 * JSON that the Android side supplies, then copies the endpoints into the client's shared
 * settings.
 */
using UnityEngine;

[System.Serializable]
public class AndroidConnectChannelOptions
{
    /// <summary>
    /// FrontEnd compares this channel id with this same default value to choose between its two
    /// startup paths.
    /// </summary>
    public string sZYID = "zw001";
    public string sZPLAYSDK = "YOUR_ALVARA_APP_ID";
    public string sYUMINTERAD;
    public string sMASTERSERVER_ADDRESS = "gameapi.example";
    public int iMASTERSERVER_PORT = 45001;
    public string sAPISERVER_ADDRESS = "http://gameapi.example";
    public int iLOGIN_SUPPORT_PLATFORM;
    public int iPAY_SUPPORT_PLATFORM;
    public bool bINIT = true;
    public bool bLOGIN = true;
    public bool bDOPAY = true;
    public bool bLOGOUT = false;
    public bool bSWITCHUSER = false;
    public bool bSUBMITEXTENDDATA = true;
    public bool bUSERCENTER = false;
    public bool bUSERFEEDBACK = false;
    public bool bQUIT = false;
    public bool bLOGO = false;
    public bool bLAUNCHICON = false;

    public bool bFLOATINGMENU = true;
    public bool bCAN_SHARE = true;
    public bool bCAN_SHARE_PHOTO = true;
    public bool bCAN_YUMIINTERST_AD = false;
    public bool bDEVWENEE = false;
}
