using UnityEngine;

/// <summary>
/// State that all parts of one kind share on a ship (shipManager.GetShipWidePartData); the ship
/// runs its Update and FixedUpdate.
/// </summary>
public class ShipWidePartData : Object
{
    public shipManager sm;

    public virtual void Create(shipManager sm)
    {
        this.sm = sm;
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void Update()
    {
    }
}
