/*
 * Shows only the entry object whose key matches the player's last language and hides all the rest.
 * Each instance joins a static list in Awake and leaves it in OnDestroy. LocalizeChange walks the
 * list, so every active instance runs its selection again, and inactive ones catch up when next
 * enabled. The key-to-object dictionary is built on first enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalizeGOActivator : MonoBehaviour,ILanguageChange
{
    public static List<ILanguageChange> LocalizeGOActivatorList = new List<ILanguageChange>();

    public string lang_Key;

    public LocalizeGOActivatorInfo[] Infos;
    Dictionary<string, LocalizeGOActivatorInfo> LocalizeGOActivatorInfoDict;
    bool initialized = false;


    public static void LocalizeChange()
    {
        foreach (ILanguageChange go in LocalizeGOActivatorList)
        {
            go.OnLanguageChange();
        }
    }

    public void ForceKeyChange(string key)
    {
        lang_Key = key;
        OnLanguageChange();
    }


    public void OnLanguageChange()
    {
        if (gameObject.activeInHierarchy)
        {
            OnEnable();
        }
    }

    // Use this for initialization
    void Awake()
    {
        LocalizeGOActivatorList.Add(this);
    }

    void initialize()
    {
        initialized = true;
        LocalizeGOActivatorInfoDict = new Dictionary<string, LocalizeGOActivatorInfo>();
        for (int i = 0; i < Infos.Length; i++)
        {
            // Dictionary.Add throws on a repeated Key, so every Infos entry needs a different key.
            LocalizeGOActivatorInfoDict.Add(Infos[i].Key, Infos[i]);
        }
    }

    void OnEnable()
    {
        if (!initialized)
            initialize();

        string lastLanguageKey = MonoSingletonBase<GameData>.instance.GetLastLanuageKey();

        var enu = LocalizeGOActivatorInfoDict.GetEnumerator();
        while (enu.MoveNext())
        {
            // Only the entry's own Key is compared. If no key matches, every object is
            // deactivated.
            if (enu.Current.Value.Key.Equals(lastLanguageKey))
            {
                enu.Current.Value.GO.SetActive(true);
            }
            else
            {
                enu.Current.Value.GO.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        LocalizeGOActivatorList.Remove(this);
    }
}
