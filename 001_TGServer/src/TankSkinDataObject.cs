/*
 * The tank skin table. dataIDByViewID maps a shop position to its row in dataArray.
 */
using System;
using UnityEngine;

[Serializable]
public class TankSkinData
{
    public enum PayType
    {
        FREE,
        PAY,
        PAYGEM
    }

    public string id;
    public string texturePath;
    public string shopIconPath;
    public int viewIndex;
    public int price;
    public PayType type;
}

public class TankSkinDataObject : ScriptableObject
{
    public TankSkinData[] dataArray;
    public int[] dataIDByViewID;
}
