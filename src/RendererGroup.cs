using UnityEngine;

/// <summary>
/// Renderers of a part that the ship hides at low detail (distant ships).
/// </summary>
[System.Serializable]
public class RendererGroup
{
    public Renderer[] renderers = new Renderer[0];
}
