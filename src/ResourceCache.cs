using UnityEngine;

/// <summary>An installation's reward cache; CellManager fills it when the installation is spawned.</summary>
public class ResourceCache : MonoBehaviour
{
    public cubeProps.PartCost cacheContents;
}
