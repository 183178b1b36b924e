/*
 * The game-balance asset (Resources/Data/GameDataObject) the GameData prefab and the game server
 * read: the data tables, the game settings as key/value lists that GameData.Awake copies into
 * data.gameSetting, and the names the server gives its bots.
 */
using System;
using System.Collections.Generic;
using TGDataCommon;
using UnityEngine;

public class GameDataObject : ScriptableObject
{
    public List<string> gameSettingKey;
    public List<int> gameSettingValue;
    public TGDatacontainer data;
    public List<string> dummyNames;

    public TankData[] getTankData
    {
        get { return data.tankData; }
    }

    public ProjectileData[] getRangeData
    {
        get { return data.projectileData; }
    }

    public TankData GetTankRecord(string id)
    {
        return Array.Find(data.tankData, t => t.id == id);
    }

    public TankData GetTankRecordByOrderID(int order)
    {
        return Array.Find(data.tankData, t => t.order == order);
    }

    public ShopData GetShopDataByTankID(string tankID)
    {
        return Array.Find(data.shopData, s => s.data_id == tankID);
    }

    public ProjectileData GetProjectileRecord(string id)
    {
        return data.GetProjectileByID(id);
    }
}
