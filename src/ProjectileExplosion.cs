/*
 * Plays a hit effect that can stay attached to a moving target. Detonate activates it, starts the
 * particles and stores the point in the parent's local space. Update then re-places it from that
 * transform each frame and deactivates it once the particles stop.
 */
using UnityEngine;

public class ProjectileExplosion : MonoBehaviour
{
    [SerializeField] private ParticleSystem ps;

    private Transform followThis;
    private Vector3 localPosition;

    public void Detonate(Vector3 p, Quaternion r, Transform parent) {
        gameObject.SetActive(true);
        ps.Play();
        transform.localPosition = p;
        followThis = parent;
        if (parent) {
            localPosition = parent.InverseTransformPoint(p);
        }
        else {
            localPosition = p;
        }

    }

    void Update() {
        if(followThis) {
            transform.localPosition = followThis.TransformPoint(localPosition);
        }

        if(!ps.isPlaying) {
            gameObject.SetActive(false);
        }
    }

    void Reset () {
        ps = GetComponent<ParticleSystem>();
        // Resetting the component in the editor registers it as hitPuff on the projectile at the
        // root.
        transform.root.GetComponent<projectile>().hitPuff = this;
    }

    private void OnDestroy() {
        followThis = null;
        ps = null;
    }
}
