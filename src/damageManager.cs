using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Damage rules for ship parts: hp hashes, armour, part death and its orphans, explosions, and the
/// end of a ship. Parts are found from colliders through GetRootPart.
/// </summary>
public static class damageManager
{
    public static shipPart GetRootPart(this GameObject go)
    {
        shipPart sp = go.GetComponent<shipPart>();
        subPart sub = go.GetComponent<subPart>();
        if (!sp && sub)
        {
            sp = sub.rootPart.GetComponent<shipPart>();
        }
        return sp;
    }

    public static shipPart GetRootPart(Component c)
    {
        return c.gameObject.GetRootPart();
    }

    /// <summary>
    /// The amount is the lower 16 bits read as signed (shipPart.GetDamageHash).
    /// </summary>
    public static int GetDamageFromHash(int hash)
    {
        return (short)hash;
    }

    /// <summary>
    /// Percent of damage dealt between clans: a stronger attacker deals less to a weaker clan and
    /// a weaker one more to a stronger clan, e.g. powers 200 against 100 give 50.
    /// </summary>
    public static int GetDamageMultiplier(int damagerPower, int targetPower)
    {
        return Mathf.Clamp(100 * (targetPower + 1) / (damagerPower + 1), 50, 150);
    }

    /// <summary>
    /// Armour (reductionPercent) is lowered by the penetration, and blast-resistant parts share a
    /// blast among the pool of them hit; e.g. 100 damage, pen 20, armour 50 gives 70.
    /// </summary>
    public static int ApplyDamageReduction(int damage, int pen, int reductionPercent, int pool = 1)
    {
        return damage * (100 - Mathf.Clamp(reductionPercent - pen, 0, 100)) / 100 / Mathf.Max(pool, 1);
    }

    /// <summary>
    /// Runs after the part's hp was set, so subscribers find the hp before the hit as hp + damage.
    /// </summary>
    public static void damageEffects(shipPart sp, int damage)
    {
        sp.ExecuteDamageEffects(damage);
    }

