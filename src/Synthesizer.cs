using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A cell's synthesizer. Activated or unlocked on the server, which tells every client; t is how
/// long it has already run.
/// </summary>
public class Synthesizer : MonoBehaviour
{
    public GameObject activeEffect;
    [System.NonSerialized] public bool active;
    protected float runTime;
    protected CellData cell;

    protected virtual void Awake()
    {
        cell = transform.root.GetComponent<CellData>();
    }

    public virtual void ActivateSynthesizer(float t)
    {
        active = true;
        runTime = t;
        activeEffect.SetActive(true);
        if (NetworkServer.active)
            commands.cmds.CallRpcSetActiveSynthesizer(cell.location.x, cell.location.y, t);
    }

    public virtual void UnlockSynthesizer()
    {
        active = false;
        activeEffect.SetActive(false);
        if (NetworkServer.active)
            commands.cmds.CallRpcDeactivateSynthesizer(cell.location.x, cell.location.y);
    }
}
