/*
 * The currency shop table: gem packs bought with money, gems for a rewarded ad, and gold bought with gems.
 */
using System;
using UnityEngine;

[Serializable]
public class AlvaRaShopData
{
    public enum Type
    {
        CURRENCY,
        RWDADS,
        EXCHANGE
    }

    public string id;
    public Type type;
    public int rwdQuantity;
    public string rwdType;
    public string googleStoreKey;
    public string platformkey2;
    public string defprice;
    public string defpriceLocale;
    public string defcurrCode;
    public string iconpath;
}

public class AlvaRaShopDataObject : ScriptableObject
{
    public AlvaRaShopData[] dataArray;
}
