using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// A player's hit points, team, crew and name. The local player dies when its hp runs out and then
// respawns at a free recon pod of its home ship (or where it is, without one); with orbitNextDeath
// set it orbits its ship instead until told to respawn.
public class playerHP : NetworkBehaviour
{
    public playercontrol pc;
    public int hp = 100;
    public int hpMax = 100;
    public bool dead;
    public int deaths;
    public float respawnTime = 5f;
    public bool orbitNextDeath;
    public playerHP lastDamagedBy;

    public int team = -1;
    public int crew = -1;
    public bool isCaptain;
    public bool isMod;
    public string alias = "";
    public ulong steamId;
    public ulong clanId;
    public HashSet<QuestManager.Cosmetic> cosmeticLoadout;
    public bool autoKickGriefingCrew;
    public bool piloting;
    public shipManager lastPilotedShip;

    void Awake()
    {
        pc = GetComponent<playercontrol>();
    }

    void Update()
    {
        if (isLocalPlayer && !dead && hp <= 0)
        {
            dead = true;
            deaths++;
            pc.inventory.dropAll();
            pc.cmds.ToggleVisibility(false);
            if (!orbitNextDeath)
                InitiateRespawn();
            else if (pc.originalHomeShip)
                pc.camCon.OrbitTarget(pc.originalHomeShip.transform, 50f, 1f);
        }
    }

    public void SetTeam(int team, int crew, bool captain, bool mod)
    {
        this.team = team;
        this.crew = crew;
        isCaptain = captain;
        isMod = mod;
    }

    public void SetAlias(string alias)
    {
        this.alias = alias;
    }

    // Leaves the player dead until something respawns it (a redeploy does).
    public void SuicideWithoutRespawn()
    {
        StopAllCoroutines();
        hp = 0;
        dead = true;
        pc.cmds.ToggleVisibility(false);
    }

    public void InitiateRespawn()
    {
        StopAllCoroutines();
        StartCoroutine(Respawn());
    }

    IEnumerator Respawn()
    {
        dead = true;
        shipManager home = pc.homeShip ? pc.homeShip : pc.originalHomeShip;
        reconPod pod = null;
        if (home)
        {
            foreach (reconPod r in home.sProps.reconPods)
            {
                if (!r.busy)
                {
                    pod = r;
                    break;
                }
            }
        }
        if (pod)
            pod.SetUser(gameObject);
        yield return new WaitForSeconds(respawnTime);
        if (pod)
        {
            pod.FinishRespawn();
            pc.SnapToPosition(pod.transform.TransformPoint(pod.respawnPosition), home.transform);
        }
        // The heal goes through the server like damage, so every copy gets the full hp; it is taken
        // here first, as the host's server sends on this copy's hp.
        int heal = hp - hpMax;
        hp = hpMax;
        pc.cmds.CallCmdSendPlayerDamage(heal, gameObject);
        dead = false;
        pc.camCon.EndOrbit();
        pc.cmds.ToggleVisibility(true);
    }
}
