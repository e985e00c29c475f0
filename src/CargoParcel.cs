using UnityEngine;

/// <summary>
/// A cargo parcel in the world. The server hands out ids; every peer keeps the parcel under the
/// same id in GMData.allParcels, so commands and RPCs name parcels by id.
/// </summary>
public class CargoParcel : MonoBehaviour
{
    // Acquirable resources (the stockpile's slots) come first, gold at 0.
    public enum CargoItem { gold, wood, dragoncrystal, food, supplies, dragoncrystal_1, dragoncrystal_2, pure_dragoncrystal, driedapples, reinforcments }

    public enum CargoDestroyType { purchase, teamExtract, contractReward, teamExtractDismantle, bountyClaimed, cacheClaimed, siegeReward, installationComplete, mountainLairClaimed, transmutationLoopFinish, collectableReferenceReset, acquireableReferenceReset }

    [System.Serializable]
    public class CargoData
    {
        public string cargoName;
        public GameObject prefab;
        public CargoItem givesResource;
        public int capacity = 1;
        public int goldValue = 1;
        public int bonusInfluence;
    }

    /// <summary>The cargo table, an asset loaded from Resources/CargoDatas.</summary>
    public class CargoDatabase : ScriptableObject
    {
        public CargoData[] cargoDatas;
        public int acquireableCargoCount;
    }

    static CargoDatabase database;
    public static CargoDatabase allCargoDatas => database ? database : (database = Resources.Load<CargoDatabase>("CargoDatas"));

    public int id = -1;
    public CargoItem cargoType;
    private bool hidden;
    private Vector2Int cell;
    private bool registered;

    /// <summary>Picked up parcels stay in the world, hidden, until dropped or stored.</summary>
    public bool hiddenBecausePickedUp
    {
        get { return hidden; }
        set { hidden = value; EvaulateIfHidden(); }
    }

    public static CargoParcel GetParcel(int id)
    {
        if (id < 0 || id >= GMData.GMDataScript.allParcels.Length)
            return null;
        return GMData.GMDataScript.allParcels[id];
    }

    /// <summary>Server: spawns a parcel in the first free id; -1 when all ids are taken.</summary>
    public static int SpawnParcel(CargoItem type, Vector3 position)
    {
        CargoParcel[] all = GMData.GMDataScript.allParcels;
        for (int i = 0; i < all.Length; i++)
        {
            if (!all[i])
            {
                SpawnParcelForClient(type, position, i);
                return i;
            }
        }
        return -1;
    }

    public static int SpawnParcel(int type, Vector3 position)
    {
        return SpawnParcel((CargoItem)type, position);
    }

    /// <summary>Makes the parcel the server spawned under this id, replacing a stale one.</summary>
    public static CargoParcel SpawnParcelForClient(CargoItem type, Vector3 position, int id)
    {
        CargoParcel old = GMData.GMDataScript.allParcels[id];
        if (old)
            Destroy(old.gameObject);
        CargoParcel cp = Instantiate(allCargoDatas.cargoDatas[(int)type].prefab, position, Quaternion.identity).GetComponent<CargoParcel>();
        cp.id = id;
        cp.cargoType = type;
        GMData.GMDataScript.allParcels[id] = cp;
        cp.RegisterToCell();
        return cp;
    }

    public static string GetCargoName(int cargo)
    {
        return allCargoDatas.cargoDatas[cargo].cargoName;
    }

    public static string GetResourceName(int resourceIndex)
    {
        return GetCargoName((int)CargoItemExtensions.TransformIndexToCargo(resourceIndex));
    }

    public void EvaulateIfHidden()
    {
        gameObject.SetActive(!hidden);
    }

    /// <summary>Puts the parcel in the player's hands as a cargo tool; false when they can't carry it.</summary>
    public bool PickUp(playerInventory inventory)
    {
        GameObject tool = inventory.pickUpTool(Tool.cargo);
        if (!tool)
            return false;
        tool.GetComponent<InventoryCargo>().cargoParcel = this;
        return true;
    }

    public void RegisterToCell()
    {
        if (!CellManager.cellManager)
            return;
        Vector2Int newCell = CellManager.cellManager.GetCellOfPosition(transform.position);
        if (registered && newCell == cell)
            return;
        CellManager.cellManager.RegisterCargoToCell(this, cell, newCell);
        cell = newCell;
        registered = true;
    }

    private void FixedUpdate()
    {
        // Parcels drift with ships and physics, so their cell is kept up to date.
        if (registered)
            RegisterToCell();
    }

    private void OnDestroy()
    {
        if (registered && CellManager.cellManager)
            CellManager.cellManager.UnregisterCargoToCell(this, cell);
    }
}
