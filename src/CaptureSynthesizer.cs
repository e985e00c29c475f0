using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The map's active synthesizer, buffing the ships of its cell. A player ship holding its ground
/// near it, with no rival ship there, captures it over captureTime: the synthesizer stops and the
/// holder's faction gains bonus influence.
/// </summary>
public class CaptureSynthesizer : Synthesizer
{
    public float captureRadius = 200f;
    public float captureTime = 120f;
    public int bonusInfluence = 100;
    private shipManager controller;
    private float captureProgress;

    public override void ActivateSynthesizer(float t)
    {
        base.ActivateSynthesizer(t);
        GMData.GMDataScript.activeSynthesizer = this;
    }

    public override void UnlockSynthesizer()
    {
        base.UnlockSynthesizer();
        controller = null;
        if (GMData.GMDataScript.activeSynthesizer == this)
            GMData.GMDataScript.activeSynthesizer = null;
    }

    public void SetControllingShip(GameObject ship)
    {
        controller = ship ? ship.GetComponent<shipManager>() : null;
    }

    /// <summary>Brings a (re)joining player's copy up to date, through its private channel.</summary>
    public void SendSyncMessage(commands player)
    {
        player.CallRpcSetActiveSynthesizer(cell.location.x, cell.location.y, runTime);
        player.CallRpcSetSynthesizerController(controller ? controller.gameObject : null);
    }

    private void Update()
    {
        if (!active)
            return;
        runTime += Time.deltaTime;
        if (!NetworkServer.active)
            return;
        shipManager holder = null;
        foreach (shipManager sm in GMData.GMDataScript.allAirships)
        {
            if (sm.isAI || sm.sProps.destroyed || (sm.transform.position - transform.position).magnitude > captureRadius)
                continue;
            if (holder && !GMData.GMDataScript.AreTeamsAllied(holder.team, sm.team))
            {
                holder = null;
                break;
            }
            holder = holder ? holder : sm;
        }
        if (holder != controller)
        {
            SetControllingShip(holder ? holder.gameObject : null);
            captureProgress = 0f;
            commands.cmds.CallRpcSetSynthesizerController(holder ? holder.gameObject : null);
        }
        else if (controller)
        {
            captureProgress += Time.deltaTime;
            if (captureProgress >= captureTime)
                Captured();
        }
    }

    private void Captured()
    {
        var clan = GMData.GMDataScript.teamData[controller.team].clanID;
        if (clan != 0)
            GMData.GMDataScript.GetClanData(clan).AddBonusInfluence(bonusInfluence);
        UnlockSynthesizer();
    }
}
