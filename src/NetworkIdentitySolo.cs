/*
 * On an active server, each frame strips every observer but parent from the object's
 * NetworkIdentity and adds parent back once it is ready.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// Keeps a spawned object visible to one connection only, its parent's.
public class NetworkIdentitySolo : MonoBehaviour
{
    public NetworkConnection parent;

    void Update()
    {
        NetworkIdentity id = GetComponent<NetworkIdentity>();
        if (!NetworkServer.active || parent == null || id.observers == null) return;
        // Loops over a copy, since RemoveObserver alters the observers collection.
        foreach (NetworkConnection c in new List<NetworkConnection>(id.observers))
            if (c != parent) id.RemoveObserver(c);
        if (parent.isReady && !id.observers.Contains(parent)) id.AddObserver(parent);
    }
}
