/*
 * Holds the match-wide state in one MonoBehaviour. Awake publishes the instance through the static
 * GMDataScript, and the nested team and clan classes read the team and airship lists back through
 * that field. Each frame, Update prunes and refills the object lists and advances the match clock,
 * but only after matchStarted is set. It also turns the sun, applies pending weather, re-bases
 * cell-frame positions when the local player changes cell, and measures the distance to the danger
 * zone. Only the server then runs the early-end countdown and the pirate-king check, pushing
 * changes to clients through RPCs on commands.cmds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.Water;

// The match's shared state: teams, clans and scoreboard, the match clock, sea, sun, weather and storm, the
// mode events (race, escort, installation, synthesizer, pirate king, extraction) and the lists of the
// airships, players and parcels in play.
public class GMData : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at the dying instance, so a
    /// newer instance's reference survives an older one being destroyed.
    /// </summary>
    public static GMData GMDataScript;

    /// <summary>
    /// One entry per team in teamData, whose array index Awake writes into teamNumber.
    /// </summary>
    [Serializable]
    public class GameTeamData
    {
        public int teamNumber;
        public ulong clanID;
        public int captainShares = 2, crewShares = 1;
        public int points;
        public bool skullBounty;
        public float lastRedeployTime;
        public Vector2Int extractionPoint;
        /// <summary>
        /// GetFlagShip falls back to originalFlagShip whenever flagShip is unset or destroyed,
        /// since Unity objects test false once destroyed.
        /// </summary>
        public shipManager flagShip, originalFlagShip;
        /// <summary>
        /// May hold destroyed players between frames; RefreshLists prunes them every Update, and
        /// playersOnTeam counts only live entries.
        /// </summary>
        [NonSerialized] public List<playerHP> livingPlayers = new List<playerHP>();
        /// <summary>
        /// Empty until Awake resizes it to one flag per team.
        /// </summary>
        [NonSerialized] public bool[] attackedByTeams = new bool[0];
        public bool captainPingPlaced, crewPingPlaced;
        /// <summary>
        /// An index of -1 means no compass marker is currently placed for that ping.
        /// </summary>
        public int captainPingType = -1, crewPingType = -1, captainPingIndex = -1, crewPingIndex = -1;
        public Vector3 captainPingLocation, crewPingLocation;
        HashSet<int> allies = new HashSet<int>();
        HashSet<ulong> originalCaptains = new HashSet<ulong>();

        /// <summary>
        /// Never null: GetClanData creates and stores a clan the first time an ID is looked up.
        /// </summary>
        public ClanData clanData => GMDataScript.GetClanData(clanID);
        public int playersOnTeam => livingPlayers.Count(p => p);
        /// <summary>
        /// Builds a new list on every read by scanning allAirships, and teamBounty sums over that
        /// list.
        /// </summary>
        public List<shipManager> shipManagers => GMDataScript.allAirships.FindAll(s => s && s.team == teamNumber);
        public int teamBounty => shipManagers.Sum(s => s.bounty);

        public void AddAlly(int team) => allies.Add(team);
        public void RemoveAlly(int team) => allies.Remove(team);
        public bool IsAlly(int team) => allies.Contains(team);
        public int[] GetAllies() => allies.ToArray();
        public void SetTeamSkullBounty() => skullBounty = true;
        public bool HasSkullBounty() => skullBounty;
        public shipManager GetFlagShip() => flagShip ? flagShip : originalFlagShip;
        public bool WasOriginalCaptain(ulong steamId) => originalCaptains.Contains(steamId);

        // A player is on one team only; the first captains a team gets are remembered as its own.
        public void AddPlayerToTeam(playerHP player)
        {
            // Removing the player from every other team first is what keeps one team per player
            // when a player is moved.
            foreach (GameTeamData t in GMDataScript.teamData)
                if (t != this) t.livingPlayers.Remove(player);
            if (!livingPlayers.Contains(player)) livingPlayers.Add(player);
            // Anyone who is captain at the moment they are added is recorded, and nothing here
            // clears the set, so the answer never goes back to false.
            if (player.isCaptain) originalCaptains.Add(player.steamId);
        }

        // An allied team's captain ping shows on this player's compass.
        public void ShowCaptainPings()
        {
            if (!captainPingPlaced) return;
            // The old marker is removed before a new one is added, so repeated calls leave a
            // single captain marker rather than stacking them.
            if (captainPingIndex > -1) UI_HUDManager.HUDCanvas.RemoveMarker(captainPingIndex);
            // Ping type 1 picks a different icon from every other type, and the returned index is
            // kept for the next removal.
            captainPingIndex = UI_HUDManager.HUDCanvas.AddCompassMarker(captainPingType == 1 ? 16 : 15,
                new UI_HUDManager.CompassMarker(Vector2Int.zero, captainPingLocation), "", true, true, true);
        }
    }

    [Serializable]
    public class ClanData
    {
        public ulong clanID;
        public string clanName;
        public string dossier;
        public FlagGenerator.Flag flag;
        public int activeAttacks;
        public int bonusInfluence;
        /// <summary>
        /// Damage this clan has dealt, keyed by the target clan's ID; DamageDealtTo reads a missing
        /// key as 0.
        /// </summary>
        Dictionary<ulong, int> damageDealt = new Dictionary<ulong, int>();

        public string GetName() => clanName;
        /// <summary>
        /// Zero for clan 0 or when no CellManager exists; for example, three owned cells give a
        /// teamPower of 130.
        /// </summary>
        public int factoriesControlled => clanID == 0 || !CellManager.cellManager ? 0 : CellManager.cellManager.cellsOnMap.Count(c => c && c.GetOwnerID() == clanID);
        // Each island the clan controls adds a tenth to its base power.
        public int teamPower => 100 + 10 * factoriesControlled;
        public int DamageDealtTo(ClanData c) => damageDealt.TryGetValue(c.clanID, out int d) ? d : 0;
        /// <summary>
        /// Accumulates rather than replacing: dealing 10 and then 15 to the same clan leaves 25.
        /// </summary>
        public void AddDamageDealt(int damage, ClanData target) => damageDealt[target.clanID] = DamageDealtTo(target) + damage;
        public void AddBonusInfluence(int amount) => bonusInfluence += amount;
        public string GetFactionDossier() => dossier + "\nFactories controlled: " + factoriesControlled + "\nActive attacks: " + activeAttacks;

        // Clans with a team allied to one of this clan's teams lend their power to the side holding this
        // clan, in full with synergies and at half without.
        public void SumPowers(HashSet<ClanData> a, ref int ap, HashSet<ClanData> b, ref int bp, bool excludeSynergies)
        {
            // The side is chosen by membership in a, so a clan found in neither set adds its
            // allies to b.
            bool inA = a.Contains(this);
            // Clan 0 never lends allies, because no team is matched for it.
            foreach (GameTeamData t in GMDataScript.teamData.Where(t => t.clanID == clanID && clanID != 0))
                foreach (int i in t.GetAllies())
                {
                    ClanData ally = GMDataScript.teamData[i].clanID == 0 ? null : GMDataScript.teamData[i].clanData;
                    // Allies already on either side are skipped, so a clan's power is counted once
                    // even when several teams reach it.
                    if (ally == null || a.Contains(ally) || b.Contains(ally)) continue;
                    // For example, an ally with teamPower 120 adds 60 when excludeSynergies is set
                    // and 120 otherwise.
                    int p = excludeSynergies ? ally.teamPower / 2 : ally.teamPower;
                    if (inA) { a.Add(ally); ap += p; } else { b.Add(ally); bp += p; }
                }
        }

        // Pings the requester with a ship of the rival clan: the one trading the most damage with this clan.
        public void HandleEnemyPositionRequest(commands requester)
        {
            // Ranks every other real clan by damage traded in both directions; if A dealt 30 to
            // this clan and took 20 from it, A scores 50.
            ClanData rival = GMDataScript.clans.Where(c => c != this && c.clanID != 0)
                .OrderByDescending(c => c.DamageDealtTo(this) + DamageDealtTo(c)).FirstOrDefault();
            // When even the top score is 0, no clan has traded damage with this one and no ping is
            // sent.
            if (rival == null || rival.DamageDealtTo(this) + DamageDealtTo(rival) == 0) return;
            // The team-range check guards the teamData index; the first live ship belonging to any
            // team of the rival clan is used.
            shipManager ship = GMDataScript.allAirships.FirstOrDefault(s => s && !s.sProps.destroyed && s.team >= 0 && s.team < GMDataScript.teamData.Length
                && GMDataScript.teamData[s.team].clanID == rival.clanID);
            if (ship) requester.onlyThisUser.CallRpcSendRivalLocationPing(ship.transform.position);
        }
    }

    [Serializable]
    public class SpawnPoints { public Transform[] spawnPoints = new Transform[0]; }

    /// <summary>
    /// Replaced in Start by the lobby manager's game mode when one exists.
    /// </summary>
    public int GameMode;
    /// <summary>
    /// The index equals the team number, and the last entry is the AI team, which AlterTeam,
    /// GetMassDisadvantage and the debug spawner rely on.
    /// </summary>
    public GameTeamData[] teamData = new GameTeamData[0];
    public List<ClanData> clans = new List<ClanData>();
    public ExpeditionMapData md;
    public SpawnPoints spm = new SpawnPoints();
    /// <summary>
    /// Zero or below disables the early end in GiveTeamPoints.
    /// </summary>
    public int pointsToWin;
    /// <summary>
    /// Seconds of match time between a team reaching pointsToWin and the match ending.
    /// </summary>
    public float earlyEndDelay = 60f;
    public bool allowExtraction, allowPlayerForts, syncCellsOnConnect = true, weaponsEmitShells = true;
    public bool spawnContractForts, spawnInstallations, spawnIslandDefenses, spawnIslandAttackers, spawnEnemyAIOnIslands, spawnCargoShips;
    public Color blueTeamColor = Color.blue, redTeamColor = Color.red, goldColor = new Color(1f, 0.8f, 0.2f);

    public bool matchStarted;
    /// <summary>
    /// matchTime and matchTimeElapsed advance together, but UpdateMatchTime can overwrite matchTime
    /// while matchTimeElapsed keeps counting; matchTimeDelta is 0 before the match starts.
    /// </summary>
    public float matchTime, matchTimeDelta, matchTimeElapsed, lastContractAbandonTime;
    /// <summary>
    /// Match seconds per full day cycle; zero or below freezes the sun.
    /// </summary>
    public float dayLength = 1200f;
    public float nightLevel = 1f;
    /// <summary>
    /// Kept in [0, 1) by SetTimeOfDay; the initial 0.25 is noon.
    /// </summary>
    float timeOfDay = 0.25f;

    public float ceilingStart = 400f;
    public WaterBase waterBase;
    public Material waterMaterial, stormMaterial, CloudMaterial;
    public Shader airshipMaterial;
    /// <summary>
    /// waterTime advances with real frame time even before the match starts; waveHeight is the wave
    /// amplitude and waveLength scales the position term in GetSeaLevel.
    /// </summary>
    public float waterTime, waveHeight, waveLength = 60f;
    public Light mainLight;
    public Camera oceanCam;
    /// <summary>
    /// An index into weatherEffects; Update calls ApplyWeather whenever it differs from
    /// activeWeatherEffect.
    /// </summary>
    public int newWeather;
    public MapData.Weather activeWeatherEffect;
    public GameObject[] weatherEffects = new GameObject[0];
    public bool activeStorm;
    /// <summary>
    /// The x and y are in the current cell's frame and are shifted by FollowCellShift.
    /// </summary>
    public Vector4 stormEyeParameters = new Vector4(0f, 0f, 1500f, 0f);
    public ParticleSystem stormClouds;
    public GameObject lqStormClouds, lightningPrefab;
    /// <summary>
    /// InitializeZone reads the first of these cell coordinates.
    /// </summary>
    public Vector2Int[] zoneLocations = new Vector2Int[8];
    public float zoneRadius = 2048f;
    // x, y: the danger zone's (or extraction beacon's) position in the current cell's frame; far away when unset.
    public Vector4 dangerZoneParameters = new Vector4(1e9f, 1e9f, 0f, 0f);
    /// <summary>
    /// Horizontal distance from the local player to the danger zone position; stays infinite until
    /// a local player exists.
    /// </summary>
    public float distanceFromExtraction = float.PositiveInfinity;
    public bool extracted;

    public RaceManager raceManager;
    public EscortArtifact escortArtifact;
    public CaptureSynthesizer activeSynthesizer;
    public GameObject activeSiege;
    public CellData installationCell;
    bool installationSpawned;
    public shipManager pirateKing;
    /// <summary>
    /// Minimum bounty a player ship needs to become pirate king.
    /// </summary>
    public int pirateKingBounty = 50;
    public int bonusActivity = -1;
    public bool orbitBuildingShips = true;

    public GameObject dashedMapLine, enemyPositionMarker, extractionBeaconPrefab;
    public Transform scoreboardParent;
    public ScoreboardPlayer scoreboardPrefab;

    [NonSerialized] public List<shipManager> allAirships = new List<shipManager>();
    [NonSerialized] public List<playerHP> allPlayers = new List<playerHP>();
    [NonSerialized] public CargoParcel[] allParcels = new CargoParcel[4096];

    /// <summary>
    /// earlyEndAt is -1 while no countdown runs; nextKingCheck is the match time of the next
    /// pirate-king scan.
    /// </summary>
    float earlyEndAt = -1f, nextKingCheck;
    int earlyEndWinner = -1;
    /// <summary>
    /// The cell whose frame the stored storm and zone positions currently use.
    /// </summary>
    Vector2Int shiftedCell;
    /// <summary>
    /// The running endless-spawn coroutine, or null; EndlessSpawn toggles between the two.
    /// </summary>
    Coroutine endlessSpawn;

    void Awake()
    {
        GMDataScript = this;
        for (int i = 0; i < teamData.Length; i++)
        {
            teamData[i].teamNumber = i;
            // Every team gets one attacked-by flag per team.
            teamData[i].attackedByTeams = new bool[teamData.Length];
        }
        RefreshLists();
    }

    // The map chosen in the lobby is built here; the server starts the clock, clients get it on joining.
    void Start()
    {
        MapData map = DMTeamManager.DMTM ? DMTeamManager.DMTM.GetMapData() : null;
        if (DMTeamManager.DMTM) GameMode = DMTeamManager.DMTM.gameMode;
        if (map)
        {
            // Building a copy leaves the lobby's map asset untouched.
            map = Instantiate(map);
            map.BuildMap();
            // Without an ExpeditionMapData on the built map, md keeps whatever was assigned in the
            // inspector.
            if (map.GetComponent<ExpeditionMapData>()) md = map.GetComponent<ExpeditionMapData>();
        }
        // Records the starting cell as the baseline, so FollowCellShift does not shift anything on
        // the first frame.
        if (CellManager.cellManager) shiftedCell = CellManager.cellManager.currentCell;
        if (NetworkServer.active)
        {
            // Only the server starts the clock here; elsewhere matchStarted stays false and the
            // match clock and sun stay frozen until it is set.
            matchStarted = true;
            if (DMTeamManager.DMTM) DMTeamManager.DMTM.matchBegun = true;
        }
        SetTimeOfDay(timeOfDay);
    }

    void OnDestroy()
    {
        if (GMDataScript == this) GMDataScript = null;
    }

    void Update()
    {
        RefreshLists();
        // Before the match starts the delta is 0, which freezes matchTime, matchTimeElapsed and
        // the time of day together.
        matchTimeDelta = matchStarted ? Time.deltaTime : 0f;
        matchTime += matchTimeDelta;
        matchTimeElapsed += matchTimeDelta;
        waterTime += Time.deltaTime;
        // At a dayLength of 1200 and 60 frames a second, each frame adds 1/72000, so one full
        // cycle takes 1200 seconds.
        if (dayLength > 0f && matchStarted) SetTimeOfDay(timeOfDay + matchTimeDelta / dayLength);
        if ((int)activeWeatherEffect != newWeather) ApplyWeather();
        FollowCellShift();
        if (playercontrol.localPC)
        {
            Vector3 p = playercontrol.localPC.transform.position;
            // Compares the player's x and z with the zone's x and y, since both are in the current
            // cell's frame.
            distanceFromExtraction = new Vector2(p.x - dangerZoneParameters.x, p.z - dangerZoneParameters.y).magnitude;
        }
        // Everything below runs only on the server.
        if (!NetworkServer.active) return;
        if (earlyEndAt >= 0f && matchTime >= earlyEndAt)
        {
            // The deadline is cleared before the match is ended, so the end fires once.
            earlyEndAt = -1f;
            if (DMTeamManager.DMTM) DMTeamManager.DMTM.endDeathmatch(earlyEndWinner);
        }
        // Scans at most every 5 seconds of match time, and only when the commands object exists to
        // send the result.
        if (matchTime >= nextKingCheck && commands.cmds)
        {
            nextKingCheck = matchTime + 5f;
            // Picks the highest-bounty player ship at or above the threshold, or null when none
            // qualifies.
            shipManager king = allAirships.Where(s => s && !s.isAI && s.bounty >= pirateKingBounty).OrderByDescending(s => s.bounty).FirstOrDefault();
            if (king != pirateKing)
            {
                // The server applies the change locally, and clients get the same change through
                // the RPC; nothing is sent while the king is unchanged.
                SyncPirateKing(king ? king.gameObject : null);
                commands.cmds.CallRpcSyncPirateKing(king ? king.gameObject : null);
            }
        }
    }

    // Ships enter and leave the list themselves; players are found here, each given a scoreboard row.
    void RefreshLists()
    {
        // Destroyed Unity objects test false, so these calls drop stale entries.
        allAirships.RemoveAll(s => !s);
        allPlayers.RemoveAll(p => !p);
        // Scans the scene every frame for players not yet listed.
        foreach (playerHP p in FindObjectsOfType<playerHP>())
            if (!allPlayers.Contains(p)) allPlayers.Add(p);
        foreach (playerHP p in allPlayers)
            if (p.pc && p.pc.cmds && !p.pc.cmds.scp) p.pc.cmds.scp = AddPlayerToScoreboard(p);
        foreach (GameTeamData t in teamData) t.livingPlayers.RemoveAll(p => !p);
    }

    // Positions kept in the current cell's frame move with the world when the player crosses a cell.
    void FollowCellShift()
    {
        if (!CellManager.cellManager) return;
        // d is the change in cell coordinates since the last shift.
        Vector2Int d = CellManager.cellManager.currentCell - shiftedCell;
        if (d == Vector2Int.zero) return;
        shiftedCell = CellManager.cellManager.currentCell;
        // Each cell is 1024 units wide. Moving from cell (2,3) to (3,3) gives d = (1,0), so x
        // drops by 1024 and the eye stays at the same world spot in the new frame.
        stormEyeParameters.x -= d.x * 1024f;
        stormEyeParameters.y -= d.y * 1024f;
        dangerZoneParameters.x -= d.x * 1024f;
        dangerZoneParameters.y -= d.y * 1024f;
        // The shaders only see the shifted eye once it is pushed again.
        UpdateStormShaders();
    }

    #region Teams
    // Team numbers from the server: those past this match's teams belong to the AI, the last team.
    public int AlterTeam(int team) => team >= teamData.Length ? teamData.Length - 1 : team;

    // The local player's team as the lobby gave it.
    public int GetOriginalTeam()
    {
        // The lobby's assignment wins; otherwise the local player's current team is used, or -1
        // when there is no local player.
        if (lobbyPlayerManager.localLobbyPM) return lobbyPlayerManager.localLobbyPM.playerTeamNum;
        return playercontrol.localPC ? playercontrol.localPC.hpModule.team : -1;
    }

    // Whether team a counts team b as a friend: itself or one it allied with.
    public bool AreTeamsAllied(int a, int b) => a == b || (a >= 0 && a < teamData.Length && teamData[a].IsAlly(b));
    public bool IsTeamAlly(int a, int b) => AreTeamsAllied(a, b);

    public ClanData GetClanData(ulong id)
    {
        // Linear search; the first clan with a matching ID is returned.
        ClanData c = clans.Find(x => x.clanID == id);
        if (c == null)
        {
            // New clans are named from their ID and given fresh materials for their flag.
            c = new ClanData { clanID = id, clanName = id == 0 ? "No Faction" : "Faction " + id,
                flag = new FlagGenerator.Flag { borderMaterial = new Material(Shader.Find("Border")) { name = "Border " + id }, blipCoreMaterial = new Material(Shader.Find("Blip")) } };
            // Stored so later lookups return the same object and its accumulated data.
            clans.Add(c);
        }
        return c;
    }

    // How far a team's fleet falls behind the strongest other player team, in start mass.
    public int GetMassDisadvantage(int team)
    {
        int Mass(int t) => allAirships.Where(s => s && s.team == t).Sum(s => s.GetStartMass());
        int strongest = 0;
        // The loop stops before the last team, so the AI's fleet never counts as the strongest.
        for (int t = 0; t < teamData.Length - 1; t++)
            if (t != team) strongest = Mathf.Max(strongest, Mass(t));
        // If the strongest rival fleet has a start mass of 5000 and this team's has 3000, the
        // result is 2000; a team that is itself the strongest gets 0.
        return Mathf.Max(0, strongest - Mass(team));
    }

    // Capture points: a team holding as many as there are starts the early end; losing one stops it.
    public void GiveTeamPoints(int points, int team)
    {
        // Out-of-range teams are ignored.
        if (team < 0 || team >= teamData.Length) return;
        teamData[team].points += points;
        // Points change wherever this runs, but starting or stopping the early end is left to the
        // server.
        if (!NetworkServer.active || !commands.cmds || pointsToWin <= 0) return;
        // The earlyEndWinner check keeps the countdown from restarting each time a team already
        // counting down gains more points.
        if (teamData[team].points >= pointsToWin && earlyEndWinner != team)
            commands.cmds.CallRpcStartEarlyEnd(team);
        else if (teamData[team].points < pointsToWin && earlyEndWinner == team)
            commands.cmds.CallRpcEndEarlyEnd();
    }

    public void ToggleEarlyEndTimer(bool on, int winner)
    {
        earlyEndWinner = on ? winner : -1;
        // At matchTime 300 with the default 60-second delay, the deadline is 360; Update ends the
        // match once matchTime reaches it.
        earlyEndAt = on ? matchTime + earlyEndDelay : -1f;
        if (ChatManager.chatManager)
            ChatManager.chatManager.AddMessage(on ? "Team " + winner + " holds every point. The match ends in " + earlyEndDelay + " seconds." : "The early end was stopped.");
    }
    #endregion

    #region Scoreboard
    public ScoreboardPlayer AddPlayerToScoreboard(playerHP player)
    {
        // The prefab is instantiated under the parent; without a prefab, a bare object with the
        // component is created instead.
        ScoreboardPlayer scp = scoreboardPrefab ? Instantiate(scoreboardPrefab, scoreboardParent) : new GameObject("Scoreboard Player").AddComponent<ScoreboardPlayer>();
        if (!scoreboardPrefab && scoreboardParent) scp.transform.parent = scoreboardParent;
        // Rows start hidden.
        scp.gameObject.SetActive(false);
        UpdatePlayerScoreboardData(player, scp);
        return scp;
    }

    public void UpdatePlayerScoreboardData(playerHP player, ScoreboardPlayer scp)
    {
        if (!scp) return;
        scp.player = player;
        scp.Refresh();
        // Every data update re-sorts all rows.
        ResortScoreboard();
    }

    // Types: 0 damage dealt, 1 healing (sent as negative damage), 2 a kill, 3 damage to friends.
    public void AddScoreboardEntry(GameObject player, ScoreboardPlayer scp, GameObject target, int type, float amount)
    {
        if (!scp) return;
        switch (type)
        {
            case 0: scp.damage += amount; break;
            // Healing arrives as negative damage, so an amount of -25 adds 25.
            case 1: scp.healing -= amount; break;
            case 2: scp.kills++; break;
            case 3: scp.friendlyDamage += amount; break;
        }
        // Unknown types change nothing but still refresh the row; unlike
        // UpdatePlayerScoreboardData, this does not re-sort.
        scp.Refresh();
    }

    // Rows by team, then by score.
    public void ResortScoreboard()
    {
        if (!scoreboardParent) return;
        // Inactive rows are included.
        List<ScoreboardPlayer> rows = scoreboardParent.GetComponentsInChildren<ScoreboardPlayer>(true).ToList();
        // Moving rows to the front in reverse order leaves the siblings in sorted order: ascending
        // team, then descending score, with rows that have no player last.
        foreach (ScoreboardPlayer r in rows.OrderBy(r => r.player ? r.player.team : int.MaxValue).ThenByDescending(r => r.score).Reverse())
            r.transform.SetAsFirstSibling();
    }
    #endregion

    #region Sea, sun and weather
    public float GetBaseSeaLevel() => waterBase ? waterBase.transform.position.y : 0f;
    /// <summary>
    /// The level swings waveHeight above and below the base, and the crest travels along the x+z
    /// diagonal as waterTime grows.
    /// </summary>
    public float GetSeaLevel(Vector3 p) => GetBaseSeaLevel() + waveHeight * Mathf.Sin(waterTime + (p.x + p.z) / waveLength);
    public bool GetAboveSeaLevel(Vector3 p) => p.y > GetSeaLevel(p);

    public float GetTimeOfDay() => timeOfDay;

    // 0 is dawn, 0.25 noon, 0.5 dusk, 0.75 midnight; the sun climbs with the day and the light follows it.
    public void SetTimeOfDay(float tod)
    {
        // Wraps the value, so 1.1 becomes 0.1 and -0.2 becomes 0.8.
        timeOfDay = Mathf.Repeat(tod, 1f);
        // At 0.25 this gives 1.5, clamped to 1; at 0 it gives 0.5; at 0.75 it gives -0.5, clamped
        // to 0.
        nightLevel = Mathf.Clamp01(0.5f + Mathf.Sin(timeOfDay * 2f * Mathf.PI));
        if (!mainLight) return;
        Vector3 e = mainLight.transform.eulerAngles;
        // The light's pitch follows the day: 0.25 gives 90 degrees.
        e.x = timeOfDay * 360f;
        mainLight.transform.eulerAngles = e;
    }

    public void ForceWeather(int weather)
    {
        // Takes effect on the next Update, which sees the mismatch and calls ApplyWeather; the
        // server also sends the weather to clients.
        newWeather = weather;
        if (NetworkServer.active && commands.cmds) commands.cmds.CallRpcSyncWeather(weather);
    }

    void ApplyWeather()
    {
        activeWeatherEffect = (MapData.Weather)newWeather;
        for (int i = 0; i < weatherEffects.Length; i++)
            if (weatherEffects[i]) weatherEffects[i].SetActive(i == newWeather);
    }

    public void UpdateStormShaders()
    {
        Shader.SetGlobalVector("_StormEye", stormEyeParameters);
        if (stormMaterial) stormMaterial.SetFloat("_StormActive", activeStorm ? 1f : 0f);
        if (!stormClouds) return;
        stormClouds.gameObject.SetActive(activeStorm);
        // The eye's x and y become the clouds' world x and z, and the cloud height is kept.
        stormClouds.transform.position = new Vector3(stormEyeParameters.x, stormClouds.transform.position.y, stormEyeParameters.y);
    }

    public void LightningStrike(Vector3 p)
    {
        // Each strike object is destroyed 3 seconds after it appears.
        if (lightningPrefab) Destroy(Instantiate(lightningPrefab, p, Quaternion.identity), 3f);
    }

    // The danger zone closes on the first cell of the shared sequence.
    public void InitializeZone()
    {
        Vector2Int c = CellManager.cellManager ? CellManager.cellManager.currentCell : Vector2Int.zero;
        // A zone cell of (5,2) seen from cell (4,2) gives x = 1024 and y = 0; z holds the zone
        // radius.
        dangerZoneParameters = new Vector4((zoneLocations[0].x - c.x) * 1024f, (zoneLocations[0].y - c.y) * 1024f, zoneRadius, 1f);
        Shader.SetGlobalVector("_DangerZone", dangerZoneParameters);
    }

    public void SetBonusActivity(int activity) => bonusActivity = activity;

    // Each island's clan influences, written for the server's records.
    public void SaveMapStatus()
    {
        // Writes one line per cell, as the location followed by factionID=influence pairs.
        var lines = CellManager.cellManager.cellsOnMap.Where(c => c)
            .Select(c => c.location + ": " + string.Join(", ", c.GetInfluences().Where(i => i != null).Select(i => i.factionID + "=" + i.influence)));
        Directory.CreateDirectory(Application.persistentDataPath);
        // Overwrites the file on every call.
        File.WriteAllLines(Path.Combine(Application.persistentDataPath, "mapStatus.txt"), lines);
    }
    #endregion

    #region Mode events
    /// <summary>
    /// Only matchTime is overwritten; matchTimeElapsed keeps counting.
    /// </summary>
    public void UpdateMatchTime(float t) => matchTime = t;

    public bool NoActiveInstallation() => !installationCell;
    public bool CanSpawnInstallation() => installationCell && !installationSpawned;
    /// <summary>
    /// Choosing a location clears the spawned flag, and AddInstallationShip sets it again, so
    /// CanSpawnInstallation allows one spawn per location.
    /// </summary>
    public void SetInstallationLocation(int x, int y)
    {
        installationCell = CellManager.cellManager.GetCellData(x, y);
        installationSpawned = false;
    }
    public void AddInstallationShip(shipManager sm)
    {
        installationSpawned = true;
        sm.sProps.installationShip = true;
    }

    public bool CanSpawnRace() => raceManager && raceManager.routes.Length > 0 && !raceManager.IsRaceActive();
    /// <summary>
    /// The artifact object is reused: it can be spawned again whenever it is inactive.
    /// </summary>
    public bool CanSpawnEscortArtifact() => escortArtifact && !escortArtifact.gameObject.activeSelf;
    public bool CanSpawnSynthesizer() => !activeSynthesizer;
    public void SetEscortArtifactPosition(Vector3 p) => escortArtifact.SnapToPosition(p);
    public void SetEscortArtifactTargetPosition(Vector3 p) => escortArtifact.targetPosition = p;

    public void SyncPirateKing(GameObject ship) => pirateKing = ship ? ship.GetComponent<shipManager>() : null;

    // Player ships left without a pilot by a team that has nobody left in the match; the AI's team (the last, whose
    // open-water cargo ships sail without a pilot) is not a player team.
    public void CleanUpAbandonedAirships(shipManager keep)
    {
        // Iterates over a snapshot of the list. Because && binds tighter than ||, a ship qualifies
        // either with a negative spawn team or with a player team that has no living players, so
        // with 3 teams a pilotless ship from team 0 is destroyed and one from team 2 is not.
        foreach (shipManager s in allAirships.ToArray())
            if (s && s != keep && !s.isAI && !s.pilot && !s.captainSpawningIn && !s.sProps.destroyed
                && (s.spawnedOnTeam < 0 || s.spawnedOnTeam < teamData.Length - 1 && teamData[s.spawnedOnTeam].playersOnTeam == 0))
                damageManager.DestroyShip(s);
    }

    // The edge cell across the map from where the team spawned.
    public Vector2Int GetExtractionPoint(Vector2Int spawnCell)
    {
        // The index of the last cell along each axis; a map 8192 meters across has 8 cells, so
        // last is 7. The Max keeps it at 0 or above.
        int last = Mathf.Max(1, (int)(md.metersAcross / 1024f)) - 1;
        // Mirrors the spawn cell through the map's centre; spawn (1,2) becomes (6,5).
        Vector2Int e = new Vector2Int(last - spawnCell.x, last - spawnCell.y);
        // The coordinate farther from the centre snaps to its nearer edge: for (6,5), |12-7| = 5
        // beats |10-7| = 3, so x becomes 7 and the result is (7,5).
        if (Mathf.Abs(2 * e.x - last) >= Mathf.Abs(2 * e.y - last)) e.x = 2 * e.x < last ? 0 : last;
        else e.y = 2 * e.y < last ? 0 : last;
        return e;
    }

    // A free spawn location fitting the ship, in the region asked for if it has one, else anywhere; the
    // location is reserved for the user. Returns its position on the map.
    public Vector3 GetSafeSpawnCell(commands user, out ExpeditionMapData.ShipSpawnLocation ssl, int team, out Vector2Int cell, bool airship, bool waterCraft, bool landship)
    {
        IEnumerable<ExpeditionMapData.SpawnRegion> regions = md.regionalSpawnLocations;
        // A negative or out-of-range region index searches every region.
        int r = user.requestedRedeployRegion;
        IEnumerable<ExpeditionMapData.ShipSpawnLocation> all = regions.SelectMany(x => x.redployLocations);
        // Keeps locations that have no user yet and suit at least one requested vehicle type.
        List<ExpeditionMapData.ShipSpawnLocation> candidates = (r > -1 && r < regions.Count() ? regions.ElementAt(r).redployLocations : all)
            .Where(l => !l.user && ((airship && l.safeForAir) || (landship && l.safeForLand) || (waterCraft && l.safeForBoats))).ToList();
        // Locations in cells with no nearby airships are preferred when any exist.
        List<ExpeditionMapData.ShipSpawnLocation> quiet = candidates.Where(l => CellManager.cellManager.GetCellData(l.cell).GetNearbyAirships() == 0).ToList();
        if (quiet.Count > 0) candidates = quiet;
        // If nothing fits, any location is allowed, whether already taken or unsuited to the
        // vehicle.
        if (candidates.Count == 0) candidates = all.ToList();
        ssl = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        // Reserving the location makes it fail the free check on later calls.
        ssl.user = user;
        cell = ssl.cell;
        return ssl.GetGlobalPosition();
    }
    #endregion

    #region Debug commands
    /// <summary>
    /// Every difficulty's spawn list plus the cargo-ship list, with null lists skipped.
    /// </summary>
    static IEnumerable<CellData.ShipSpawn> KnownShips() => CellManager.cellManager.airshipSpawnsByDifficulty
        .Concat(new[] { CellManager.cellManager.cargoShipSpawns }).Where(s => s != null).SelectMany(s => s.shipSpawns);

    public void SpawnLocalShipByName(string shipName)
    {
        CellData.ShipSpawn spawn = KnownShips().FirstOrDefault(s => s.airship && s.airship.name == shipName);
        if (spawn == null)
        {
            ChatManager.chatManager.AddMessage("No ship named " + shipName);
            return;
        }
        Transform p = playercontrol.localPC.transform;
        // Spawns 150 units ahead of the player, on the last (AI) team.
        AirshipGenerator.AsyncFileToShip(spawn.GetShip(), p.position + p.forward * 150f, Quaternion.identity, commands.cmds, 7, teamData.Length - 1, true);
    }

    public void Benchmark() => StartCoroutine(RunBenchmark());

    IEnumerator RunBenchmark()
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; i < 300; i++) yield return null;
        // Averages the wall time of 300 frames; 5000 ms in total prints 16.67.
        Debug.Log("Benchmark: " + (watch.Elapsed.TotalMilliseconds / 300).ToString("0.00") + " ms per frame with " + allAirships.Count + " airships");
    }

    // Starts or stops spawning a known ship near the player every 20 seconds.
    public void EndlessSpawn()
    {
        // A second call stops the running spawner instead of starting another.
        if (endlessSpawn != null) { StopCoroutine(endlessSpawn); endlessSpawn = null; return; }
        endlessSpawn = StartCoroutine(SpawnForever());
    }

    IEnumerator SpawnForever()
    {
        CellData.ShipSpawn[] ships = KnownShips().Where(s => s.airship).ToArray();
        // When no ships are known, the coroutine ends at once; otherwise one ship spawns
        // immediately and another every 20 seconds.
        while (ships.Length > 0)
        {
            SpawnLocalShipByName(ships[UnityEngine.Random.Range(0, ships.Length)].airship.name);
            yield return new WaitForSeconds(20f);
        }
    }

    public void DamageAll() => HitAllParts(p => 100);
    /// <summary>
    /// Each part is asked for hp - 1 damage, so parts already at 1 hp are skipped by the
    /// positive-damage test.
    /// </summary>
    public void WeakenAll() => HitAllParts(p => p.hp - 1);

    void HitAllParts(Func<shipPart, int> damage)
    {
        foreach (shipManager s in allAirships.ToArray())
            foreach (shipPart p in s.sProps.parts)
                if (p && p.alive && damage(p) > 0) commands.cmds.DamagePart(p, damage(p));
    }

    public void DestroySome()
    {
        shipManager[] ships = allAirships.ToArray();
        // Destroys ships at even positions of a snapshot: indexes 0, 2, 4 and so on.
        for (int i = 0; i < ships.Length; i += 2) damageManager.DestroyShip(ships[i]);
    }

    public void DestroyAll()
    {
        foreach (shipManager s in allAirships.ToArray()) damageManager.DestroyShip(s);
    }

    public void DisableCollisions()
    {
        foreach (shipManager s in allAirships)
            foreach (Collider c in s.GetComponentsInChildren<Collider>()) c.enabled = false;
    }
    #endregion
}
