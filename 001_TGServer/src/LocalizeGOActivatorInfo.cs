/*
 * One entry of LocalizeGOActivator: the object shown while the language's LANGUAGE_KEY equals Key.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizeGOActivatorInfo
{
    public string Key;
    public GameObject GO;
}
