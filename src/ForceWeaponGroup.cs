/*
 * Overrides the part's weapon group with a fixed one when the part initializes.
 */
using UnityEngine;
public class ForceWeaponGroup : MonoBehaviour
{
    [SerializeField]
    private int group;

    private void Awake()
    {
        shipPart sp = GetComponent<shipPart>();
        sp.initialize += () => { sp.groupNum = group; };
    }
}
