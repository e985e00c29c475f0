using UnityEngine;

/// <summary>
/// A siege fort's console. Using it has the server send the next wave of the fort's cell siege
/// (CellData.expeditionSieges[0].waveSpawns) against the user's team, and every player hears of it
/// (RpcStartSiege). Once the wave's ships are all destroyed the wave ends (RpcFinishSiegeWave), that
/// team's players are paid waveRewards[wave], and the next wave can be started.
/// </summary>
public class SiegeStarter : Activatable
{
    public CargoParcel.CargoItem rewardResource;
    // One reward per wave; its length is the number of waves.
    public int[] waveRewards = { 100, 200, 400 };
    // The running wave, or the next one while none runs.
    [System.NonSerialized] public int wave;
    [System.NonSerialized] public bool waveActive;
    int team;
    int attackersLeft;

    public override void Awake()
    {
        base.Awake();
        // Entry 24 carries wave * 2, plus 1 while the wave runs.
        sp.syncState += m => m.AddEntry(sp.partNum, 24, (uint)(wave * 2 + (waveActive ? 1 : 0)));
    }

    public void ApplySync(int value)
    {
        wave = value / 2;
        waveActive = value % 2 == 1;
    }

    public override string GetNote()
    {
        if (waveActive)
        {
            return "Siege wave " + (wave + 1) + " in progress";
        }
        return wave < waveRewards.Length ? "E: Start siege wave " + (wave + 1) : "Siege complete";
    }

    public override bool Activate(playercontrol activator)
    {
        return !waveActive && wave < waveRewards.Length && base.Activate(activator);
    }

    // Reached on the server through CmdActivate, with the user's commands.
    public override void ForceActivate(commands c = null)
    {
        if (!sm.isServer || !c || waveActive || wave >= waveRewards.Length)
        {
            return;
        }
        team = c.pc.hpModule.team;
        Vector2Int cell = CellManager.cellManager.GetCellOfPosition(transform.position);
        CellData.SpawnSet set = CellManager.cellManager.GetCellData(cell).expeditionSieges[0].waveSpawns[wave];
        StartWaveClient(wave, team);
        attackersLeft = 0;
        foreach (Transform point in set.spawnPoints)
        {
            SaveData3 save = CellData.ShipSpawn.RollOnSpawnSet(set.shipSpawns, out _);
            if (save != null)
            {
                GameObject ship = AirshipGenerator.AsyncFileToShip(save, point.position, point.rotation, commands.cmds, 7, GMData.GMDataScript.teamData.Length - 1, true);
                attackersLeft++;
                ship.GetComponent<shipManager>().shipDestroyedCallback += (shipManager s) =>
                {
                    if (--attackersLeft == 0 && sp.alive)
                    {
                        FinishWave();
                    }
                };
            }
        }
        commands.cmds.CallRpcStartSiege(cell.x, cell.y, team, wave, sm.gameObject, sp.partNum);
        if (attackersLeft == 0)
        {
            FinishWave();
        }
    }

    void FinishWave()
    {
        int done = wave;
        FinishWaveClient(done);
        commands.cmds.CallRpcFinishSiegeWave(sm.gameObject, sp.partNum, done);
        foreach (playerHP p in GMData.GMDataScript.allPlayers)
        {
            if (p.team == team)
            {
                p.pc.cmds.onlyThisUser.CallRpcSendSiegeReward((int)rewardResource, waveRewards[done], done);
            }
        }
    }

    public void StartWaveClient(int wave, int startedByTeam)
    {
        this.wave = wave;
        team = startedByTeam;
        waveActive = true;
    }

    public void FinishWaveClient(int waveCompleted)
    {
        wave = waveCompleted + 1;
        waveActive = false;
    }
}
