using UnityEngine;

// Makes the flags that mark a clan on the map.
public class FlagGenerator : MonoBehaviour
{
    // A clan's flag: the material of its territory borders and of its map blip.
    [System.Serializable]
    public class Flag
    {
        public Material borderMaterial;
        public Material blipCoreMaterial;
    }
}
