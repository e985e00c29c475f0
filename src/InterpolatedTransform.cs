using UnityEngine;

/// <summary>
/// Smooths a physics-moved transform between fixed steps: the pose after each step is recorded
/// (InterpolatedTransformUpdater calls LateFixedUpdate) and frames show a blend of the last two.
/// </summary>
public class InterpolatedTransform : MonoBehaviour
{
    private Vector3[] positions = new Vector3[2];
    private Quaternion[] rotations = new Quaternion[2];
    private int newest;

    private void OnEnable()
    {
        positions[0] = positions[1] = transform.localPosition;
        rotations[0] = rotations[1] = transform.localRotation;
    }

    private void FixedUpdate()
    {
        // Physics must start from the real pose of the last step, not the blended one.
        transform.localPosition = positions[newest];
        transform.localRotation = rotations[newest];
    }

    public void LateFixedUpdate()
    {
        newest = 1 - newest;
        positions[newest] = transform.localPosition;
        rotations[newest] = transform.localRotation;
    }

    private void Update()
    {
        float t = Mathf.Clamp01((Time.time - Time.fixedTime) / Time.fixedDeltaTime);
        transform.localPosition = Vector3.Lerp(positions[1 - newest], positions[newest], t);
        transform.localRotation = Quaternion.Slerp(rotations[1 - newest], rotations[newest], t);
    }
}
