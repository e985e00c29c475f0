/*
 * Keeps one shared instance, bpf, of prefab and cargo lookup tables set in the inspector:
 * stockpile caps, cost deductions and the cargo pools used for random deliverables, rewards,
 * cargo-ship and smuggling loads. The random pickers come in pairs, one drawing from
 * UnityEngine.Random and one from a supplied System.Random, so a seeded generator gives repeatable
 * picks. Ship mass and cost are rebuilt from a save by using each object ID as an index into
 * prefabs.
 */
using UnityEngine;

public class buildPrefabs : MonoBehaviour
{
    public static buildPrefabs bpf;
    public GameObject[] prefabs;

    [SerializeField] int[] resourceStockpileCaps;
    [SerializeField] int[] resourceCostDeductions;
    [SerializeField] CargoParcel.CargoItem[] deliverableCargo;
    [SerializeField] CargoParcel.CargoItem[] rewardCargo;
    [SerializeField] CargoParcel.CargoItem[] cargoShipCargo;
    [SerializeField] CargoParcel.CargoItem[] smugglingCargo;

    public void Awake()
    {
        // The first instance becomes bpf; any later one destroys its whole GameObject.
        if (bpf == null)
            bpf = this;
        else
            Destroy(this.gameObject);
    }

    public int ClampStockpileValue(int v, int cargo)
    {
        return Mathf.Clamp(v, 0, resourceStockpileCaps[cargo]);
    }

    public int GetCostDeduction(CargoParcel.CargoItem cargo)
    {
        return GetCostDeduction((int)cargo);
    }

    public int GetCostDeduction(int cargo)
    {
        // Cargo indices past the end of the deductions table have no deduction.
        if(cargo >= resourceCostDeductions.Length)
        {
            return 0;
        }

        return resourceCostDeductions[cargo];
    }

    public int UnboxParcel(CargoParcel.CargoItem cargo, out int resource)
    {
        return UnboxParcel((int)cargo, out resource);
    }

    public int UnboxParcel(int cargo, out int resource)
    {
        // A negative cargo index means no parcel: capacity and resource are both 0.
        if(cargo < 0)
        {
            resource = 0;
            return 0;
        }

        resource = (int)CargoParcel.allCargoDatas.cargoDatas[cargo].givesResource;
        return CargoParcel.allCargoDatas.cargoDatas[cargo].capacity;
    }

    public int GetRandomSmugglingCargo(System.Random r)
    {
        return (int)smugglingCargo[r.Next(smugglingCargo.Length)];
    }

    public int GetRandomShipCargo(System.Random r)
    {
        return (int)cargoShipCargo[r.Next(cargoShipCargo.Length)];
    }

    public CargoParcel.CargoItem GetRandomShipCargo()
    {
        return cargoShipCargo[UnityEngine.Random.Range(0, cargoShipCargo.Length)];
    }

    public int GetRandomDeliverable()
    {
        return (int)deliverableCargo[UnityEngine.Random.Range(0, deliverableCargo.Length)];
    }

    public int GetRandomDeliverable(System.Random r)
    {
        return (int)deliverableCargo[r.Next(deliverableCargo.Length)];
    }

    public int GetRandomDeliverable(System.Random r, int exceptResource)
    {
        // Redraws until the pick differs from exceptResource, so the pool needs at least one other
        // entry for the loop to end.
        int pR = r.Next(deliverableCargo.Length);
        while((int)deliverableCargo[pR] == exceptResource)
        {
            pR = r.Next(deliverableCargo.Length);
        }
        return (int)deliverableCargo[pR];
    }

    public int GetRandomReward()
    {
        return (int)rewardCargo[UnityEngine.Random.Range(0, rewardCargo.Length)];
    }

    public int GetRandomReward(System.Random r)
    {
        return (int)rewardCargo[r.Next(rewardCargo.Length)];
    }

    public int GetRandomReward(System.Random r, int exceptResource)
    {
        int pR = r.Next(rewardCargo.Length);
        while ((int)rewardCargo[pR] == exceptResource)
        {
            pR = r.Next(rewardCargo.Length);
        }
        return (int)rewardCargo[pR];
    }

    public int GetDeliveryCost(int r)
    {
        return CargoParcel.allCargoDatas.cargoDatas[r].goldValue;
    }

    public float GetMassFromSave(SaveData3 ship)
    {
        float f = 0;

        foreach(int i in ship.objID)
        {
            f += prefabs[i].GetComponent<cubeProps>().mass;
        }

        return f;
    }

    /// <summary>
    /// Sums every part's cost into one slot per acquirable cargo, then subtracts each cargo's
    /// deduction, clamping at 0; e.g. a total of 30 with a deduction of 50 becomes 0.
    /// </summary>
    public int[] GetShipCostFromSave(SaveData3 ship)
    {
        int[] cost = new int[CargoParcel.allCargoDatas.acquireableCargoCount];
        foreach (int i in ship.objID)
        {
            prefabs[i].GetComponent<cubeProps>().partCost.AddToTotal(cost, 1);
        }

        int p;
        for (int i = 0; i < cost.Length; i++)
        {
            // Slot i is converted to its cargo id before the deduction lookup, since deductions
            // are indexed by cargo id.
            p = (int)CargoItemExtensions.TransformIndexToCargo(i);
            cost[i] = Mathf.Clamp(cost[i] - GetCostDeduction(p), 0, int.MaxValue);
        }

        return cost;
    }
}
