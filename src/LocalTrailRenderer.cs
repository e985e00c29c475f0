using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trail of a moving shell: keeps its last positions and draws them, in its own space, as the
/// vertices of the mesh shown by lr.
/// </summary>
public class LocalTrailRenderer : MonoBehaviour
{
    public Renderer lr;
    [SerializeField]
    private int length = 8;

    private readonly List<Vector3> points = new List<Vector3>();
    private Mesh mesh;

    public void ResetTrail()
    {
        points.Clear();
        UpdateTrail();
    }

    public void UpdateTrail()
    {
        points.Insert(0, transform.position);
        if (points.Count > length)
        {
            points.RemoveAt(length);
        }
        if (!mesh)
        {
            lr.GetComponent<MeshFilter>().sharedMesh = mesh = new Mesh();
        }
        Vector3[] v = new Vector3[points.Count];
        for (int i = 0; i < v.Length; i++)
        {
            v[i] = transform.InverseTransformPoint(points[i]);
        }
        mesh.vertices = v;
    }
}
