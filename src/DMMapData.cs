/*
 * A MapData variant that adds capture beacon positions as 2D points.
 */
using UnityEngine;

public class DMMapData : MapData
{
    public Vector2[] captureBeacons;
}
