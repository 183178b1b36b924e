/*
 * The achievement table: each row names its Google Play key, its goal and the tank it unlocks.
 */
using UnityEngine;
using TGDataCommon;

public class AchivementDataObject : ScriptableObject
{
    public AchivementData[] dataArray;
}
