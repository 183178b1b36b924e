/*
 * Swaps an Image's sprite to match the current language. GameData turns the key into a sprite
 * path, which is loaded from Resources or AtlasDatabase, and the image is then set to native size.
 * The last path is remembered, so a refresh that gives the same path does nothing. A different
 * path first clears the old sprite and notifies TankClient3 that a resource is unused. Instances
 * join a static list so LocalizeChange can refresh them all.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class LocalizeImage : MonoBehaviour,ILanguageChange
{
    public static List<ILanguageChange> LocalizeImageList = new List<ILanguageChange>();
    public string lang_Key;
    public string andCHINA_Key;

    public bool fromAtlasDB = true;

    string oldSpritePath = string.Empty;
    Image thisImage;
    public static void LocalizeChange()
    {
        foreach (ILanguageChange go in LocalizeImageList)
        {
            go.OnLanguageChange();
        }
    }

    public void ForceKeyChange(string key)
    {
        lang_Key = key;
        OnLanguageChange();
    }

    /// <summary>
    /// Unlike the text components, this refreshes even while the object is inactive.
    /// </summary>
    public void OnLanguageChange()
    {
        OnEnable();
    }

    // Use this for initialization
    void Awake()
    {
        LocalizeImageList.Add(this);
        thisImage = GetComponent<Image>();
    }
	
    void OnEnable()
    {
        // For any other channel id, a non-empty andCHINA_Key overwrites lang_Key on every enable,
        // which also replaces a key set through ForceKeyChange.
        if (FrontEnd.CHANNELOPTIONS.sZYID != "zw001")
        {
            if (!string.IsNullOrEmpty(andCHINA_Key))
            {
                lang_Key = andCHINA_Key;
            }
        }

        if (!string.IsNullOrEmpty(lang_Key))
        {
            string spritePath = MonoSingletonBase<GameData>.instance.GetLanguage(lang_Key);

            // An empty remembered path means no sprite has been assigned yet, so nothing needs
            // releasing.
            if (string.IsNullOrEmpty(oldSpritePath))
            {
                oldSpritePath = spritePath;
                if (!fromAtlasDB)
                {
                    thisImage.sprite = Resources.Load<Sprite>(spritePath);
                }
                else
                {
                    thisImage.sprite = AtlasDatabase.instance.GetLocalizationSprite(spritePath);
                }
                thisImage.SetNativeSize();
            }
            else //兩圖檔的內容不是都相同才要更換
            {

                if (!spritePath.Equals(oldSpritePath))
                {
                    releaseResources();
                    oldSpritePath = spritePath;

                    if (!fromAtlasDB)
                    {
                        thisImage.sprite = Resources.Load<Sprite>(spritePath);
                    }
                    else
                    {
                        thisImage.sprite = AtlasDatabase.instance.GetLocalizationSprite(spritePath);
                    }
                    thisImage.SetNativeSize();
                }

            }

        }
    }


    void releaseResources()
    {
        // TankClient3 is notified only when a sprite was actually cleared.
        if (null != thisImage.sprite)
        {
            thisImage.sprite = null;

            if (null != TankClient3.instance)
                TankClient3.instance.NotifyUnusedResource();
        }
    }
    void OnDestroy()
    {
        releaseResources();

        LocalizeImageList.Remove(this);
    }
}
