/*
 * Keeps a particle system's live particles in place when the cell manager shifts the world, by
 * adding each shift vector to every particle.
 */
using UnityEngine;

public class CellParticleShift : MonoBehaviour {
    private ParticleSystem ps;

    void Start() {
        ps = GetComponent<ParticleSystem>();
        CellManager.cellManager.CellShiftEventHandler += Shift;
    }

    void OnDestroy() {
        CellManager.cellManager.CellShiftEventHandler -= Shift;
    }

    private void Shift(Vector3 shift) {
        int count = ps.particleCount;
        if (count > 0) {
            // The buffer holds only the particles alive at this moment, and when none exist the
            // transform is not moved either.
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[count];
            ps.GetParticles(particles, count);
            for (int i = 0; i < count; ++i) {
                particles[i].position += shift;
            }

            ps.SetParticles(particles, count);
            // Only a root object moves itself, because a parented one is carried by its parent.
            if (!transform.parent) this.transform.position += shift;
        }
    }
}
