/*
 * Sets a TextMeshPro label to the GameData string for lang_Key each time it is enabled. An active
 * label also refreshes when LocalizeChange walks the shared static list. ForceKeyChange swaps the
 * key and refreshes at once if the label is active.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizeTMPText : MonoBehaviour,ILanguageChange 
{
    public static List<ILanguageChange> LocalizeTextList = new List<ILanguageChange>();
    TextMeshProUGUI thisText;
    public string lang_Key;

    public TextMeshProUGUI ThisText
    {
        get { return thisText; }
    }

    public static void LocalizeChange()
    {
        foreach (ILanguageChange go in LocalizeTextList)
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
        LocalizeTextList.Add(this);
        thisText = GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        // An empty key leaves whatever text the label already shows.
        if (!string.IsNullOrEmpty(lang_Key))
        {
            thisText.text =  MonoSingletonBase<GameData>.instance.GetLanguage(lang_Key);
        }
    }

    void OnDestroy()
    {
        LocalizeTextList.Remove(this);
    }

}
