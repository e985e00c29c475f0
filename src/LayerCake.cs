using UnityEngine;

/// <summary>
/// A cell's terrain and props. Its trees are numbered in hierarchy order, the order every peer
/// shares, and set up at load.
/// </summary>
public class LayerCake : MonoBehaviour
{
    public Transform treeContainer;
    public GameObject hqCloudContainer;
    public GameObject lqCloudContainer;
    [System.NonSerialized] public pseudoTree[] AllTrees;

    private void Awake()
    {
        AllTrees = GetComponentsInChildren<pseudoTree>(true);
        for (int i = 0; i < AllTrees.Length; i++)
        {
            AllTrees[i].treeID = i;
            AllTrees[i].Initialize();
        }
    }
}
