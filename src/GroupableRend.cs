using UnityEngine;

/// <summary>
/// A part renderer that the ship folds into one combined mesh per mesh group; vStart and vEnd are
/// its vertex range in that mesh once combined.
/// </summary>
public class GroupableRend : MonoBehaviour
{
    public int meshGroup;
    [System.NonSerialized] public int vStart;
    [System.NonSerialized] public int vEnd;
}
