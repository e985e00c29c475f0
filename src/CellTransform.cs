/*
 * Registers an object with the cell manager so that it keeps its place when the world is
 * recentred, taking one of four paths set by serialized flags. A particle system simulates in the
 * manager's space, a follower goes into the manager's player-centred list, a doNotMoveIfChild
 * object subscribes to the shift event, and anything else takes a cell transform slot. Initialize
 * runs from both Awake and Start, so a manager missing in Awake gets a second try in Start.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CellTransform : MonoBehaviour {
    [System.NonSerialized] public Transform t;
    [SerializeField] private bool followPlayer = false, isParticleSystem = false, railGunFix = false, doNotMoveIfChild = false;
    [SerializeField] public bool matchRotaiton = false;
    private bool initialized = false;
    private bool addedToToCellTransforms = false;

    private void Awake() {
        t = this.transform;
        Initialize();
    }

    void Start() {
        Initialize();
    }

    private void Initialize() {
        if (initialized) return;
        if (isParticleSystem) {
            // With railGunFix set, the particle system keeps its own simulation space.
            if (!railGunFix) {
                if (!CellManager.cellManager) return;
                ParticleSystem ps = GetComponent<ParticleSystem>();
                var main = ps.main;
                main.simulationSpace = ParticleSystemSimulationSpace.Custom;
                main.customSimulationSpace = CellManager.cellManager.transform;
            }
        } else if (followPlayer) {
            if (!CellManager.cellManager) return;
            // The loop reuses the first destroyed or null slot in the list, where index stops, and
            // appends only when no such slot exists.
            bool emptySlot = false;
            int index = 0;
            foreach (CellTransform o in CellManager.cellManager.centerOnPlayerTransforms) {
                if (!o) {
                    emptySlot = true;
                    break;
                }
                index++;
            }

            if (emptySlot) CellManager.cellManager.centerOnPlayerTransforms[index] = this;
            else CellManager.cellManager.centerOnPlayerTransforms.Add(this);
        } else if (doNotMoveIfChild) {
            if (!CellManager.cellManager) return;
            CellManager.cellManager.CellShiftEventHandler += Shift;
        } else {
            if (!CellManager.cellManager) return;
            addedToToCellTransforms = true;
            CellManager.cellManager.AddToEmptyCellTransformSlot(this);
        }

        // The early returns above leave this flag false, so Start can retry, while a second run
        // after success does nothing.
        initialized = true;
    }

    private void Shift(Vector3 shift) {
        // A parented object is carried by its parent, so only a root object takes the shift.
        if (this.transform.parent == null) this.transform.position += shift;
    }

    private void OnDestroy() {
        // An object that never initialized registered nothing, so it is skipped here.
        if (initialized && !isParticleSystem) {
            if (doNotMoveIfChild) {
                CellManager.cellManager.CellShiftEventHandler -= Shift;
            } else {
                if (addedToToCellTransforms) CellManager.cellManager.RemoveCellTransform(this);
            }
        }
    }
}
