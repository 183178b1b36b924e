/*
 * The spot where the main screen shows the selected tank; moves a model between render layers.
 */
using UnityEngine;

public class UITankPlace : MonoBehaviour
{
    public static void ChangeLayersRecursively(Transform target, string layer)
    {
        target.gameObject.layer = LayerMask.NameToLayer(layer);
        ResUtil.SetChildLayer(target, layer);
    }
}
