/*
 * Applies ship-part damage, healing, destruction and repair requests across the network, plus a
 * few related relays (mag drive discharge, match time, lightning, player damage, kill rewards).
 * Local damage calls queue the firing projectile in projectiles/projInList and send a Command. On
 * the server, DamagePart or DamageManyParts clamps the change, updates hp, finds parts left
 * without support and kills them. The server then broadcasts hp hashes or killed part numbers, and
 * each client rebuilds the same state from them. Each server reply or client RPC dequeues the
 * oldest projectile so challenge progress matches its hit, and scoreboard and clan damage are
 * recorded on each side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using TMPro;
using static GMData;

public partial class commands : NetworkBehaviour
{
    [Command]
    public void CmdEndMagDriveCharge(GameObject ship, ushort pnum)
    {
        // On a host, the host's own player has already ended the discharge locally, so the server
        // applies it only for remote senders before relaying to the clients.
        if (!isLocalPlayer) GetPartFromShip(ship, pnum).GetComponent<MagneticDrive>().EndDischarge();
        CallRpcEndMagDriveCharge(ship, pnum);
    }

    [ClientRpc]
    public void RpcEndMagDriveCharge(GameObject ship, ushort pnum)
    {
        // Skips the server, which handled it in the Command, and the owning client, which already
        // ended its own discharge.
        if (!isServer && !isLocalPlayer) GetPartFromShip(ship, pnum).GetComponent<MagneticDrive>().EndDischarge();
    }

    [Command]
    public void CmdRequestMatchTimeUpdate()
    {
        // Replies only to the requesting client, through onlyThisUser, with the server's current
        // match time.
        onlyThisUser.CallRpcRequestMatchTimeUpdate(GMDataScript.matchTime);
    }

    [ClientRpc]
    public void RpcRequestMatchTimeUpdate(float t)
    {
        GMDataScript.UpdateMatchTime(t);
    }

    [ClientRpc]
    public void RpcShipDestroyedReward(int bounty, GameObject ship, int special)
    {
        QuestManager questManager = QuestManager.qm;
        // A positive bounty shows the gold popup and drives the bounty challenges; zero or
        // negative bounty only shows the no-gold popup, but the meat checks below still run either
        // way.
        if (bounty > 0)
        {
            UI_HUDManager.HUDCanvas.QuestCompletePopup("Enemy Ship Defeated", $"{bounty} gold", "Extract to Claim");

            if (ship)
            {
                // Ghost-ship challenges need the destroyed ship object to still exist, because its
                // buff is read from it; the dutchman special counts only when that buff is
                // present.
                if (ship.GetComponent<shipManager>().buffEffect == syncEffects.ShipBuffEffects.ghostShipBuff)
                {
                    questManager.AdvanceChallenge(QuestManager.Challenge.ghostShipHunter, 1);
                    questManager.AdvanceChallenge(QuestManager.Challenge.dailyMediumGhostShipDefeated, 1);
                    questManager.AdvanceChallenge(QuestManager.Challenge.spookeningMatchPlayed, 1);
                    if (special == (int)syncEffects.DestroyedShipSpecials.dutchman)
                    {
                        questManager.AdvanceChallenge(QuestManager.Challenge.dutchmanDestroyer, 1);
                        questManager.AdvanceChallenge(QuestManager.Challenge.achGhostShipDestroyed, 1);
                    }
                }
                if (special == (int)syncEffects.DestroyedShipSpecials.mechalodon)
                {
                    questManager.AdvanceChallenge(QuestManager.Challenge.sharksDefeated, 1);
                    questManager.AdvanceChallenge(QuestManager.Challenge.achMechalodonKill, 1);
                }
                // The thresholds stack: a bounty of 17 advances the easy and medium single-bounty
                // dailies but not the hard one.
                if (bounty >= 10)
                {
                    questManager.AdvanceChallenge(QuestManager.Challenge.dailyEasySingleBountyCollect, 1);
                }
                if (bounty >= 15)
                {
                    questManager.AdvanceChallenge(QuestManager.Challenge.dailyMediumSingleBountyCollect, 1);
                }
                if (bounty >= 20)
                {
                    questManager.AdvanceChallenge(QuestManager.Challenge.dailyHardSingleBountyCollect, 1);
                }
            }

            // Needs both this kill's bounty and the player's original home ship bounty to be at
            // least 50.
            if (bounty >= 50 && pc.originalHomeShip && pc.originalHomeShip.GetComponent<shipManager>().bounty >= 50)
                questManager.AdvanceChallenge(QuestManager.Challenge.pirateKing, 1);

            questManager.AdvanceChallenge(QuestManager.Challenge.achPirateHunter, 1);
        }
        else
        {
            UI_HUDManager.HUDCanvas.QuestCompletePopup("Enemy Ship Defeated", "pride and accomplishment", string.Empty);
        }
        if (special == (int)syncEffects.DestroyedShipSpecials.meatTainted)
        {
            questManager.AdvanceChallenge(QuestManager.Challenge.beatAnyMeat, 1);
            questManager.AdvanceChallenge(QuestManager.Challenge.defeatTaintedMeat, 1);
            // After each meat variant is counted, allMeatBeat advances once all three defeat
            // challenges report complete, so it can advance again on later meat kills.
            if (questManager.IsChallengeComplete(QuestManager.Challenge.defeatTaintedMeat) && questManager.IsChallengeComplete(QuestManager.Challenge.defeatUnstableMeat) && questManager.IsChallengeComplete(QuestManager.Challenge.defeatVanillaMeat))
            {
                questManager.AdvanceChallenge(QuestManager.Challenge.allMeatBeat, 1);
            }
        }
        else if (special == (int)syncEffects.DestroyedShipSpecials.meatUnstable)
        {
            questManager.AdvanceChallenge(QuestManager.Challenge.beatAnyMeat, 1);
            questManager.AdvanceChallenge(QuestManager.Challenge.defeatUnstableMeat, 1);
            if (questManager.IsChallengeComplete(QuestManager.Challenge.defeatTaintedMeat) && questManager.IsChallengeComplete(QuestManager.Challenge.defeatUnstableMeat) && questManager.IsChallengeComplete(QuestManager.Challenge.defeatVanillaMeat))
            {
                questManager.AdvanceChallenge(QuestManager.Challenge.allMeatBeat, 1);
            }
        }
        else if (special == (int)syncEffects.DestroyedShipSpecials.meatVanilla)
        {
            questManager.AdvanceChallenge(QuestManager.Challenge.beatAnyMeat, 1);
            questManager.AdvanceChallenge(QuestManager.Challenge.defeatVanillaMeat, 1);
            if (questManager.IsChallengeComplete(QuestManager.Challenge.defeatTaintedMeat) && questManager.IsChallengeComplete(QuestManager.Challenge.defeatUnstableMeat) && questManager.IsChallengeComplete(QuestManager.Challenge.defeatVanillaMeat))
            {
                questManager.AdvanceChallenge(QuestManager.Challenge.allMeatBeat, 1);
            }
        }
    }

    [ClientRpc]
    public void RpcCallLightning(Vector3 p)
    {
        // The server skips the strike; clients shift the position by their cell before striking.
        if (isServer) return;
        p = ApplyCellShift(p);
        GMDataScript.LightningStrike(p);
    }

    [ClientRpc]
    public void RpcServerDamagePlayer(int damage, GameObject target)
    {
        // Non-server clients subtract the damage here; the server does not apply it in this RPC.
        if (!isServer) target.GetComponent<playerHP>().hp -= damage;
    }

    public void DamageShipEngines(GameObject ship, int dmg)
    {

        shipManager sm = ship.GetComponent<shipManager>();

        // Sized from engineCount plus capacitorCount, and filled from the engines and capacitors
        // lists in that order, each entry paired with its damage by index.
        shipPart[] targets = new shipPart[sm.sProps.engineCount + sm.capacitorCount];
        int[] targetsDmg = new int[targets.Length];

        int i = 0;
        
        foreach (engine e in sm.sProps.engines)
        {
            targets[i] = e.partData;
            // Negative input is clamped to 0, so this path can never heal.
            targetsDmg[i] = Mathf.Clamp(dmg, 0, int.MaxValue);
            i++;
        }
        foreach (Capacitor c in sm.sProps.capacitors)
        {
            targets[i] = c.partData;
            targetsDmg[i] = Mathf.Clamp(dmg, 0, int.MaxValue);
            i++;
        }

        // Skips the call when the ship has no engines or capacitors, since DamageManyParts reads
        // targets[0].
        if (i > 0) DamageManyParts(targets, targetsDmg);
    }

    public void DamagePartWithProjectile(shipPart target, int damage, projectile p, bool increasesGriefScore = true)
    {
        // Auxiliary instances never queue projectiles, so MatchDamageToProjectile and the dequeue
        // steps below do nothing for them.
        if (!auxiliary)
        {
            projectiles.Add(p);
            projInList++;
        }
        // Both paths send the same damage message; the grief variant also scales cross-clan
        // healing and scores same-team hits.
        if (increasesGriefScore)
        {
            CallCmdDamageStandalonePart(target.GetDamageMessage(damage));
        }
        else
        {
            CallCmdDamageStandalonePartNoGrief(target.GetDamageMessage(damage));
        }
    }

    public void DamagePartsWithProjectile(GameObject ship, int[] targets, projectile p)
    {
        if (!auxiliary)
        {
            projectiles.Add(p);
            projInList++;
        }
        // The projectile is identified by its ship and shipWideId, so the server reads damage and
        // penetration from its own copy, not from the client.
        CallCmdDamageManyPartsWithProjectile(ship, targets, p.c.sp.sm.gameObject, p.shipWideId);
    }

    public void DamagePartsWithProjectile(GameObject ship, int[] targets, int damage, int pen, projectile p = null)
    {
        if (!auxiliary)
        {
            projectiles.Add(p);
            projInList++;
        }
        CallCmdDamageManyParts(ship, targets, damage, pen);
    }

    public void MatchDamageToProjectile(shipPart p, int damage, bool removeFromList = true)
    {
        if (!auxiliary && projInList > 0)
        {
            // Only the oldest queued projectile is credited, and only for non-standalone parts on
            // another team; the second argument is true when this damage would bring hp to zero or
            // below.
            if (!p.standalone && p.sm.team != pc.hpModule.team) projectiles[0].AdvanceChallenges(p, p.hp - damage <= 0);
            // Callers that will dequeue once per volley pass false so several parts hit by one
            // shot do not consume several queue entries.
            if (removeFromList)
            {
                projectiles.RemoveAt(0);
                projInList--;
            }
        }
    }

    [Command]
    public void CmdDamageStandalonePart(shipPart.DamageMessage dm)
    {
        // The decoded value is the requested hp change: positive is damage, negative is healing,
        // and its sign also picks how the part is looked up.
        int originalHash = damageManager.GetDamageFromHash(dm.damageHash);
        shipPart p = dm.ship.GetComponent<shipProps>().GetPartFromHash(dm.damageHash, originalHash < 0);
        if (!auxiliary && pc && !p.sm.isAI)
        {
            GameTeamData targetTeam = GMDataScript.teamData[p.sm.team], damageTeam = GMDataScript.teamData[pc.hpModule.team];
            // Cross-clan damage is scaled by a percentage from the two sides' summed powers; for
            // example a multiplier of 120 turns 50 into 60, with integer division truncating.
            if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0 && originalHash > 0)
            {
                int tp = targetTeam.clanData.teamPower;
                int dp = damageTeam.clanData.teamPower;
                // The target side is summed with the flag set to true and the damager side with
                // false, each call updating tp and dp by reference before the multiplier is read.
                targetTeam.clanData.SumPowers(new HashSet<ClanData> { targetTeam.clanData }, ref tp, new HashSet<ClanData> { damageTeam.clanData }, ref dp, true); //excludes synergies!
                damageTeam.clanData.SumPowers(new HashSet<ClanData> { targetTeam.clanData }, ref tp, new HashSet<ClanData> { damageTeam.clanData }, ref dp, false);
                int mult = damageManager.GetDamageMultiplier(dp, tp);
                originalHash = originalHash * mult / 100;
            }
            else if (targetTeam.clanID != 0 && damageTeam.clanID != targetTeam.clanID && originalHash < 0)
            {
                // Healing a part on a team in another nonzero clan keeps 33 percent, truncated
                // toward zero: -30 becomes -9.
                originalHash = originalHash * 33 / 100;
            }
        }
        DamagePart(p, originalHash);
        if (!p.standalone & !auxiliary)
        {
            // Category 1 is used for healing; damage uses 0 against another team or a ship spawned
            // on another team, and 3 for a ship both on and spawned on the dealer's team.
            if (p.sm.spawnedOnTeam != pc.hpModule.team || p.sm.team != pc.hpModule.team)
                GMDataScript.AddScoreboardEntry(gameObject, scp, p.gameObject, (originalHash < 0) ? 1 : 0, originalHash);
            else
                GMDataScript.AddScoreboardEntry(gameObject, scp, p.gameObject, (originalHash < 0) ? 1 : 3, originalHash);
        }
        // Clan damage totals use the already scaled value and only positive damage between two
        // different nonzero clans.
        if (pc && !auxiliary && !p.sm.isAI && originalHash > 0)
        {
            GameTeamData targetTeam = GMDataScript.teamData[p.sm.team], damageTeam = GMDataScript.teamData[pc.hpModule.team];
            if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0)
            {
                damageTeam.clanData.AddDamageDealt(originalHash, targetTeam.clanData);
            }
        }
    }

    [Command]
    public void CmdDamageStandalonePartNoGrief(shipPart.DamageMessage dm)
    {
        int originalHash = damageManager.GetDamageFromHash(dm.damageHash);
        // Same decoding as the grief variant, but the clan multiplier here applies to healing as
        // well as damage.
        shipPart p = dm.ship.GetComponent<shipProps>().GetPartFromHash(dm.damageHash, originalHash < 0);
        if (!auxiliary && pc && !p.sm.isAI)
        {
            GameTeamData targetTeam = GMDataScript.teamData[p.sm.team], damageTeam = GMDataScript.teamData[pc.hpModule.team];
            if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0)
            {
                int tp = targetTeam.clanData.teamPower;
                int dp = damageTeam.clanData.teamPower;
                targetTeam.clanData.SumPowers(new HashSet<ClanData> { targetTeam.clanData }, ref tp, new HashSet<ClanData> { damageTeam.clanData }, ref dp, true);
                damageTeam.clanData.SumPowers(new HashSet<ClanData> { targetTeam.clanData }, ref tp, new HashSet<ClanData> { damageTeam.clanData }, ref dp, false);
                int mult = damageManager.GetDamageMultiplier(dp, tp);
                originalHash = originalHash * mult / 100;
            }
        }
        DamagePart(p, originalHash);
        // Only hits on another team's ship are scored; same-team hits add no scoreboard entry on
        // this path.
        if (!p.standalone && p.sm.team != pc.hpModule.team && !auxiliary)
            GMDataScript.AddScoreboardEntry(gameObject, scp, p.gameObject, (originalHash < 0) ? 1 : 0, originalHash);
        if (pc && !auxiliary && !p.sm.isAI && originalHash > 0)
        {
            GameTeamData targetTeam = GMDataScript.teamData[p.sm.team], damageTeam = GMDataScript.teamData[pc.hpModule.team];
            if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0)
            {
                damageTeam.clanData.AddDamageDealt(originalHash, targetTeam.clanData);
            }
        }
    }

    [Command]
    void CmdDamageManyParts(GameObject ship, int[] targets, int damage, int pen)
    {
        // Without a player controller the damage is attributed to team 0 for the clan check.
        DamageManyParts(ship, targets, damage, pen, pc ? pc.hpModule.team : 0);
    }

    [Command]
    void CmdDamageManyPartsWithProjectile(GameObject ship, int[] targets, GameObject pShip, ushort p)
    {
        // The packed id holds the cannon part number in its low bits, taken by shifting left then
        // right by ShowPart, and the projectile index in its high bits, taken by shifting right by
        // MaskPart.
        fixedCannon fc = GetPartFromShip(pShip, (ushort)(((uint)p << ShowPart) >> ShowPart)).GetComponent<fixedCannon>();
        if (!fc)
        {
            Debug.LogError("Cannon not found: " + ((ushort)(((uint)p << ShowPart) >> ShowPart)));
            return;
        }
        int pID = p >> MaskPart;
        // A bad index is logged and the whole hit dropped, with no damage applied.
        if (pID < 0 || pID >= fc.pArray.Length)
        {
            Debug.LogError("Out of bounds pid: " + pID);
            return;
        }
        projectile pr = fc.pArray[pID];

        // Damage and penetration come from the server's projectile, and damageDealt is counted
        // only after SafeToDealDamage passes.
        if (!pr.SafeToDealDamage()) return;

        int projectileDamage = pr.GetDamage();
        int armorPen = pr.gArmorPenetration;

        pr.damageDealt++;
        // The damager team is the firing cannon's ship team, not the sending player's team.
        DamageManyParts(ship, targets, projectileDamage, armorPen, fc.shipMan.team);
    }

    public void DamageManyParts(GameObject ship, int[] targets, int damage, int pen, int damagerTeam)
    {
        if (!ship)
        {
            Debug.Log("Error: Damaged null ship");
            return;
        }

        shipManager sm = ship.GetComponent<shipManager>();
        
        // The multiplier stays at 100 (unchanged damage) unless both sides are in different
        // nonzero clans.
        int mult = 100;
        if (!auxiliary && pc && !sm.isAI)
        {
            GameTeamData targetTeam = GMDataScript.teamData[sm.team], damageTeam = GMDataScript.teamData[damagerTeam];
            if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0)
            {
                int tp = targetTeam.clanData.teamPower;
                int dp = damageTeam.clanData.teamPower;
                targetTeam.clanData.SumPowers(new HashSet<ClanData> { targetTeam.clanData }, ref tp, new HashSet<ClanData> { damageTeam.clanData }, ref dp, true); //excludes synergies!
                damageTeam.clanData.SumPowers(new HashSet<ClanData> { targetTeam.clanData }, ref tp, new HashSet<ClanData> { damageTeam.clanData }, ref dp, false);
                mult = damageManager.GetDamageMultiplier(dp, tp);
            }
        }

        shipProps sProps = sm.sProps;
        shipPart[] parts = new shipPart[targets.Length];
        int[] finalDamages = new int[targets.Length];

        int teamOfHit = sm.team;
        int teamOSpawned = sm.spawnedOnTeam;

        int index = 0;
        shipPart sp = null;
        int radialHealthPool = 0;
        // Counts the blast-resistant parts among the targets; that count is passed as the last
        // reduction argument for each blast-resistant part, while other parts pass 1.
        foreach (int t in targets)
        {
            sp = parts[index] = sProps.parts[t];
            radialHealthPool += sp.props.blastResist ? 1 : 0;
            index++;
        }

        int totalDamage = 0;
        index = 0;
        foreach (shipPart p in parts)
        {
            // Armor reduction is applied first and the clan percentage after, each step
            // truncating; the result is stored by index so finalDamages lines up with parts.
            int finalDamageToPart = finalDamages[index] = damageManager.ApplyDamageReduction(damage, pen, p.props.damageReductionPercent, p.props.blastResist ? radialHealthPool : 1) * mult / 100;
            // Only non-standalone parts count toward the total, and only when pc is set, so a
            // nonzero total guarantees pc is not null below.
            if (!p.standalone && pc) totalDamage += finalDamageToPart;
            index++;
        }
        if (totalDamage != 0)
        {
            if (!auxiliary && pc && !sm.isAI && totalDamage > 0)
            {
                GameTeamData targetTeam = GMDataScript.teamData[sm.team], damageTeam = GMDataScript.teamData[damagerTeam];
                if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0)
                {
                    damageTeam.clanData.AddDamageDealt(totalDamage, targetTeam.clanData);
                }
            }
            int localTeam = pc.hpModule.team;
            // Uses sp, the last part read in the first loop, as the scoreboard subject for the
            // whole volley.
            if (teamOfHit != localTeam || localTeam != teamOSpawned)
                GMDataScript.AddScoreboardEntry(gameObject, scp, sp.gameObject, (totalDamage < 0) ? 1 : 0, totalDamage);
            else if (!auxiliary)
                GMDataScript.AddScoreboardEntry(gameObject, scp, sp.gameObject, (totalDamage < 0) ? 1 : 3, totalDamage);
        }
        // The computed per-part values are passed on unclamped; the array overload clamps each one
        // against the part's current hp.
        DamageManyParts(parts, finalDamages);
    }

    public void DamagePart(shipPart target, int sentDamage)
    {

        // Dead parts ignore all further damage and healing, including the recently-damaged timer.
        if (target.alive)
        { //hasnt been destroyed yet

            #region SET RECENT DAMAGE TIMER
            //record that the ship has been damaged
            if (sentDamage > 0 && target.sm)
                target.sm.SetRecentlyDamaged(GMDataScript.matchTime, ownerDifficulty > 0);
            #endregion

            #region validation

            // With maxHp 100 and hp 30, a send of 50 becomes 30 and a heal of -90 becomes -70, so
            // hp stays between 0 and maxHp.
            int dmg = Mathf.Clamp(sentDamage, -(target.props.maxHp - target.hp), target.hp); //this prevents healing above max hp, and caps damage so its not applied >hp

            shipManager sm = target.sm;

            if (!target.standalone && sm.playerFortress) dmg = 0; //cannot damage player fortresses

            #endregion

            // Uses the unclamped value, so a hit on a fortress still counts as damage by this
            // player.
            if (!auxiliary && pc && !target.standalone && sentDamage > 0)
                target.sm.DamageByPlayer(pc.hpModule);

            // A hit that reaches zero hp takes the destruction path; any other change is applied
            // and broadcast as an hp message.
            if (target.hp - dmg <= 0)
            { //destroy the part, its parts, and their parts if they have no support

                // Standalone parts have no support structure, so they are killed directly and the
                // function ends.
                if (target.standalone && target.alive)
                {
                    target.hp -= dmg;
                    damageManager.damageEffects(target, dmg);
                    CallRpcDamagePart(target.GetHitpointMessage());
                    damageManager.instantKillPart(target);
                    return;
                }

                #region FIND PARTS ABOUT TO BE DESTROYED
                // The destroyed set comes from reconcileOrphans, starting at the hit part; the
                // part numbers are broadcast before the parts are killed so clients can resolve
                // them.
                shipPart[] destroyed = damageManager.reconcileOrphans(target).ToArray();
                #endregion

                CallRpcPropagateDamage(damageManager.convertToPNums(destroyed), sm.gameObject);

                #region MATCH PROJECTILE DAMAGE
                int totalDamage = 0;
                foreach (shipPart p in destroyed)
                {
                    // Parts are still alive here, so p.hp is their remaining health, which is
                    // counted as the damage that destroyed them.
                    if (p.alive)
                    {
                        if (!auxiliary)
                        {
                            totalDamage += p.hp;
                            if (isLocalPlayer) MatchDamageToProjectile(p, p.hp, false);
                            if (isLocalPlayer && playercontrol.localPC.activeTool) playercontrol.localPC.activeTool.RegisterPartDamage(p, p.hp, true);
                        }
                        damageManager.instantKillPart(p);
                    }
                }
                #endregion

                // Set once per destruction event so the ship's combined structures are rebuilt
                // after parts are removed.
                sm.doRebuildCombines = true;
                // The projectile was not dequeued per part above, so one entry is removed for the
                // whole event.
                if (isLocalPlayer && !auxiliary && projInList > 0)
                {
                    projectiles.RemoveAt(0);
                    projInList--;
                }

                if (totalDamage > 0 && pc)
                {
                    if (sm.team != pc.hpModule.team || sm.spawnedOnTeam != pc.hpModule.team)
                        GMDataScript.AddScoreboardEntry(gameObject, scp, destroyed[0].gameObject, 0, totalDamage);
                    else
                        GMDataScript.AddScoreboardEntry(gameObject, scp, destroyed[0].gameObject, 3, totalDamage);
                }
                // A ship left with fewer than 5 living parts is destroyed outright.
                if (sm.livingParts < 5)
                {
                    damageManager.DestroyShip(sm, false);
                    return;
                }
            }
            else
            {
                target.hp -= dmg;
                damageManager.damageEffects(target, dmg);
                CallRpcDamagePart(target.GetHitpointMessage());
            }
        }
    }

    public void DamageManyParts(shipPart[] targets, int[] sentDamages)
    { //sentDamage cannot overheal or overkill otherwise part hardening/time lag causes desyncs
        bool anyDestroyed = false;
        List<shipPart> destroyedOriginals = new List<shipPart>();
        int i;

        shipPart sp = null;
        bool allStandalone = true;

        // Marks the ship of the first target as recently damaged for every call, including pure
        // heals, and assumes all targets share that ship.
        if (targets.Length > 0 && targets[0].sm) targets[0].sm.SetRecentlyDamaged(GMDataScript.matchTime, ownerDifficulty > 0);

        for (i = 0; i < targets.Length; i++)
        {
            sp = targets[i];
            allStandalone &= sp.standalone;

            int dmg = sentDamages[i];

            if (!sp.standalone && sp.sm.playerFortress) dmg = 0; //cannot damage player fortresses

            if (sp.alive)
            {
                #region APPLY HEALTH MODIFICATION
                // Same clamp as DamagePart; the second Clamp keeps hp within 0 to maxHp.
                int dmgValidated = Mathf.Clamp(dmg, -(sp.props.maxHp - sp.hp), sp.hp); //cannot heal above max or kill completely with overdmg
                sp.hp = Mathf.Clamp(sp.hp - dmgValidated, 0, sp.props.maxHp);
                #endregion

                // Destroyed parts are only collected here; their orphans are resolved once after
                // the loop so shared supports are processed together.
                if (sp.hp < 1)
                { //this part is destroyed
                    destroyedOriginals.Add(sp);
                    anyDestroyed = true;
                }
                damageManager.damageEffects(sp, dmgValidated);
            }
            // Overwrites the caller's damage array in place with hp hashes, so clients set hp to
            // the server value instead of reapplying a delta.
            sentDamages[i] = sp.GetHitpointHash();
        }

        // One RPC carries the whole volley; it is sent before any part is destroyed.
        CallRpcDamageManyParts(targets[0].sm.gameObject, sentDamages);

        if (pc && sp && !auxiliary && !allStandalone) sp.sm.DamageByPlayer(pc.hpModule);

        if (anyDestroyed)
        {
            shipManager sm = targets[0].sm;
            shipPart[] destroyed = damageManager.reconcileManyOrphans(destroyedOriginals).ToArray();
            CallRpcPropagateDamage(damageManager.convertToPNums(destroyed), sm.gameObject);

            #region KILL AND MATCH PROJECTILE DAMAGE
            // Credits the remaining hp of each part killed by loss of support; parts already at 0
            // add nothing.
            float totalDamage = 0;
            foreach (shipPart p in destroyed)
            {
                if (p.alive)
                {
                    if (isLocalPlayer) MatchDamageToProjectile(p, p.hp, false);
                    totalDamage += p.hp;
                    damageManager.instantKillPart(p);
                }
            }
            #endregion

            sm.doRebuildCombines = true;
            if (isLocalPlayer && !auxiliary && projInList > 0)
            {
                projectiles.RemoveAt(0);
                projInList--;
            }

            if (totalDamage > 0 && pc)
            {
                // Unlike the single-part path, this choice only compares the ship's current team,
                // not the team it spawned on.
                if (sm.team != pc.hpModule.team)
                    GMDataScript.AddScoreboardEntry(gameObject, scp, destroyed[0].gameObject, 0, totalDamage);
                else
                    GMDataScript.AddScoreboardEntry(gameObject, scp, destroyed[0].gameObject, 3, totalDamage);
            }
            if (sm.livingParts < 5)
            {
                damageManager.DestroyShip(sm, false);
            }
        }
    }

    [ClientRpc]
    void RpcDamageManyParts(GameObject ship, int[] hpHashes)
    {
        if (!isServer && ship)
        {
            shipProps sp = ship.GetComponent<shipProps>();
            shipPart p = null;
            int dmg;
            bool allStandalone = true;

            int totalDamage = 0;

            for (int i = 0; i < hpHashes.Length; i++)
            {
                // The hash carries the part's new hp; the change is old hp minus new hp, so hp 40
                // with a decoded 25 gives 15 damage and leaves 25.
                dmg = damageManager.GetDamageFromHash(hpHashes[i]);
                p = sp.GetPartFromHash(hpHashes[i], dmg < 0);
                dmg = p.hp - dmg;
                totalDamage += dmg;
                allStandalone &= p.standalone;

                if (isLocalPlayer) MatchDamageToProjectile(p, dmg, false);

                // Math.Min keeps a heal from exceeding maxHp; a part reaching zero is killed here
                // without orphan checks, which arrive in RpcPropagateDamage.
                p.hp = Math.Min(p.hp - dmg, p.props.maxHp);
                damageManager.damageEffects(p, dmg);
                if (p.hp <= 0 && p.alive) damageManager.instantKillPart(p);
            }

            // Scoring uses the last part of the loop to decide standalone and team for the whole
            // volley.
            if (!p.standalone && !auxiliary && pc)
            {
                if (sp.sm.team != pc.hpModule.team || sp.sm.spawnedOnTeam != pc.hpModule.team)
                    GMDataScript.AddScoreboardEntry(gameObject, scp, p.gameObject, (totalDamage < 0) ? 1 : 0, totalDamage);
                else
                    GMDataScript.AddScoreboardEntry(gameObject, scp, p.gameObject, (totalDamage < 0) ? 1 : 3, totalDamage);
            }

            if (pc && !auxiliary && !p.sm.isAI && totalDamage > 0)
            {
                GameTeamData targetTeam = GMDataScript.teamData[p.sm.team], damageTeam = GMDataScript.teamData[pc.hpModule.team];
                if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0)
                {
                    damageTeam.clanData.AddDamageDealt(totalDamage, targetTeam.clanData);
                }
            }

            // The volley consumes a single projectile entry, since the per-part matches above
            // passed false.
            if (isLocalPlayer && !auxiliary && projInList > 0)
            {
                projectiles.RemoveAt(0);
                projInList--;
            }

            if (pc && p && !auxiliary && !allStandalone) p.sm.DamageByPlayer(pc.hpModule);
        }
    }

    [ClientRpc]
    public void RpcDamagePart(shipPart.DamageMessage dm)
    {

        if (!isServer && dm.ship)
        {
            // As in RpcDamageManyParts, the decoded value is the new hp and is turned into a delta
            // against the local hp.
            int sentDamage = damageManager.GetDamageFromHash(dm.damageHash);
            shipPart p = dm.ship.GetComponent<shipProps>().GetPartFromHash(dm.damageHash, sentDamage < 0);
            sentDamage = p.hp - sentDamage; //overwrites hp

            // Passes true, so this single-part update also dequeues the projectile entry.
            if (isLocalPlayer) MatchDamageToProjectile(p, sentDamage);

            // Caps the result at maxHp; there is no lower clamp, and a result at or below zero
            // kills the part.
            p.hp = (p.hp - sentDamage < p.props.maxHp) ? p.hp - sentDamage : p.props.maxHp;
            damageManager.damageEffects(p, sentDamage);
            if (p.hp <= 0 && p.alive)
            {
                damageManager.instantKillPart(p);
                if (p.sm) p.sm.doRebuildCombines = true;
            }

            if (pc && !auxiliary && !p.standalone)
            {
                if (p.sm.spawnedOnTeam != pc.hpModule.team || p.sm.team != pc.hpModule.team)
                    GMDataScript.AddScoreboardEntry(gameObject, scp, p.gameObject, (sentDamage < 0) ? 1 : 0, sentDamage);
                else
                    GMDataScript.AddScoreboardEntry(gameObject, scp, p.gameObject, (sentDamage < 0) ? 1 : 3, sentDamage);
                p.sm.DamageByPlayer(pc.hpModule);
            }

            // The clan total only counts positive changes between two different nonzero clans.
            if (pc && !auxiliary && !p.sm.isAI && sentDamage > 0)
            {
                GameTeamData targetTeam = GMDataScript.teamData[p.sm.team], damageTeam = GMDataScript.teamData[pc.hpModule.team];
                if (targetTeam.clanID != damageTeam.clanID && targetTeam.clanID != 0 && damageTeam.clanID != 0)
                {
                    damageTeam.clanData.AddDamageDealt(sentDamage, targetTeam.clanData);
                }
            }
        }
    }

    [ClientRpc]
    public void RpcPropagateDamage(int[] killedPartIDs, GameObject ship)
    {
        if (!isServer && ship)
        {
            int totalDamage = 0;

            shipManager sm = ship.GetComponent<shipManager>();
            // Part numbers are mapped back to this client's parts; those already dead are skipped,
            // and the others add their remaining hp to the total before being killed.
            shipPart[] destroyed = damageManager.convertToSP(sm.sProps, killedPartIDs);

            foreach (shipPart p in destroyed)
            {
                if (p.alive)
                {
                    if (isLocalPlayer) MatchDamageToProjectile(p, p.hp, false);
                    totalDamage += p.hp;
                    if (isLocalPlayer && playercontrol.localPC.activeTool) playercontrol.localPC.activeTool.RegisterPartDamage(p, p.hp, true);
                    damageManager.instantKillPart(p);
                }
            }

            // A rebuild is only requested when at least one part id arrived.
            if (destroyed.Length != 0) sm.doRebuildCombines = true;

            if (isLocalPlayer && !auxiliary && projInList > 0)
            {
                projectiles.RemoveAt(0);
                projInList--;
            }

            if (totalDamage > 0 && !auxiliary && pc)
            {
                if (sm.team != pc.hpModule.team || sm.spawnedOnTeam != pc.hpModule.team)
                    GMDataScript.AddScoreboardEntry(gameObject, scp, destroyed[0].gameObject, 0, totalDamage);
                else
                    GMDataScript.AddScoreboardEntry(gameObject, scp, destroyed[0].gameObject, 3, totalDamage);
            }
        }
    }

    [Command]
    public void CmdRequestShipRepairs(GameObject ship)
    {
        shipManager sm = ship.GetComponent<shipManager>();
        // Both repairs and tool refills are refused while the ship is recently damaged; damaged at
        // 100 and asked at 112 gives a wait of 18.0 seconds.
        if (sm.IsRecentlyDamaged())
        {
            float elapsed = GMDataScript.matchTime - sm.timeLastDamaged;
            onlyThisUser.CallRpcRefuseRepairs(30f - elapsed);
        }
        else
        {
            // In expedition mode the requester is charged 3 before any repair wave runs, and the
            // charge is not refunded if RepairShip returns false.
            if (GMDataScript.GameMode == GameModesData.GameModes.expedition)
                onlyThisUser.CallRpcAcceptRepairs(3);
            StartCoroutine(RepairWave(sm));
        }
    }

    [Command]
    public void CmdRequestShipDestruction(GameObject ship)
    {
        shipManager sm = ship.GetComponent<shipManager>();
        // As with abandoning: only a captain, and only a ship of their own team.
        if (sm.team != pc.hpModule.team || !pc.hpModule.isCaptain)
            return;
        if (sm.IsRecentlyDamaged())
        {
            float elapsed = GMDataScript.matchTime - sm.timeLastDamaged;
            onlyThisUser.CallRpcRefuseRepairs(30f - elapsed);
        }
        else
        {
            // The ship is destroyed first; then the host's own player goes to the hangar, while
            // for a remote requester this command's connection is disconnected once for each
            // living teammate on the same crew.
            damageManager.DestroyShip(sm, false);
            if (isLocalPlayer)
            {
                DMManager.mainMenu.toHangar();
            }
            else
            {
                foreach (playerHP p in GMDataScript.teamData[pc.hpModule.team].livingPlayers)
                {
                    if (p.crew == pc.hpModule.crew)
                    {
                        connectionToClient.Disconnect();
                    }
                }
            }
        }
    }

    [ClientRpc]
    void RpcAcceptRepairs(int cost)
    {
        // The cost is added as a negative amount, so it is taken from the stockpile.
        QuestManager.qm.AddToStockpile(new int[1] { -cost }, 2);
    }

    [ClientRpc]
    void RpcRefuseRepairs(float t)
    {
        // The "##.0" format shows one decimal place and drops a leading zero, so 0.5 prints as .5.
        ChatManager.chatManager.AddMessage("Ship recently damaged. Available in: " + t.ToString("##.0") + " seconds", null, Color.red);
    }

    IEnumerator RepairWave(shipManager sm)
    {
        // Up to three RepairShip calls run half a second apart; the wave stops as soon as a call
        // returns false or the ship no longer exists.
        if (!sm.RepairShip()) { yield break; }
        yield return new WaitForSeconds(0.5f);
        if (!sm || !sm.RepairShip()) { yield break; }
        yield return new WaitForSeconds(0.5f);
        if (sm) { sm.RepairShip(); }
    }

    [Command]
    public void CmdRequestToolRefill(GameObject ship)
    {
        shipManager sm = ship.GetComponent<shipManager>();
        if (sm.IsRecentlyDamaged())
        {
            float elapsed = GMDataScript.matchTime - sm.timeLastDamaged;
            onlyThisUser.CallRpcRefuseRepairs(30f - elapsed);
        }
        else
        {
            // Tool refills cost 2 in expedition mode, charged before the wave starts.
            if (GMDataScript.GameMode == GameModesData.GameModes.expedition)
                onlyThisUser.CallRpcAcceptRepairs(2);
            StartCoroutine(ToolRefillWave(sm));
        }
    }

    IEnumerator ToolRefillWave(shipManager sm)
    {
        // Up to five refills half a second apart, ending early when the ship is gone or
        // RefillTools returns false.
        for (int i = 0; i < 5; i++)
        {
            if (!sm || !sm.RefillTools()) { yield break; }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
