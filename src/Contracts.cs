using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Contracts. A QuickContract (type, difficulty, giver cell and seed) is all that travels; every
/// peer rolls the same contract data from it. Taking one asks the server, which builds the
/// contract for the whole crew; its objectives advance on the server and reach each member, and
/// the crew is paid when the last one is done.
/// </summary>
public class Contracts
{
    [System.Serializable]
    public class QuickContract
    {
        public int seed;
        public int difficulty;
        public int contractType;
        public int givenByX;
        public int givenByY;
        public int providerIndex = -1;
    }

    public class Contract
    {
        public enum ContractType { delivery, hunt, harvest, capture, smuggling, rescue, refining = 7 }

        public QuickContract baseContract;
        public GMData.GameTeamData team;
        public List<Objective> objectives = new List<Objective>();
        public int contractCost;
        public int rewardAmount;
        public int rewardResource;
        public bool failed;
        private bool rewarded;

        public bool completed => !failed && objectives.TrueForAll(o => o.GetProgress() >= o.goal);

        public int SlotIn(playercontrol pc)
        {
            for (int s = 0; s < 4; s++)
                if (ReferenceEquals(pc.inventory.GetContract(s), this)) return s;
            return -1;
        }

        /// <summary>Server: sends the objectives' progress to a player who just got this contract.</summary>
        public void SyncContract(commands player)
        {
            int slot = SlotIn(player.pc);
            for (int i = 0; i < objectives.Count; i++)
                player.onlyThisUser.CallRpcSetContractProgress(i, objectives[i].GetProgress(), slot, null);
        }

        /// <summary>Server: pays each living crew member once, +50% when the giver cell is the crew's faction's.</summary>
        public void CheckCompletion()
        {
            if (rewarded || !completed)
                return;
            rewarded = true;
            int amount = rewardAmount;
            CellData giver = CellManager.cellManager.GetCellData(baseContract.givenByX, baseContract.givenByY);
            if (team.clanID != 0 && giver.mainInfluencer != null && giver.mainInfluencer.factionID == team.clanID)
                amount = amount * 3 / 2;
            foreach (playerHP ph in team.livingPlayers)
                if (ph) ph.pc.cmds.onlyThisUser.CallRpcSendContractReward(rewardResource, amount, 0);
        }
    }

    /// <summary>One step of a contract; goal is the progress that completes it.</summary>
    public class Objective
    {
        public Contract contract;
        public int goal = 1;
        protected int progress;

        public int GetProgress()
        {
            return progress;
        }

        public void IncreaseProgress(int p, shipManager ship)
        {
            SetProgress(progress + p, ship);
        }

        public void SetProgress(int p, shipManager ship)
        {
            progress = Mathf.Min(p, goal);
            if (NetworkServer.active)
                contract.CheckCompletion();
        }

        /// <summary>Server: tells every living crew member this objective's progress.</summary>
        public void SetProgressForAllParticipants(GameObject ship)
        {
            int index = contract.objectives.IndexOf(this);
            foreach (playerHP ph in contract.team.livingPlayers)
            {
                if (!ph) continue;
                int slot = contract.SlotIn(ph.pc);
                if (slot > -1)
                    ph.pc.cmds.onlyThisUser.CallRpcSetContractProgress(index, progress, slot, ship);
            }
        }

        public virtual void ServerSpawnEncounter()
        {
        }

        protected void Advance(int p, shipManager ship)
        {
            SetProgress(p, ship);
            SetProgressForAllParticipants(ship ? ship.gameObject : null);
        }

        /// <summary>Server: the encounter starts when a crew ship is in (or enters) the cell.</summary>
        protected void WatchCell(Vector2Int cell)
        {
            if (NetworkServer.active)
                CellManager.cellManager.StartCoroutine(Watch(CellManager.cellManager.GetCellData(cell)));
        }

        private IEnumerator Watch(CellData cd)
        {
            // A frame later the contract is in the crew's inventories, so progress can reach them.
            yield return null;
            foreach (shipManager sm in cd.shipsInCell)
            {
                if (sm.team == contract.team.teamNumber)
                {
                    Arrived(sm);
                    yield break;
                }
            }
            cd.shipEnteredCellEvent += Entered;
        }

        private void Entered(CellData cd, shipManager sm)
        {
            if (sm.team != contract.team.teamNumber)
                return;
            cd.shipEnteredCellEvent -= Entered;
            Arrived(sm);
        }

        protected virtual void Arrived(shipManager sm)
        {
            ServerSpawnEncounter();
        }

        public virtual void Begin(Contract c)
        {
            contract = c;
        }
    }

    /// <summary>Bring parcels of a resource to a delivery point (any in the cell when point is null).</summary>
    public class DeliveryObjective : Objective
    {
        public Vector2Int cell;
        public int resource;
        public CFDeliveryPoint point;

