/*
 * Holds one cosmetic part's data and the parent slot it attaches to.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PlayerCosmeticAnchor : MonoBehaviour
{
    public PlayerDummy.CosmeticPart cosmeticInformation;
    public int parentIndex;
}
