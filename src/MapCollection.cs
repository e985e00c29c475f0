/*
 * Loads a map prefab from Resources by the name at index i.
 */
using System;
using UnityEngine;

[Serializable]
public class MapCollection
{
    public GameObject[] maps;
    public string[] mapNames;

    public GameObject GetMap(int i) {
        return (GameObject)Resources.Load(mapNames[i]);
    }
}
