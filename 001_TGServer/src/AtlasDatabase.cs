/*
 * Hands out the shared Chinese font and the sprites and materials named by the data tables and
 * language rows, loaded by path from Resources.
 */
using UnityEngine;

public class AtlasDatabase : MonoSingletonBase<AtlasDatabase>
{
    public Font CommonSimChinaFont;

    public Sprite GetLocalizationSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public Material GetParticleMaterial(string path)
    {
        return Resources.Load<Material>(path);
    }

    public Sprite GetShopGemItemSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public Sprite GetSkinSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }
}
