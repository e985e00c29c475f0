/*
 * Spins this object about its own Y axis at speed degrees per second.
 */
using UnityEngine;

public class PSVortex : MonoBehaviour
{
    [SerializeField] private float speed;

    void Start()
    {
        
    }

    void Update()
    {
        transform.Rotate(new Vector3(0, speed * Time.deltaTime, 0), Space.Self);
    }
}
