/*
 * Holds an axis-aligned rectangle as its minimum and maximum corner points.
 */
using UnityEngine;
using TGServer.Server;
using Microsoft.Xna.Framework;

public class GridRect {
    public FVector2 min;
    public FVector2 max;
}
