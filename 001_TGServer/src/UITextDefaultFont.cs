/*
 * On each enable, sets the font of this object's Text, or of its TextPic when there is no Text, by
 * the user's last language. Simplified Chinese gets the shared font from AtlasDatabase, and every
 * other language gets the built-in Arial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UITextDefaultFont : MonoBehaviour
{
    Text thisText;
    UnityEngine.UI.Extensions.TextPic thisTextPic;

    void OnEnable()
    {
        // Components are looked up only while both caches are empty, so the first enable decides
        // which one is used.
        if(null == thisText && null == thisTextPic)
        {
            thisText = GetComponent<Text>();
            thisTextPic = GetComponent<UnityEngine.UI.Extensions.TextPic>();
        }
        if (GameData.instance.userData.LastLanguage != SystemLanguage.ChineseSimplified)
        {
            if (null != thisText)
            {
                thisText.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
            }
            else if (null != thisTextPic)
            {
                thisTextPic.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
            }
        }
    else
    {
            if (null != thisText)
            {
                thisText.font = AtlasDatabase.instance.CommonSimChinaFont;
            }
            else if (null != thisTextPic)
    {
                thisTextPic.font = AtlasDatabase.instance.CommonSimChinaFont;
            }
        }
    }

}
