/*
 * Instantly kills the part on this object when the linked parent part is disabled.
 */
using UnityEngine;
public class DestructionChain : MonoBehaviour
{
    [SerializeField]
    private shipPart parentPart;

    private void Awake()
    {
        parentPart.disablePart += PartDestroyed;
    }

    private void PartDestroyed()
    {
        damageManager.instantKillPart(GetComponent<shipPart>());
    }
}
