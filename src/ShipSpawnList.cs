using UnityEngine;

/// <summary>A shared list of ships a spawn set draws from.</summary>
public class ShipSpawnList : ScriptableObject
{
    public CellData.ShipSpawn[] spawns;
}
