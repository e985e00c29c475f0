using UnityEngine;

/// <summary>
/// Something placed in a cell that wants to hear of it: it joins its cell's feature list at load,
/// is initialised with the cell and told of ships entering and leaving.
/// </summary>
public class CellFeature : MonoBehaviour
{
    [System.NonSerialized] public CellData cell;

    protected virtual void Awake()
    {
        cell = transform.root.GetComponent<CellData>();
        cell.cellFeatures.Add(this);
    }

    public virtual void InitializeFeature()
    {
    }

    public virtual void ShipEnteredCell(shipManager sm)
    {
    }

    public virtual void ShipExitedCell(shipManager sm)
    {
    }
}
