using System.Collections.Generic;
using UnityEngine;

// What a player carries: tools by id (one of them in hand), the equipment worn, and the crew's
// contracts in four slots.
public class playerInventory : MonoBehaviour
{
    // A contract as a player's slot holds it.
    public class PlayerContract
    {
        public Contracts.Contract contract;

        public static implicit operator PlayerContract(Contracts.Contract c)
        {
            return c == null ? null : new PlayerContract { contract = c };
        }
    }

    // Indexed by tool id.
    public toolBase[] toolPrefabs = new toolBase[0];
    public Transform hand;
    public int equipedEquipment = -1;
    public List<toolBase> tools = new List<toolBase>();

    readonly Contracts.Contract[] contracts = new Contracts.Contract[4];
    playercontrol pc;

    void Awake()
    {
        pc = GetComponent<playercontrol>();
    }

    // A tool is carried once at most, so a player holding a parcel cannot take another. Tools
    // used up (a parcel put on a pad) are gone from the list.
    public bool CanPickUpTool(int id)
    {
        tools.RemoveAll(t => !t);
        return id >= 0 && id < toolPrefabs.Length && !tools.Exists(t => t.toolID == id);
    }

    public GameObject pickUpTool(Tool tool)
    {
        return pickUpTool((int)tool);
    }

    public GameObject pickUpTool(int id)
    {
        if (!CanPickUpTool(id))
            return null;
        toolBase tool = Instantiate(toolPrefabs[id], hand);
        tools.Add(tool);
        setActiveTool(id);
        return tool.gameObject;
    }

    // Takes the tool with this id in hand, or none with -1; the others see it through the grip.
    public void setActiveTool(int id)
    {
        pc.activeTool = null;
        tools.RemoveAll(t => !t);
        foreach (toolBase t in tools)
        {
            t.gameObject.SetActive(t.toolID == id);
            if (t.toolID == id)
                pc.activeTool = t;
        }
        bool inHand = pc.activeTool;
        pc.cmds.adjustGrip(inHand, inHand ? id : -1);
    }

    // Lets go of every tool; a parcel carried is put down where the player stands.
    public void dropAll()
    {
        foreach (toolBase t in tools)
        {
            InventoryCargo cargo = t.GetComponent<InventoryCargo>();
            if (cargo && cargo.cargoParcel)
                pc.cmds.CallCmdMoveParcel(cargo.cargoParcel.id, transform.position);
            Destroy(t.gameObject);
        }
        tools.Clear();
        setActiveTool(-1);
    }

    public Contracts.Contract GetContract(int slot)
    {
        return contracts[slot];
    }

    // Into the slot given, or else the first one empty or done; -1 when none is free.
    public int AssignContract(Contracts.Contract contract, int slot = -1)
    {
        if (slot < 0)
            slot = System.Array.FindIndex(contracts, c => c == null || c.completed);
        if (slot > -1)
            contracts[slot] = contract;
        return slot;
    }

    // A crewmate's contract, shared into the same slot (-1, when the taker had none free, as AssignContract).
    public void AddToContract(Contracts.Contract contract, int slot)
    {
        AssignContract(contract, slot);
    }

    // Empties this player's slots and the same contracts from the crew's slots.
    public void ServerAbandonContracts()
    {
        for (int i = 0; i < contracts.Length; i++)
        {
            if (contracts[i] == null)
                continue;
            foreach (playerHP p in GMData.GMDataScript.teamData[pc.hpModule.team].livingPlayers)
            {
                if (p && p.pc.inventory.contracts[i] == contracts[i])
                    p.pc.inventory.contracts[i] = null;
            }
            contracts[i] = null;
        }
    }
}
