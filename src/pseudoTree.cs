using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A tree (or other harvestable prop) of a cell's LayerCake, named by its index there. Hits lower
/// its HP on every peer; the server drops its cargo when it falls. Subclasses react to HP changes
/// through DamageEffects/HealEffects.
/// </summary>
public class pseudoTree : MonoBehaviour
{
    public int startHP = 5;
    public float spawnChance = 1f;
    public bool serverManagesHP;
    public bool doNotDespawn;
    public CargoParcel.CargoItem resource = CargoParcel.CargoItem.wood;
    [SerializeField] private ParticleSystem hitEffect;

    [System.NonSerialized] public int treeID = -1;
    [System.NonSerialized] public int maxHP;
    private int hp;
    private bool initialized;

    public int treeHP
    {
        get { return hp; }
        set
        {
            int old = hp;
            hp = value;
            if (!initialized || value == old)
                return;
            if (value < old)
                DamageEffects(value);
            else
                HealEffects(value);
        }
    }

    /// <summary>Runs once; later calls (a reset) do nothing.</summary>
    public void Initialize()
    {
        if (initialized)
            return;
        maxHP = hp = startHP;
        ExtraInitialize();
        initialized = true;
    }

    protected virtual void ExtraInitialize()
    {
    }

    /// <summary>Shows the tree at full HP, turned by the cell's seeded roll so every peer matches.</summary>
    public virtual void Reset(System.Random r)
    {
        Initialize();
        maxHP = startHP;
        treeHP = startHP;
        transform.localRotation = Quaternion.Euler(0f, (float)r.NextDouble() * 360f, 0f);
        gameObject.SetActive(true);
    }

    public void HideTree()
    {
        gameObject.SetActive(false);
    }

    public void ResetForDespawn()
    {
        if (!doNotDespawn)
            treeHP = maxHP;
    }

    /// <summary>The local player's hit: applied here (by the server itself on a host), then sent on.</summary>
    public void DamageTree()
    {
        if (treeID < 0 || treeHP < 1)
            return;
        if (NetworkServer.active)
            ServerReduceHP(playercontrol.localPC.hpModule);
        else if (!serverManagesHP)
            NetworkDamageTree();
        CellData cd = transform.root.GetComponent<CellData>();
        playercontrol.localPC.cmds.CallCmdDamageTree(treeID, (short)cd.location.x, (short)cd.location.y);
    }

    /// <summary>Server: one hit; a felled tree drops a parcel of its resource for everyone.</summary>
    public void ServerReduceHP(playerHP attacker)
    {
        if (!ReduceHP() || treeHP > 0)
            return;
        Vector3 p = transform.position + Vector3.up * 2f;
        int id = CargoParcel.SpawnParcel(resource, p);
        if (id > -1)
            commands.cmds.CallRpcRequestParcel(id, p, (int)resource);
    }

    /// <summary>A hit seen by a client; the server has already counted it in ServerReduceHP.</summary>
    public void NetworkDamageTree()
    {
        if (!NetworkServer.active)
            ReduceHP();
    }

    private bool ReduceHP()
    {
        if (treeHP < 1)
            return false;
        treeHP -= 1;
        if (treeHP < 1)
            HideTree();
        return true;
    }

    public virtual void DamageEffects(int newHP)
    {
        if (hitEffect)
            hitEffect.Play();
    }

    public virtual void HealEffects(int newHP)
    {
    }
}
