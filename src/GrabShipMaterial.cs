/*
 * On start, gives this renderer the shared part material of its root ship.
 */
using UnityEngine;
public class GrabShipMaterial : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Renderer>().material = transform.root.GetComponent<shipManager>().universalPartMaterial;
    }
}
