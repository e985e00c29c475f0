using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wind stream along the feature's forward axis: the authority of each ship in the cell and
/// within reach of the axis is pushed along it.
/// </summary>
public class CFJetStream : CellFeature
{
    public float radius = 150f;
    public float acceleration = 8f;
    private HashSet<shipManager> ships = new HashSet<shipManager>();

    public override void ShipEnteredCell(shipManager sm)
    {
        ships.Add(sm);
    }

    public override void ShipExitedCell(shipManager sm)
    {
        ships.Remove(sm);
    }

    private void FixedUpdate()
    {
        ships.RemoveWhere(s => !s);
        foreach (shipManager sm in ships)
        {
            Vector3 d = sm.transform.position - transform.position;
            if (sm.HasAuthority() && (d - Vector3.Project(d, transform.forward)).magnitude < radius)
                sm.rb.AddForce(transform.forward * acceleration, ForceMode.Acceleration);
        }
    }
}