        public bool Accepts(CFDeliveryPoint p)
        {
            return progress < goal && (point ? point == p : p.cell.location == cell);
        }
    }

    /// <summary>Parcels waiting in a cell; the server puts them beside the first crew ship there.</summary>
    public class CacheObjective : Objective
    {
        public Vector2Int cell;
        public int resource;
        private Vector3 place;

        public override void Begin(Contract c)
        {
            base.Begin(c);
            place = CellManager.cellManager.WorldPositionOfCell(cell) + Vector3.up * 30f;
            WatchCell(cell);
        }

        protected override void Arrived(shipManager sm)
        {
            place = sm.transform.position + Vector3.up * 10f;
            ServerSpawnEncounter();
        }

        public override void ServerSpawnEncounter()
        {
            if (progress > 0)
                return;
            for (int i = 0; i < goal; i++)
            {
                Vector3 p = place + new Vector3(i % 4 * 2f, 0f, i / 4 * 2f);
                int id = CargoParcel.SpawnParcel(resource, p);
                if (id > -1)
                    commands.cmds.CallRpcRequestParcel(id, p, resource);
            }
            Advance(goal, null);
        }
    }

    /// <summary>
    /// A ship that appears when the crew reaches its cell (progress 1): a hunt ends when it is
    /// defeated, a rescue or capture when it is brought into the return cell (2). A rescue
    /// destroyed first fails the contract.
    /// </summary>
    public class QuarryObjective : Objective
    {
        public Contract.ContractType kind;
        public Vector2Int cell;
        public Vector2Int returnCell;
        public int difficulty;
        private shipManager quarry;

        public override void Begin(Contract c)
        {
            base.Begin(c);
            goal = 2;
            WatchCell(cell);
        }

        public override void ServerSpawnEncounter()
        {
            if (progress > 0)
                return;
            CellData cd = CellManager.cellManager.GetCellData(cell);
            int aiTeam = GMData.GMDataScript.teamData.Length - 1;
            quarry = kind == Contract.ContractType.rescue ? cd.SpawnRescueShip(difficulty, aiTeam, false)?.GetComponent<shipManager>() : cd.SpawnHuntShip(difficulty, aiTeam);
            if (!quarry)
                return;
            Advance(1, quarry);
            if (kind == Contract.ContractType.hunt)
            {
                quarry.sProps.shipDefeatedEvent += s => Advance(2, s);
                return;
            }
            CellManager.cellManager.GetCellData(returnCell).shipEnteredCellEvent += (c, s) =>
            {
                if (s == quarry && progress < 2) Advance(2, s);
            };
            if (kind == Contract.ContractType.rescue)
                quarry.shipDestroyedCallback += s => contract.failed |= progress < 2;
        }
    }

    /// <summary>The rolled terms of a contract; every peer gets the same from the same QuickContract.</summary>
    public class ContractData
    {
        public QuickContract baseContract;
        public int contractCost;
        public int rewardAmount;
        public int rewardResource;
        protected System.Random r;

        public virtual void RollContract(QuickContract q)
        {
            baseContract = q;
            r = new System.Random(q.seed);
            rewardResource = buildPrefabs.bpf.GetRandomReward(r);
        }

        public Contract BuildContract(GMData.GameTeamData team)
        {
            Contract c = new Contract { baseContract = baseContract, team = team, contractCost = contractCost, rewardAmount = rewardAmount, rewardResource = rewardResource };
            AddObjectives(c);
            foreach (Objective o in c.objectives)
                o.Begin(c);
            return c;
        }

        protected virtual void AddObjectives(Contract c)
        {
        }

        protected Vector2Int Giver => new Vector2Int(baseContract.givenByX, baseContract.givenByY);

        /// <summary>A cell from the giver's listed destinations, or any cell when it lists none.</summary>
        protected Vector2Int RollCell()
        {
            Vector2Int[] listed = CellManager.cellManager.GetCellData(Giver).contractDestinations;
            return listed.Length > 0 ? CellManager.cellManager.GetRandomCell(r, listed) : CellManager.cellManager.GetRandomCell(r);
        }

        /// <summary>Pays the worth of the goods, scaled, in the reward resource (at least 1).</summary>
        protected int Reward(int worth, int scale)
        {
            return Mathf.Max(1, worth * scale / buildPrefabs.bpf.GetDeliveryCost(rewardResource));
        }
    }

    public class DeliveryContractData : ContractData
    {
        public class CargoDelivery
        {
            public Vector2Int destination;
            public CFDeliveryPoint deliveryPoint;
            public int deliverySize;
            public int deliveryResource;
        }

        public int deliveriesToMake;
        public int requiredCargoPads;
        public CargoDelivery[] cargoDeliveries;

