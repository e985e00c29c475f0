using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cargo tube part. Tubes touching each other form a network; the pads touching that network are
/// its end points.
/// </summary>
public class CargoTube : MonoBehaviour
{
    [SerializeField] private shipPart sp;

    public List<CargoPad> GetNetworkEndPoints()
    {
        List<CargoPad> pads = new List<CargoPad>();
        HashSet<shipPart> seen = new HashSet<shipPart> { sp };
        Queue<shipPart> open = new Queue<shipPart>();
        open.Enqueue(sp);
        while (open.Count > 0)
        {
            foreach (int n in open.Dequeue().props.neighbors)
            {
                shipPart p = sp.sm.sProps.parts[n];
                if (!p || !p.alive || !seen.Add(p))
                    continue;
                CargoPad pad = p.GetComponent<CargoPad>();
                if (pad)
                    pads.Add(pad);
                else if (p.GetComponent<CargoTube>())
                    open.Enqueue(p);
            }
        }
        return pads;
    }
}
