/*
 * Sits on a tank model and dresses it in one of the skins of the skin table.
 */
using UnityEngine;

public class TankUpgradeSet : MonoBehaviour
{
    public Renderer[] skinRenderers;
    public int skinIndex;

    public void SetSkin(int skinIndex)
    {
        TankSkinData[] skins = MonoSingletonBase<GameData>.instance.tankSkinData.dataArray;
        if (skinIndex < 0 || skinIndex >= skins.Length)
        {
            skinIndex = 0;
        }
        this.skinIndex = skinIndex;

        Texture texture = Resources.Load<Texture>(skins[skinIndex].texturePath);
        foreach (Renderer r in skinRenderers)
        {
            r.material.mainTexture = texture;
        }
    }
}
