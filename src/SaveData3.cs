using UnityEngine;

/// <summary>
/// A saved ship design: per part its build prefab id (buildPrefabs.prefabs), its place and turn in
/// the ship's space and its weapon group.
/// </summary>
[System.Serializable]
public class SaveData3
{
    public int[] objID = new int[0];
    public Vector3[] position = new Vector3[0];
    public Quaternion[] rotation = new Quaternion[0];
    public int[] groupNum = new int[0];
}
