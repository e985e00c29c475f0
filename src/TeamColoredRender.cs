using UnityEngine;

/// <summary>
/// A renderer that takes its team's material; with materialOverride it uses its own pair of
/// materials instead of the dummy's team materials.
/// </summary>
public class TeamColoredRender : MonoBehaviour
{
    public bool materialOverride;
    public Material[] materials;

    public void Configure(Material m, PlayerDummy dummy)
    {
        GetComponent<Renderer>().sharedMaterial = m;
    }
}
