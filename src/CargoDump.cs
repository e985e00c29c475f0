using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cache of cargo in a cell, kept as groups of stacks. The server owns the contents and sends
/// them to players; a player activating the dump is handed one parcel from the first stack left.
/// </summary>
public class CargoDump : Activatable
{
    [System.Serializable]
    public class CargoGroup
    {
        [System.Serializable]
        public class CargoStack
        {
            public int cargo;
            public int amount;
        }

        public int id;
        public CargoStack[] cargo;

        public bool IsEmpty()
        {
            foreach (CargoStack s in cargo)
                if (s.amount > 0) return false;
            return true;
        }
    }

    /// <summary>A group that reports every change, so its owner can tell when it is claimed.</summary>
    public class CargoGroupFancy : CargoGroup
    {
        public event System.Action<CargoGroup> onCargoModified;

        public CargoGroupFancy(CargoStack[] stacks, int id)
        {
            cargo = stacks;
            this.id = id;
        }

        public void Modified()
        {
            onCargoModified?.Invoke(this);
        }
    }

    public static int rollingIdentifier;
    [System.NonSerialized] public int savedToIndex;
    private CellData cell;
    private Dictionary<int, CargoGroup> groups = new Dictionary<int, CargoGroup>();

    public override void Awake()
    {
        base.Awake();
        cell = transform.root.GetComponent<CellData>();
        cell.RegisterCargoDump(this);
    }

    /// <summary>A collection added on the server (not synced) is sent to the players near the cell.</summary>
    public void AddCollection(int id, CargoGroup group, bool synced)
    {
        group.id = id;
        groups[id] = group;
        if (!synced)
        {
            foreach (playercontrol pc in cell.nearbyPlayers)
                SendContents(pc);
        }
    }

    public CargoGroup[] GetContents()
    {
        return new List<CargoGroup>(groups.Values).ToArray();
    }

    public void SendContents(playercontrol pc)
    {
        pc.cmds.onlyThisUser.CallRpcSendDumpConents(cell.location.x, cell.location.y, savedToIndex, GetContents());
    }

    public void ReceiveContents(CargoGroup[] contents, playercontrol pc)
    {
        groups.Clear();
        foreach (CargoGroup g in contents)
            groups[g.id] = g;
    }

    /// <summary>Server: takes one from stack ind of group id; false when there is none left.</summary>
    public bool DecrementCargoGroup(int id, int ind, out CargoGroup group)
    {
        if (!groups.TryGetValue(id, out group) || ind < 0 || ind >= group.cargo.Length || group.cargo[ind].amount < 1)
            return false;
        group.cargo[ind].amount--;
        Changed(group);
        return true;
    }

    public void UpdateCollectionSize(int id, CargoGroup group, playercontrol pc)
    {
        if (!groups.TryGetValue(id, out CargoGroup own))
            return;
        for (int i = 0; i < own.cargo.Length; i++)
            own.cargo[i].amount = group.cargo[i].amount;
        Changed(own);
    }

    private void Changed(CargoGroup group)
    {
        if (group.IsEmpty())
            groups.Remove(group.id);
        (group as CargoGroupFancy)?.Modified();
    }

    public override bool Activate(playercontrol activator)
    {
        foreach (CargoGroup g in groups.Values)
        {
            for (int i = 0; i < g.cargo.Length; i++)
            {
                if (g.cargo[i].amount > 0)
                {
                    activator.cmds.CallCmdRequestParcelFromDump(cell.location.x, cell.location.y, savedToIndex, g.id, i);
                    return true;
                }
            }
        }
        return false;
    }

    public override string GetNote()
    {
        return groups.Count > 0 ? "E: Take Parcel" : "Empty Cache";
    }
}
