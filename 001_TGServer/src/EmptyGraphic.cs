/*
 * A Graphic that draws no geometry but still catches raycasts, blocking touches.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty graphic used for raycasting.
/// 主要是用來拿來作為慢UI當黑幕使用，並攔截玩家觸碰
/// </summary>

public class EmptyGraphic : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
