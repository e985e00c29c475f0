/*
 * On each cell swap, deactivates its object if its offset from the current cell is greater than
 * maxDistance, comparing squared lengths. Nothing here turns the object back on.
 */
using UnityEngine;

public class DisableIfDistant : MonoBehaviour {
    [SerializeField] private int maxDistance = 2;
    public bool hidden = false;

    private void Start() {
        // Squared once so it can be compared with sqrMagnitude. For example, 2 becomes 4, so an
        // offset of (1,2), whose squared length is 5, hides the object.
        maxDistance *= maxDistance;
        if (CellManager.cellManager) {
            CellManager.cellManager.CellSwapEventHandler += EvaulateIfHidden;
        }
    }
    private void OnDestroy() {
        if (CellManager.cellManager) {
            CellManager.cellManager.CellSwapEventHandler -= EvaulateIfHidden;
        }
    }
    private void EvaulateIfHidden(Vector2Int activeCell) {
        if (CellManager.cellManager.GetCurrentCellOffset(this.transform.position).sqrMagnitude > maxDistance) {
            if (!hidden) {
                hidden = true;
                this.gameObject.SetActive(false);
            }
        }
    }
}
