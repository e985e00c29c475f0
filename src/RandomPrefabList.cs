/*
 * Rolls each DrawablePrefab entry on its own against spawnChance, from 0 to 1. On success it
 * instantiates one random element of that entry's prefabs under parent. It returns every spawned
 * object, and the list is empty if no roll passes.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomPrefabList : MonoBehaviour {

    public DrawablePrefab [] prefabs;

    public List<GameObject> DrawFromList(Transform parent) {
        List<GameObject> spawnedPrefabs = new List<GameObject>();
        foreach (var p in prefabs)  {
            if(Random.Range(0f, 1f) <= p.spawnChance) {
                spawnedPrefabs.Add(Instantiate(p.prefabs[Random.Range(0, p.prefabs.Length)], parent));
            }
        }

        return spawnedPrefabs;
    }

    [System.Serializable]
    public class DrawablePrefab {
        public GameObject prefab;
        public GameObject [] prefabs;
        public float spawnChance = .5f;
    }
}
