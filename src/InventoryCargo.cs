using UnityEngine;

/// <summary>The cargo tool a player holds: the parcel they carry.</summary>
public class InventoryCargo : MonoBehaviour
{
    public CargoParcel cargoParcel;
}
