/*
 * A MapData variant holding a 2D path and a height, default 180.
 */
using UnityEngine;

public class EscortMapData : MapData
{
    public Vector2[] path;
    public float pathHeight = 180f;
}
