/*
 * Sends client commands about ship parts, turrets, rideables, sub-vehicles, damage, repairs,
 * pings, weapons, race checkpoints and dumps. Every method follows the same pattern. With no
 * active client it only logs an error. When this object is also the server it calls the matching
 * Cmd method directly. Otherwise it serializes a message and passes it to SendCommandInternal.
 * Each message holds two header shorts, the command's hash constant, this object's netId and then
 * the arguments in parameter order, so the receiving side must read the fields back in exactly
 * that order. Each call builds its own writer, and no state carries over between calls.
 */
using UnityEngine.Networking;
using UnityEngine;

public partial class commands : NetworkBehaviour {


    /// <summary>
    /// Stands in for CmdTurretMountRequest on the calling side; ship and p are the only arguments
    /// that reach the server, along with the sender's netId.
    /// </summary>
    public void CallCmdTurretMountRequest(GameObject ship, ushort p)
    {
        // In a process with no active client, such as a dedicated server, the command is not run
        // at all and only an error is logged, so server-only code wanting this effect has to call
        // CmdTurretMountRequest itself.
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTurretMountRequest called on server.");
            return;
        }
        // On a host, where client and server share one process, the command runs at once and
        // synchronously with the caller's own object references, skipping serialization and the
        // network entirely.
        if (isServer)
        {
            CmdTurretMountRequest(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        // These two header shorts must come before everything else and in this order; every sender
        // in the file writes the same pair.
        writer.Write((short) 0);
        writer.Write((short) 5);
        // The hash constant picks which command the receiving side dispatches to, so two senders
        // with identical argument layouts differ only in this value.
        writer.WritePackedUInt32((uint) kCmdCmdTurretMountRequest);
        // The sender's netId lets the receiver find this same commands object on its side; the
        // NetworkIdentity is looked up with GetComponent on every call rather than cached.
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // A GameObject is written by the library as a reference to a networked object, not as its
        // contents, and is resolved back to the receiver's own instance.
        writer.Write(ship);
        // p widens from ushort to uint without loss; packed encoding keeps small values short, so
        // p = 7 takes one byte instead of four.
        writer.WritePackedUInt32((uint) p);
        // The second argument is the channel index; 0 is used by most senders here, while
        // position, rotation and target updates pick other indices.
        SendCommandInternal(writer, 0, "CmdTurretMountRequest");
    }

    /// <summary>
    /// Unlike the mount request, this dismount also carries an explicit player object after p, so
    /// the receiver gets the player as an argument as well as the sender's netId.
    /// </summary>
    public void CallCmdTurretDismount(GameObject ship, ushort p, GameObject player)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTurretDismount called on server.");
            return;
        }
        if (isServer)
        {
            CmdTurretDismount(ship, p, player);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdTurretDismount);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        // player is written last, matching its place in the parameter list; moving this write
        // without changing the reader would misalign the fields that follow it.
        writer.Write(player);
        SendCommandInternal(writer, 0, "CmdTurretDismount");
    }

    /// <summary>
    /// Same wire layout as the turret mount request, ship then p, distinguished only by its hash.
    /// </summary>
    public void CallCmdMountRideable(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMountRideable called on server.");
            return;
        }
        if (isServer)
        {
            CmdMountRideable(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdMountRideable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdMountRideable");
    }

    /// <summary>
    /// handsFree is appended as a single boolean after ship and p.
    /// </summary>
    public void CallCmdToggleHandsFreeRideable(GameObject ship, ushort p, bool handsFree)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdToggleHandsFreeRideable called on server.");
            return;
        }
        if (isServer)
        {
            CmdToggleHandsFreeRideable(ship, p, handsFree);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdToggleHandsFreeRideable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        writer.Write(handsFree);
        SendCommandInternal(writer, 0, "CmdToggleHandsFreeRideable");
    }

    /// <summary>
    /// Mirrors the mount sender above with no extra player argument, unlike the turret and wheel
    /// dismount senders.
    /// </summary>
    public void CallCmdDismountRideable(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDismountRideable called on server.");
            return;
        }
        if (isServer)
        {
            CmdDismountRideable(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdDismountRideable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdDismountRideable");
    }

    /// <summary>
    /// Writes two object and number pairs in the order dockShip, pd, vehicleShip, pv.
    /// </summary>
    public void CallCmdDockSubVehicle(GameObject dockShip, ushort pd, GameObject vehicleShip, ushort pv)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDockSubVehicle called on server.");
            return;
        }
        if (isServer)
        {
            CmdDockSubVehicle(dockShip, pd, vehicleShip, pv);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        // pd and pv are both packed ushorts, so the receiver cannot tell them apart by type;
        // swapping either the pairs or their order would silently exchange the dock and vehicle
        // roles.
        writer.WritePackedUInt32((uint) kCmdCmdDockSubVehicle);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(dockShip);
        writer.WritePackedUInt32((uint) pd);
        writer.Write(vehicleShip);
        writer.WritePackedUInt32((uint) pv);
        SendCommandInternal(writer, 0, "CmdDockSubVehicle");
    }

    /// <summary>
    /// The position message is serialized as a whole by the generated SubVehiclePositionMessage
    /// writer rather than field by field here.
    /// </summary>
    public void CallCmdSendSubVehiclePosition(SubVehicle.SubVehiclePositionMessage svpm)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendSubVehiclePosition called on server.");
            return;
        }
        if (isServer)
        {
            CmdSendSubVehiclePosition(svpm);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSendSubVehiclePosition);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WriteSubVehiclePositionMessage_SubVehicle(writer, svpm);
        // Uses channel index 2, the same as the turret rotation sender, instead of the 0 used by
        // mount and dock commands.
        SendCommandInternal(writer, 2, "CmdSendSubVehiclePosition");
    }

    /// <summary>
    /// Mount and dismount for turnables share the ship then p layout with the other mount senders.
    /// </summary>
    public void CallCmdMountTurnable(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMountTurnable called on server.");
            return;
        }
        if (isServer)
        {
            CmdMountTurnable(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdMountTurnable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdMountTurnable");
    }

    /// <summary>
    /// Same layout as CallCmdMountTurnable; only the hash tells the two apart.
    /// </summary>
    public void CallCmdDismountTurnable(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDismountTurnable called on server.");
            return;
        }
        if (isServer)
        {
            CmdDismountTurnable(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdDismountTurnable);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdDismountTurnable");
    }

    /// <summary>
    /// Takes the part object itself instead of a ship plus p, so a single object reference is the
    /// entire argument payload.
    /// </summary>
    public void CallCmdActivateNetworkPart(GameObject part)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdActivateNetworkPart called on server.");
            return;
        }
        if (isServer)
        {
            CmdActivateNetworkPart(part);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdActivateNetworkPart);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(part);
        SendCommandInternal(writer, 0, "CmdActivateNetworkPart");
    }

    /// <summary>
    /// CmdActivate and CmdActivateFromClient below write identical bytes apart from the hash, so
    /// the receiver separates them by hash alone.
    /// </summary>
    public void CallCmdActivate(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdActivate called on server.");
            return;
        }
        if (isServer)
        {
            CmdActivate(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdActivate);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdActivate");
    }

    public void CallCmdActivateFromClient(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdActivateFromClient called on server.");
            return;
        }
        if (isServer)
        {
            CmdActivateFromClient(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdActivateFromClient);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdActivateFromClient");
    }

    /// <summary>
    /// Gyro activation uses the same ship then p layout as the general activate sender.
    /// </summary>
    public void CallCmdActivateGyro(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdActivateGyro called on server.");
            return;
        }
        if (isServer)
        {
            CmdActivateGyro(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdActivateGyro);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdActivateGyro");
    }

    /// <summary>
    /// Wheel mount and dismount mirror the turret pair: the request carries ship and p, and the
    /// dismount adds a player object.
    /// </summary>
    public void CallCmdWheelMountRequest(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdWheelMountRequest called on server.");
            return;
        }
        if (isServer)
        {
            CmdWheelMountRequest(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdWheelMountRequest);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdWheelMountRequest");
    }

    public void CallCmdWheelDismount(GameObject ship, ushort p, GameObject player)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdWheelDismount called on server.");
            return;
        }
        if (isServer)
        {
            CmdWheelDismount(ship, p, player);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdWheelDismount);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        // As with the turret dismount, player follows p and must stay last.
        writer.Write(player);
        SendCommandInternal(writer, 0, "CmdWheelDismount");
    }

    /// <summary>
    /// pnum is written in the same packed form, and at the same position after ship, as p in the
    /// other senders.
    /// </summary>
    public void CallCmdEndMagDriveCharge(GameObject ship, ushort pnum)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdEndMagDriveCharge called on server.");
            return;
        }
        if (isServer)
        {
            CmdEndMagDriveCharge(ship, pnum);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdEndMagDriveCharge);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) pnum);
        SendCommandInternal(writer, 0, "CmdEndMagDriveCharge");
    }

    /// <summary>
    /// Carries no arguments, so the message ends right after the netId and the sender's identity is
    /// the whole payload.
    /// </summary>
    public void CallCmdRequestMatchTimeUpdate()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestMatchTimeUpdate called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestMatchTimeUpdate();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRequestMatchTimeUpdate);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdRequestMatchTimeUpdate");
    }

    /// <summary>
    /// The damage message goes through the generated DamageMessage serializer; the NoGrief sender
    /// below writes the same bytes and differs only in hash.
    /// </summary>
    public void CallCmdDamageStandalonePart(shipPart.DamageMessage dm)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDamageStandalonePart called on server.");
            return;
        }
        if (isServer)
        {
            CmdDamageStandalonePart(dm);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdDamageStandalonePart);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WriteDamageMessage_shipPart(writer, dm);
        SendCommandInternal(writer, 0, "CmdDamageStandalonePart");
    }

    /// <summary>
    /// Same payload as CallCmdDamageStandalonePart, so any change to the DamageMessage layout
    /// affects both commands.
    /// </summary>
    public void CallCmdDamageStandalonePartNoGrief(shipPart.DamageMessage dm)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDamageStandalonePartNoGrief called on server.");
            return;
        }
        if (isServer)
        {
            CmdDamageStandalonePartNoGrief(dm);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdDamageStandalonePartNoGrief);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        Unity.GeneratedNetworkCode._WriteDamageMessage_shipPart(writer, dm);
        SendCommandInternal(writer, 0, "CmdDamageStandalonePartNoGrief");
    }

    /// <summary>
    /// targets goes through the generated int-array serializer before the two scalar values.
    /// </summary>
    public void CallCmdDamageManyParts(GameObject ship, int[] targets, int damage, int pen)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDamageManyParts called on server.");
            return;
        }
        if (isServer)
        {
            CmdDamageManyParts(ship, targets, damage, pen);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdDamageManyParts);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        Unity.GeneratedNetworkCode._WriteArrayInt32_None(writer, targets);
        // damage and pen are signed ints cast to uint before packing. A negative value such as
        // damage = -1 becomes 4294967295 and takes the longest packed form, five bytes, and the
        // receiver gets -1 back only if it casts the unsigned value back to int.
        writer.WritePackedUInt32((uint) damage);
        writer.WritePackedUInt32((uint) pen);
        SendCommandInternal(writer, 0, "CmdDamageManyParts");
    }

    /// <summary>
    /// Unlike CallCmdDamageManyParts, this sender carries no damage numbers; after targets it
    /// writes a second object, pShip, and a packed ushort p.
    /// </summary>
    public void CallCmdDamageManyPartsWithProjectile(GameObject ship, int[] targets, GameObject pShip, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDamageManyPartsWithProjectile called on server.");
            return;
        }
        if (isServer)
        {
            CmdDamageManyPartsWithProjectile(ship, targets, pShip, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdDamageManyPartsWithProjectile);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        // The target array is written before pShip, so the receiver must read the array in full
        // before it reaches the second object reference.
        Unity.GeneratedNetworkCode._WriteArrayInt32_None(writer, targets);
        writer.Write(pShip);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdDamageManyPartsWithProjectile");
    }

    /// <summary>
    /// The repair, destruction and two refill requests each send only the ship reference after the
    /// netId.
    /// </summary>
    public void CallCmdRequestShipRepairs(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestShipRepairs called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestShipRepairs(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRequestShipRepairs);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdRequestShipRepairs");
    }

    /// <summary>
    /// Same single-reference layout as the repair request; only the hash decides which of the four
    /// requests the receiver runs.
    /// </summary>
    public void CallCmdRequestShipDestruction(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestShipDestruction called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestShipDestruction(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRequestShipDestruction);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdRequestShipDestruction");
    }

    public void CallCmdRequestToolRefill(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestToolRefill called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestToolRefill(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRequestToolRefill);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdRequestToolRefill");
    }

    public void CallCmdRequestScrapRefill(GameObject ship)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestScrapRefill called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestScrapRefill(ship);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRequestScrapRefill);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        SendCommandInternal(writer, 0, "CmdRequestScrapRefill");
    }

    /// <summary>
    /// Target synchronization uses channel index 1, which is separate from the 0 of one-off actions
    /// and the 2 of rotation and position updates.
    /// </summary>
    public void CallCmdSyncTurretPartTarget(GameObject ship, ushort p, GameObject target, ushort subTarget)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSyncTurretPartTarget called on server.");
            return;
        }
        if (isServer)
        {
            CmdSyncTurretPartTarget(ship, p, target, subTarget);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSyncTurretPartTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        // target is an object reference and subTarget a packed ushort, written as the last pair
        // after ship and p.
        writer.Write(target);
        writer.WritePackedUInt32((uint) subTarget);
        SendCommandInternal(writer, 1, "CmdSyncTurretPartTarget");
    }

    /// <summary>
    /// Same as the part-target sender but without subTarget, so the message ends after the target
    /// reference.
    /// </summary>
    public void CallCmdSyncTurretPlayerTarget(GameObject ship, ushort p, GameObject target)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSyncTurretPlayerTarget called on server.");
            return;
        }
        if (isServer)
        {
            CmdSyncTurretPlayerTarget(ship, p, target);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdSyncTurretPlayerTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        writer.Write(target);
        SendCommandInternal(writer, 1, "CmdSyncTurretPlayerTarget");
    }

    /// <summary>
    /// desiredRot is written by the library as four floats after ship and p.
    /// </summary>
    public void CallCmdRotateTurret(GameObject ship, ushort p, Quaternion desiredRot)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRotateTurret called on server.");
            return;
        }
        if (isServer)
        {
            CmdRotateTurret(ship, p, desiredRot);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRotateTurret);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        writer.Write(desiredRot);
        // Channel index 2 is shared with the sub-vehicle position sender.
        SendCommandInternal(writer, 2, "CmdRotateTurret");
    }

    /// <summary>
    /// globalLocation is written as three floats, and pingType is a signed int packed like the
    /// damage values, so a negative type costs five bytes.
    /// </summary>
    public void CallCmdIssuePing(Vector3 globalLocation, int pingType)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdIssuePing called on server.");
            return;
        }
        if (isServer)
        {
            CmdIssuePing(globalLocation, pingType);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdIssuePing);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(globalLocation);
        writer.WritePackedUInt32((uint) pingType);
        SendCommandInternal(writer, 0, "CmdIssuePing");
    }

    public void CallCmdFireCannon(GameObject ship, ushort p)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireCannon called on server.");
            return;
        }
        if (isServer)
        {
            CmdFireCannon(ship, p);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdFireCannon);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) p);
        SendCommandInternal(writer, 0, "CmdFireCannon");
    }

    /// <summary>
    /// Here p is a Vector3, not the ushort it is in the other senders; pnum and i are the ushorts,
    /// and the write order is ship, pnum, p, i, onTarget.
    /// </summary>
    public void CallCmdDetonateCannonShot(GameObject ship, ushort pnum, Vector3 p, ushort i, GameObject onTarget)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDetonateCannonShot called on server.");
            return;
        }
        if (isServer)
        {
            CmdDetonateCannonShot(ship, pnum, p, i, onTarget);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdDetonateCannonShot);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) pnum);
        // p is written as three raw floats between the two packed ushorts, so its position in the
        // sequence matters to the reader.
        writer.Write(p);
        writer.WritePackedUInt32((uint) i);
        writer.Write(onTarget);
        SendCommandInternal(writer, 0, "CmdDetonateCannonShot");
    }

    /// <summary>
    /// Sends only the gun object reference; no ship or part number accompanies it.
    /// </summary>
    public void CallCmdFireRailGun(GameObject gun)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireRailGun called on server.");
            return;
        }
        if (isServer)
        {
            CmdFireRailGun(gun);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdFireRailGun);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(gun);
        SendCommandInternal(writer, 0, "CmdFireRailGun");
    }

    /// <summary>
    /// checkpointID is a signed int packed after the ship reference, so a small positive ID such as
    /// 3 fits in one byte.
    /// </summary>
    public void CallCmdShipEnteredRaceCheckpoint(GameObject ship, int checkpointID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdShipEnteredRaceCheckpoint called on server.");
            return;
        }
        if (isServer)
        {
            CmdShipEnteredRaceCheckpoint(ship, checkpointID);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdShipEnteredRaceCheckpoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(ship);
        writer.WritePackedUInt32((uint) checkpointID);
        SendCommandInternal(writer, 0, "CmdShipEnteredRaceCheckpoint");
    }

    /// <summary>
    /// No object reference is written; x, y and cpIndex are packed ints, and they are the only data
    /// besides the sender's netId that reach the receiver.
    /// </summary>
    public void CallCmdRequestDumpContents(int x, int y, int cpIndex)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestDumpContents called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestDumpContents(x, y, cpIndex);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRequestDumpContents);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint) x);
        writer.WritePackedUInt32((uint) y);
        writer.WritePackedUInt32((uint) cpIndex);
        SendCommandInternal(writer, 0, "CmdRequestDumpContents");
    }

    /// <summary>
    /// Extends the dump contents layout with id and ind after x, y and cpIndex; all five are signed
    /// ints sent packed in parameter order.
    /// </summary>
    public void CallCmdRequestParcelFromDump(int x, int y, int cpIndex, int id, int ind)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRequestParcelFromDump called on server.");
            return;
        }
        if (isServer)
        {
            CmdRequestParcelFromDump(x, y, cpIndex, id, ind);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) kCmdCmdRequestParcelFromDump);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint) x);
        writer.WritePackedUInt32((uint) y);
        writer.WritePackedUInt32((uint) cpIndex);
        writer.WritePackedUInt32((uint) id);
        writer.WritePackedUInt32((uint) ind);
        SendCommandInternal(writer, 0, "CmdRequestParcelFromDump");
    }
}
