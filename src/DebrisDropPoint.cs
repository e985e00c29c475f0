/*
 * Spawns the debris object at this point when the part is disabled, at quality levels below 3, and
 * removes it after five seconds.
 */
using UnityEngine;

public class DebrisDropPoint : MonoBehaviour
{
    [SerializeField] shipPart sp;
    [SerializeField] GameObject debris;
    private void Awake()
    {
        sp.disablePart += DropDebris;
    }

    void DropDebris()
    {
        if (sp.sm.qualityLevel < 3)
        {
            Destroy(Instantiate(debris, transform.position, transform.rotation), 5);
        }
    }
}
