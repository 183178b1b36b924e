/*
 * Swaps a particle renderer's material to match the current language. GameData turns the key into
 * a material path, and the material is fetched from AtlasDatabase. The last path is remembered, so
 * a refresh with the same path keeps the current material. A new path clears the old one and
 * notifies TankClient3 first. Instances join a static list that LocalizeChange walks, and unlike
 * the text components they refresh whether or not they are active.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ParticleSystem))]
public class LocalizeParticleSystem : MonoBehaviour, ILanguageChange
{
    public static List<ILanguageChange> LocalizePartSysList = new List<ILanguageChange>();

    public string lang_Key;


    string oldMaterialPath = string.Empty;
    ParticleSystemRenderer thisPartSysRenderer;
    public static void LocalizeChange()
    {
        foreach (ILanguageChange go in LocalizePartSysList)
        {
            go.OnLanguageChange();
        }
    }

    public void OnLanguageChange()
    {
        OnEnable();
    }

    // Use this for initialization
    void Awake()
    {
        LocalizePartSysList.Add(this);
        thisPartSysRenderer = GetComponent<ParticleSystemRenderer>();
    }

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(lang_Key))
        {
            string materialPath = MonoSingletonBase<GameData>.instance.GetLanguage(lang_Key);

            if (string.IsNullOrEmpty(oldMaterialPath))
            {
                oldMaterialPath = materialPath;
                thisPartSysRenderer.material = AtlasDatabase.instance.GetParticleMaterial(materialPath);
            }
            else //兩圖檔的內容不是都相同才要更換
            {

                // A matching path skips both the release and the reload.
                if (!materialPath.Equals(oldMaterialPath))
                {
                    releaseResources();
                    oldMaterialPath = materialPath;
                    thisPartSysRenderer.material = AtlasDatabase.instance.GetParticleMaterial(materialPath);
                }

            }

        }
    }

    void releaseResources()
    {
        // TankClient3 is notified only when a material was actually cleared.
        if (null != thisPartSysRenderer.material)
        {
            thisPartSysRenderer.material = null;

            if (null != TankClient3.instance)
                TankClient3.instance.NotifyUnusedResource();
        }
    }

    void OnDestroy()
    {
        releaseResources();
        LocalizePartSysList.Remove(this);
    }
}
