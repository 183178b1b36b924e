/*
 * Keeps a legacy UI Text in the current language. On enable it chooses a font for the language and
 * then the string for lang_Key. Active instances refresh through the static list when
 * LocalizeChange runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Text))]
public class LocalizeText : MonoBehaviour,ILanguageChange
{
    public static List<ILanguageChange> LocalizeTextList = new List<ILanguageChange>();
    Text thisText;
    public string lang_Key;

    public Text ThisText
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
        thisText = GetComponent<Text>();
    }

    void OnEnable()
    {
        // Any language other than Simplified Chinese gets the built-in Arial font. Simplified
        // Chinese uses the shared font from AtlasDatabase.
        if (MonoSingletonBase<GameData>.instance.userData.LastLanguage != SystemLanguage.ChineseSimplified)
        {
            thisText.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        }
        else
        {
            thisText.font = AtlasDatabase.instance.CommonSimChinaFont;
        }

        // The font is set even when the key is empty, so labels with no key still switch font with
        // the language.
        if (!string.IsNullOrEmpty(lang_Key))
        {
            thisText.text = MonoSingletonBase<GameData>.instance.GetLanguage(lang_Key);
        }
    }

    void OnDestroy()
    {
        LocalizeTextList.Remove(this);
    }
   
}