        /// <summary>Single, double, large (one drop of 4) or triple; drops go to delivery points 1 to 3+difficulty cells away.</summary>
        public override void RollContract(QuickContract q)
        {
            base.RollContract(q);
            int d = q.difficulty;
            deliveriesToMake = d == 1 ? 2 : d == 3 ? 3 : 1;
            cargoDeliveries = new CargoDelivery[deliveriesToMake];
            List<CellData> cells = DeliveryCells(Giver, 1, 3 + d);
            if (cells.Count == 0)
                cells = DeliveryCells(Giver, 0, int.MaxValue);
            int worth = 0;
            requiredCargoPads = 0;
            for (int i = 0; i < deliveriesToMake; i++)
            {
                CellData cd = cells[r.Next(cells.Count)];
                CargoDelivery cdl = cargoDeliveries[i] = new CargoDelivery
                {
                    destination = cd.location,
                    deliveryPoint = cd.cfDeliveryPoints[r.Next(cd.cfDeliveryPoints.Count)],
                    deliverySize = d == 2 ? 4 : 2,
                    deliveryResource = buildPrefabs.bpf.GetRandomDeliverable(r)
                };
                requiredCargoPads += cdl.deliverySize;
                worth += cdl.deliverySize * buildPrefabs.bpf.GetDeliveryCost(cdl.deliveryResource) * (1 + Mathf.RoundToInt((cd.location - Giver).magnitude));
            }
            contractCost = d;
            rewardAmount = Reward(worth, 1);
        }

        /// <summary>The cargo waits at the giver; each drop is its own delivery.</summary>
        protected override void AddObjectives(Contract c)
        {
            foreach (CargoDelivery cdl in cargoDeliveries)
            {
                c.objectives.Add(new CacheObjective { cell = Giver, resource = cdl.deliveryResource, goal = cdl.deliverySize });
                c.objectives.Add(new DeliveryObjective { cell = cdl.destination, point = cdl.deliveryPoint, resource = cdl.deliveryResource, goal = cdl.deliverySize });
            }
        }
    }

    public class HarvestContractData : ContractData
    {
        public int deliverySize;
        public int deliveryResource;

        public override void RollContract(QuickContract q)
        {
            base.RollContract(q);
            deliverySize = 2 + 2 * q.difficulty;
            deliveryResource = buildPrefabs.bpf.GetRandomDeliverable(r);
            contractCost = q.difficulty;
            rewardAmount = Reward(deliverySize * buildPrefabs.bpf.GetDeliveryCost(deliveryResource), 2);
        }

        protected override void AddObjectives(Contract c)
        {
            c.objectives.Add(new DeliveryObjective { cell = Giver, resource = deliveryResource, goal = deliverySize });
        }
    }

    public class HuntContractData : ContractData
    {
        public class EnemyEncounter
        {
            public Vector2Int destination;
        }

        public EnemyEncounter[] enemyEncounters;

        public override void RollContract(QuickContract q)
        {
            base.RollContract(q);
            enemyEncounters = new[] { new EnemyEncounter { destination = RollCell() } };
            contractCost = q.difficulty;
            rewardAmount = Reward(1000 * (q.difficulty + 1), 5);
        }

        protected override void AddObjectives(Contract c)
        {
            foreach (EnemyEncounter e in enemyEncounters)
                c.objectives.Add(new QuarryObjective { kind = Contract.ContractType.hunt, cell = e.destination, difficulty = baseContract.difficulty });
        }
    }

    /// <summary>
    /// The quarry is found in a rolled cell and brought back to the destination, the giver's cell.
    /// Rolled and paid as a hunt is, since a board shows rescues and captures as hunts.
    /// </summary>
    public class RescueContractData : ContractData
    {
        public Vector2Int destination;
        public Vector2Int quarryCell;
        protected Contract.ContractType kind = Contract.ContractType.rescue;

        public override void RollContract(QuickContract q)
        {
            base.RollContract(q);
            quarryCell = RollCell();
            destination = Giver;
            contractCost = q.difficulty;
            rewardAmount = Reward(1000 * (q.difficulty + 1), 5);
        }

        protected override void AddObjectives(Contract c)
        {
            c.objectives.Add(new QuarryObjective { kind = kind, cell = quarryCell, returnCell = destination, difficulty = baseContract.difficulty });
        }
    }

    public class CaptureContractData : RescueContractData
    {
        public CaptureContractData()
        {
            kind = Contract.ContractType.capture;
        }
    }

    /// <summary>Fetch a hidden cache from the destination back to the giver; paid for up front.</summary>
    public class SmugglingContractData : ContractData
    {
        public int pickupSize;
        public int pickupResource;
        public Vector2Int destination;

        public override void RollContract(QuickContract q)
        {
            base.RollContract(q);
            pickupSize = 2 + 2 * q.difficulty;
            pickupResource = buildPrefabs.bpf.GetRandomSmugglingCargo(r);
            destination = RollCell();
            int worth = pickupSize * buildPrefabs.bpf.GetDeliveryCost(pickupResource);
            contractCost = Mathf.Max(1, worth / 2000);
            rewardAmount = Reward(worth, 3);
        }

