using UnityEngine;

/// <summary>On a cell's extra-props prefab: the cloud containers the cell switches by quality.</summary>
public class ExtraPropsLinker : MonoBehaviour
{
    public GameObject hqCloudContainer;
    public GameObject lqCloudContainer;
}
