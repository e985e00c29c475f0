/*
 * Shows a cell's ownership border with eight edge and corner renderers. A renderer is on where the
 * neighbouring cell in that direction has a different owner, and all are off for an unowned cell.
 * A corner also turns on when either adjacent edge is on, and its mesh is chosen from which
 * adjacent edges show. An owned cell gives all of its borders the material of its clan's flag.
 */
using UnityEngine;
using Steamworks;

public class InfluenceMapDisplay : MonoBehaviour {
    public CellData cd;
    public MeshRenderer northBorder;
    public MeshRenderer southBorder;
    public MeshRenderer eastBorder;
    public MeshRenderer westBorder;
    public MeshRenderer northEastBorder;
    public MeshRenderer southEastBorder;
    public MeshRenderer northWestBorder;
    public MeshRenderer southWestBorder;

    public MeshFilter northEastBorderMesh;
    public MeshFilter southEastBorderMesh;
    public MeshFilter northWestBorderMesh;
    public MeshFilter southWestBorderMesh;

    public Mesh[] cornerMeshes;

    /// <summary>
    /// Owner ID that stands for unowned cells and missing neighbours.
    /// </summary>
    private ulong nullID = (ulong)CSteamID.Nil;
    
    void Start() {
        UpdateDisplay();
    }

    public void UpdateDisplay() {
        ulong id = cd.GetOwnerID();
        UpdateBorder(northBorder, Vector2Int.up, id);
        UpdateBorder(eastBorder, Vector2Int.right, id);
        UpdateBorder(southBorder, Vector2Int.down, id);
        UpdateBorder(westBorder, Vector2Int.left, id);
        UpdateBorder(northEastBorder, new Vector2Int(1, 1), id);
        // The corner mesh is chosen from the edge states before the corner's own enabled state is
        // widened on the next line.
        DetermineCornerMesh(northBorder.enabled, eastBorder.enabled, northEastBorder.enabled, northEastBorderMesh);
        // For example, with north shown, east hidden and a diagonal neighbour of the same owner,
        // the corner still shows and uses cornerMeshes[1].
        northEastBorder.enabled |= northBorder.enabled || eastBorder.enabled;
        UpdateBorder(southEastBorder, new Vector2Int(1, -1), id);
        DetermineCornerMesh(eastBorder.enabled, southBorder.enabled, southEastBorder.enabled, southEastBorderMesh);
        southEastBorder.enabled |= southBorder.enabled || eastBorder.enabled;
        UpdateBorder(northWestBorder, new Vector2Int(-1, 1), id);
        DetermineCornerMesh(westBorder.enabled, northBorder.enabled, northWestBorder.enabled, northWestBorderMesh);
        northWestBorder.enabled |= northBorder.enabled || westBorder.enabled;
        UpdateBorder(southWestBorder, new Vector2Int(-1, -1), id);
        DetermineCornerMesh(southBorder.enabled, westBorder.enabled, southWestBorder.enabled, southWestBorderMesh);
        southWestBorder.enabled |= southBorder.enabled || westBorder.enabled;

        // Only an owned cell looks up a clan flag. For an unowned cell, the checks above have
        // already turned every renderer off.
        if (id > 0) {
            FlagGenerator.Flag flag = GMData.GMDataScript.GetClanData(id).flag;
            SetMaterial(flag.borderMaterial);
        }
    }

    private void UpdateBorder(MeshRenderer border, Vector2Int dir, ulong id) {
        // A neighbour lookup that returns nothing counts as unowned, so an owned cell at the map
        // edge shows its border there.
        CellData neighbor = CellManager.cellManager.GetCellData(cd.location + dir);
        ulong neighborId;
        if (neighbor) {
            neighborId = neighbor.GetOwnerID();
        } else neighborId = nullID;
        
        // On only when the owners differ and this cell has an owner.
        border.enabled = neighborId != id && !(id == nullID);
    }

    /// <summary>
    /// cornerMeshes needs at least four entries, indexed by the states of the two adjacent edges:
    /// both on 0, first only 1, second only 2, neither 3.
    /// </summary>
    private void DetermineCornerMesh(bool n1Enabled, bool n2Enabled, bool diagEnabled, MeshFilter mf) {
        if (n1Enabled && n2Enabled) {
            mf.sharedMesh = cornerMeshes[0];
        } else if (n1Enabled && !n2Enabled) {
            mf.sharedMesh = cornerMeshes[1];
        } else if (!n1Enabled && n2Enabled) {
            mf.sharedMesh = cornerMeshes[2];
        } else if (!n1Enabled && !n2Enabled) {
            mf.sharedMesh = cornerMeshes[3];
        }
    }

    public void SetMaterial(Material m) {
        northBorder.material = m;
        southBorder.material = m;
        eastBorder.material = m;
        westBorder.material = m;
        northEastBorder.material = m;
        southEastBorder.material = m;
        northWestBorder.material = m;
        southWestBorder.material = m;
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.white;

        // Outlines a 1024 by 1024 flat square centred on the object in the editor.
        Gizmos.DrawWireCube(this.transform.position, new Vector3(1024, 0, 1024));
    }
}