    public static void instantKillPart(shipPart sp)
    {
        if (!sp.alive)
        {
            return;
        }
        // The hp left is the killing hit; a part a hit already took to 0 had its effects then.
        int left = sp.hp;
        sp.hp = 0;
        if (left > 0)
        {
            damageEffects(sp, left);
        }
        sp.disablePart?.Invoke();
        if (!sp.standalone)
        {
            // A dead part stops shots; its mesh was already hidden from the combined mesh.
            foreach (Collider c in sp.GetComponentsInChildren<Collider>())
            {
                c.enabled = false;
            }
        }
        else
        {
            // A standalone part (a shell, a harpoon, a drone) leaves until it is reset and fired again.
            sp.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lowers (or, negative, raises) a part's hp through the side that may change it: the local
    /// player's commands, or the server's when there is no local player.
    /// </summary>
    public static void DamagePart(shipPart sp, int damage)
    {
        SendDamage(sp, damage, sp.sm && sp.sm.isAI);
    }

    static void SendDamage(shipPart sp, int damage, bool ai)
    {
        if (playercontrol.localPC)
        {
            (ai ? playercontrol.localPC.cmds.auxiliaryCommands : playercontrol.localPC.cmds).CallCmdDamageStandalonePart(sp.GetDamageMessage(damage));
        }
        else
        {
            commands.cmds.DamagePart(sp, damage);
        }
    }

    static void DamagePlayer(playerHP p, int damage)
    {
        // The damager lowers the hp at once; the command leaves the sender's own copy alone.
        p.hp -= damage;
        if (playercontrol.localPC)
        {
            playercontrol.localPC.cmds.CallCmdSendPlayerDamage(damage, p.gameObject);
        }
        else
        {
            commands.cmds.CallRpcServerDamagePlayer(damage, p.gameObject);
        }
    }

    /// <summary>
    /// Damage from something that hit t (a drone beam, a drone itself): the part it belongs to,
    /// or else the player.
    /// </summary>
    public static void ClientDamage(Transform t, int damage, int pen, bool isAI)
    {
        shipPart sp = t.gameObject.GetRootPart();
        if (sp)
        {
            SendDamage(sp, ApplyDamageReduction(damage, pen, sp.props.damageReductionPercent), isAI);
            return;
        }
        playerHP p = t.root.GetComponent<playerHP>();
        if (p)
        {
            DamagePlayer(p, damage);
        }
    }

    /// <summary>
    /// Damages every living part (but ignore) with a collider within radius of position, one
    /// command per ship, and with hitPlayers the players too. Returns the part nearest the centre.
    /// </summary>
    public static shipPart Explosion(Vector3 position, float radius, int damage, int pen, bool hitPlayers, shipPart ignore = null)
    {
        Dictionary<shipManager, List<int>> hitShips = new Dictionary<shipManager, List<int>>();
        HashSet<shipPart> hitParts = new HashSet<shipPart>();
        HashSet<playerHP> hitPlayersSet = new HashSet<playerHP>();
        shipPart nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (Collider c in Physics.OverlapBox(position, Vector3.one * radius, Quaternion.identity, ~0))
        {
            float d = Vector3.Distance(c.ClosestPoint(position), position);
            if (d > radius)
            {
                continue;
            }
            shipPart sp = GetRootPart(c);
            if (sp && sp != ignore && sp.alive && hitParts.Add(sp))
            {
                if (d < nearestDistance)
                {
                    nearest = sp;
                    nearestDistance = d;
                }
                if (sp.standalone)
                {
                    SendDamage(sp, ApplyDamageReduction(damage, pen, sp.props.damageReductionPercent), false);
                }
                else
                {
                    if (!hitShips.ContainsKey(sp.sm))
                    {
                        hitShips[sp.sm] = new List<int>();
                    }
                    hitShips[sp.sm].Add(sp.partNum);
                }
            }
            else if (!sp && hitPlayers && c.transform.root.GetComponent<playerHP>() is playerHP p && hitPlayersSet.Add(p))
            {
                DamagePlayer(p, damage);
            }
        }
        foreach (KeyValuePair<shipManager, List<int>> ship in hitShips)
        {
            if (playercontrol.localPC)
            {
                playercontrol.localPC.cmds.CallCmdDamageManyParts(ship.Key.gameObject, ship.Value.ToArray(), damage, pen);
            }
            else
            {
                commands.cmds.DamageManyParts(ship.Key.gameObject, ship.Value.ToArray(), damage, pen, ship.Key.team);
            }
        }
        return nearest;
    }

    public static Vector3[] FindBoundCorners(Bounds b)
    {
        Vector3[] corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            corners[i] = new Vector3((i & 1) != 0 ? b.max.x : b.min.x, (i & 2) != 0 ? b.max.y : b.min.y, (i & 4) != 0 ? b.max.z : b.min.z);
        }
        return corners;
    }

    public static List<shipPart> reconcileOrphans(shipPart target)
    {
        return reconcileManyOrphans(new List<shipPart> { target });
    }

    /// <summary>
    /// The dying parts, then every living part that, without them, no longer connects through
    /// living neighbours to a living root part (standalone parts hang on nothing). A ship without
    /// root parts has no orphans.
    /// </summary>
    public static List<shipPart> reconcileManyOrphans(List<shipPart> dying)
    {
        List<shipPart> result = new List<shipPart>(dying);
        if (dying[0].sm.sProps.rootCt == 0)
        {
            return result;
        }
        shipPart[] parts = dying[0].sm.sProps.parts;
        HashSet<shipPart> reached = new HashSet<shipPart>(dying);
        Queue<shipPart> open = new Queue<shipPart>();
        foreach (shipPart p in parts)
        {
            if (p && p.alive && p.root && reached.Add(p))
            {
                open.Enqueue(p);
            }
        }
        while (open.Count > 0)
        {
            shipPart held = open.Dequeue();
            // A part's slaves (a crow's nest on its mast) hang on it.
            reached.UnionWith(held.hasSlaves ? held.slaves : new shipPart[0]);
            foreach (int n in held.props.neighbors)
            {
                shipPart p = parts[n];
                if (p && p.alive && reached.Add(p))
                {
                    open.Enqueue(p);
                }
            }
        }
        foreach (shipPart p in parts)
        {
            if (p && p.alive && !p.standalone && !reached.Contains(p))
            {
                result.Add(p);
            }
        }
        return result;
    }

    public static int[] convertToPNums(shipPart[] parts)
    {
        int[] nums = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            nums[i] = parts[i].partNum;
        }
        return nums;
    }

    public static shipPart[] convertToSP(shipProps props, int[] partNums)
    {
        shipPart[] parts = new shipPart[partNums.Length];
        for (int i = 0; i < partNums.Length; i++)
        {
            parts[i] = props.parts[partNums[i]];
        }
        return parts;
    }

    /// <summary>
    /// Ends a ship on the server. A ship destroyed in battle (despawn false) pays its bounty to the
    /// team of the player who damaged it last; a despawned one (cell emptied, extracted,
    /// abandoned) pays nothing. shipManager.OnDestroy tells the subscribers.
    /// </summary>
    public static void DestroyShip(shipManager sm, bool despawn = true)
    {
        if (sm.sProps.destroyed)
        {
            return;
        }
        sm.despawned = despawn;
        sm.Defeat();
        sm.sProps.destroyed = true;
        playerHP killer = sm.lastDamagedBy;
        if (!despawn && killer && killer.team != sm.team)
        {
            if (killer.pc.homeShip)
            {
                killer.pc.homeShip.collectedBounty += sm.bounty;
            }
            foreach (playerHP p in GMData.GMDataScript.teamData[killer.team].livingPlayers)
            {
                if (p)
                {
                    p.pc.cmds.onlyThisUser.CallRpcShipDestroyedReward(sm.bounty, sm.gameObject, sm.special);
                }
            }
        }
        Object.Destroy(sm.gameObject);
    }
}