        protected override void AddObjectives(Contract c)
        {
            c.objectives.Add(new CacheObjective { cell = destination, resource = pickupResource, goal = pickupSize });
            c.objectives.Add(new DeliveryObjective { cell = Giver, resource = pickupResource, goal = pickupSize });
        }
    }

    /// <summary>Buy raw cargo at the drop-off cell to refine aboard; the refined parcels are the reward.</summary>
    public class RefiningContractData : ContractData
    {
        public int deliverySize;
        public int deliveryResource;
        public Vector2Int dropOffCell;

        public override void RollContract(QuickContract q)
        {
            base.RollContract(q);
            deliverySize = 2 + 2 * q.difficulty;
            deliveryResource = buildPrefabs.bpf.GetRandomDeliverable(r);
            dropOffCell = RollCell();
            contractCost = Mathf.Max(1, deliverySize * buildPrefabs.bpf.GetDeliveryCost(deliveryResource) / 2000);
            rewardAmount = 0;
        }

        protected override void AddObjectives(Contract c)
        {
            c.objectives.Add(new CacheObjective { cell = dropOffCell, resource = deliveryResource, goal = deliverySize });
        }
    }

    public static ContractData RollData(QuickContract q)
    {
        ContractData data;
        switch ((Contract.ContractType)q.contractType)
        {
            case Contract.ContractType.delivery: data = new DeliveryContractData(); break;
            case Contract.ContractType.hunt: data = new HuntContractData(); break;
            case Contract.ContractType.harvest: data = new HarvestContractData(); break;
            case Contract.ContractType.capture: data = new CaptureContractData(); break;
            case Contract.ContractType.smuggling: data = new SmugglingContractData(); break;
            case Contract.ContractType.rescue: data = new RescueContractData(); break;
            default: data = new RefiningContractData(); break;
        }
        data.RollContract(q);
        return data;
    }

    public static Contract CreateContract(QuickContract q, GMData.GameTeamData team)
    {
        return RollData(q).BuildContract(team);
    }

    /// <summary>The contract that replaces a taken one; derived from its seed so every peer agrees.</summary>
    public static QuickContract NextContract(QuickContract q)
    {
        return new QuickContract
        {
            seed = new System.Random(q.seed).Next(int.MinValue, int.MaxValue),
            difficulty = q.difficulty,
            contractType = q.contractType,
            givenByX = q.givenByX,
            givenByY = q.givenByY,
            providerIndex = q.providerIndex
        };
    }

    public static bool ShipNearby(Transform ship, Transform place)
    {
        return (ship.position - place.position).magnitude < 100f;
    }

    static List<CellData> DeliveryCells(Vector2Int from, float min, float max)
    {
        List<CellData> cells = new List<CellData>();
        foreach (CellData cd in CellManager.cellManager.cellsOnMap)
        {
            float d = (cd.location - from).magnitude;
            if (cd.cfDeliveryPoints.Count > 0 && d >= min && d <= max)
                cells.Add(cd);
        }
        return cells;
    }

    public static bool IsThereADestinationWithinRange(Vector2Int from, int min, int max)
    {
        return DeliveryCells(from, min, max).Count > 0;
    }

    /// <summary>
    /// The local captain takes a contract offered at place: their ship must be near, with the gold
    /// and, for deliveries, the cargo room. The server is asked for it and next is its replacement.
    /// </summary>
    public static bool TakeContract(QuickContract q, Transform place, out QuickContract next)
    {
        next = null;
        playercontrol pc = playercontrol.localPC;
        shipManager sm = pc.homeShip;
        ContractData data = RollData(q);
        string fail = null;
        if (!pc.hpModule.isCaptain)
            fail = "Only the captain can take contracts.";
        else if (!sm || !ShipNearby(sm.transform, place))
            fail = "Homeship is not nearby.";
        else if (data.contractCost > 0 && QuestManager.qm && QuestManager.qm.resourceStockpile.resources[0] < data.contractCost)
            fail = "Insufficient gold.";
        else if (data is DeliveryContractData dd && CargoRoom(sm) < dd.requiredCargoPads)
            fail = "Insufficient cargo capacity.";
        if (fail != null)
        {
            ChatManager.chatManager.AddMessage("Failed: " + fail, null, Color.red);
            return false;
        }
        pc.cmds.CallCmdRequestContract(q, sm.gameObject);
        next = NextContract(q);
        return true;
    }

    static int CargoRoom(shipManager sm)
    {
        int room = 0;
        foreach (CargoPad pad in sm.sProps.cargoPads)
            room += pad.GetCapacity();
        return room;
    }
}
