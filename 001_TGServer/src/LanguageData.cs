/*
 * Stores each text key with its per-language strings in a ScriptableObject asset.
 */
using System;
using UnityEngine;

[Serializable]
public class LanguageData
{
    public string key;
    public string[] languages;
}


public class LanguageDataObject : ScriptableObject
{
    public LanguageData[] dataArray;
}
