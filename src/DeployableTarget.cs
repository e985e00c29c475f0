/*
 * Keeps the part listed in a 3x3 block of grid cells around its position while it is deployed, so
 * that cell-based lookups can find it. The entries are added on reset, removed on disable or
 * destroy, and moved when a five-second check finds that the part has changed cell.
 * registeredInCell links Register and Unregister.
 */
using UnityEngine;

/// <summary>
/// allows deployed machines to be tracked by the aim assist seeking crosshair
/// </summary>
public class DeployableTarget : MonoBehaviour
{

    /// <summary>
    /// Centre cell of the last Register call; Unregister removes entries around this cell, so it
    /// must match what was registered.
    /// </summary>
    Vector2Int registeredInCell;
    [SerializeField] public shipPart sp;

    public int tagMask;
    public bool noTeam;

    float locationUpdateTimer;
    private void Awake()
    {
        sp.disablePart += PartDisabled;
        sp.resetPart += PartDeployed;
    }

    void PartDeployed()
    {
        Register(CellManager.cellManager.GetCellOfPosition(transform.position));
    }

    void PartDisabled()
    {
        Unregister();
    }

    void Register(Vector2Int c)
    {
        // For c = (4,7) this registers the nine cells from (3,6) to (5,8), so searches from
        // neighbouring cells also see the target.
        for(int ix = -1; ix <= 1; ix++)
        {
            for (int iy = -1; iy <= 1; iy++)
            {
                Vector2Int placement = c + new Vector2Int(ix, iy);
                CellManager.cellManager.RegisterDeployable(this, placement);
            }
        }
        registeredInCell = c;
    }
    void Unregister()
    {
        for (int ix = -1; ix <= 1; ix++)
        {
            for (int iy = -1; iy <= 1; iy++)
            {
                CellManager.cellManager.UnregisterDeployable(this, registeredInCell + new Vector2Int(ix, iy));
            }
        }
    }

    private void Update()
    {
        locationUpdateTimer += Time.deltaTime;
        // Cell changes are checked only about every five seconds, so a moving target is
        // re-registered at most that often.
        if (locationUpdateTimer > 5)
        {
            locationUpdateTimer = 0;
            Vector2Int testCell = CellManager.cellManager.GetCellOfPosition(transform.position);
            if (testCell != registeredInCell)
            {
                Unregister();
                Register(testCell);
            }
        }
    }

    private void Reset()
    {
        sp = GetComponent<shipPart>();
    }

    private void OnDestroy()
    {
        // Skips removal when the cell manager no longer exists during teardown.
        if (CellManager.cellManager)
        {
            Unregister();
        }
    }
}
