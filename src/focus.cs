using System.Collections.Generic;
using UnityEngine;

// The hangar builder's shading of parts: it swaps a part's materials for a shade (invalid,
// auto-hammered) and puts the originals back, and tells whether a menu holds the input.
public class focus : MonoBehaviour
{
    // The preview of the part to place, which follows the build cursor.
    public class GhostCube : MonoBehaviour
    {
        public bool hidden;
    }

    // The link to a friend's hangar for building together.
    public class MultiBuildManager : MonoBehaviour
    {
        public bool connected;
    }

    public static bool menuTog;

    public GhostCube ghostCube;
    public MultiBuildManager mbm;
    public Material invalidMaterial;
    public Material coveredByAutoHammerMaterial;
    public bool showingPartOverlay;

    readonly Dictionary<Renderer, Material> originals = new Dictionary<Renderer, Material>();

    void Start()
    {
        foreach (cubeProps part in garage.garageObj.partsThatExist)
            part.partCollidedCallback += GhostTouched;
    }

    // A part the ghost cube's trigger enters shades as colliding until the ghost moves on.
    void GhostTouched(cubeProps part, Collider col)
    {
        if (col.GetComponent<GhostCube>())
            part.SetGhostCubeColliding(true, this);
    }

    public void MoveGhost(Vector3 position)
    {
        ghostCube.transform.position = position;
        foreach (cubeProps part in garage.garageObj.partsThatExist)
            part.ResetGhostCubeColliding(this);
    }

    public void setMats(GameObject part, Material shade)
    {
        foreach (Renderer r in part.GetComponentsInChildren<Renderer>())
        {
            if (!originals.ContainsKey(r))
                originals[r] = r.sharedMaterial;
            r.sharedMaterial = shade;
        }
    }

    public void ResetMats(cubeProps part)
    {
        foreach (Renderer r in part.GetComponentsInChildren<Renderer>())
        {
            if (originals.TryGetValue(r, out Material m))
            {
                r.sharedMaterial = m;
                originals.Remove(r);
            }
        }
    }

    public void togMenus(bool open)
    {
        menuTog = open;
    }

    // Shows which parts of the ship on display are auto-hammered.
    public void PaintAutohammeredParts()
    {
        showingPartOverlay = true;
        foreach (cubeProps part in garage.garageObj.partsThatExist)
            part.DetermineShade(this);
    }
}
