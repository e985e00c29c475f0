using UnityEngine;

// The player's camera: at the player's eyes, backed up behind them, or orbiting a target.
public class cameraControl : MonoBehaviour
{
    public playercontrol pc;
    public Vector3 eyeOffset = new Vector3(0f, 1.6f, 0f);
    public float aimRange = 2000f;
    public int aimMask = -1;

    Transform orbitTarget;
    float orbitDistance, orbitSpeed, orbitAngle;
    float backupDistance;

    void LateUpdate()
    {
        if (orbitTarget)
        {
            orbitAngle += orbitSpeed * 10f * Time.deltaTime;
            transform.rotation = Quaternion.Euler(20f, orbitAngle, 0f);
            transform.position = orbitTarget.position - transform.forward * orbitDistance;
            return;
        }
        Transform body = pc.transform;
        transform.rotation = (pc.stabilizeCamera ? Quaternion.Euler(0f, body.eulerAngles.y, 0f) : body.rotation);
        transform.position = body.TransformPoint(eyeOffset) - transform.forward * backupDistance;
    }

    // Circles the target at the distance, turning at speed (10 degrees a second per unit).
    public void OrbitTarget(Transform target, float distance, float speed)
    {
        orbitTarget = target;
        orbitDistance = distance;
        orbitSpeed = speed;
    }

    public void EndOrbit()
    {
        orbitTarget = null;
    }

    // Back to the view from the eyes.
    public void ReturnFace()
    {
        backupDistance = 0f;
    }

    public void ToggleBackupedUpCamera(float distance)
    {
        backupDistance = backupDistance > 0f ? 0f : distance;
    }

    // The first point along the view that is not part of ignore's hierarchy, or the end of the
    // aim range.
    public Vector3 GetNearestTargetUnderCrosshair(Transform ignore)
    {
        Ray ray = new Ray(transform.position, transform.forward);
        float range = aimRange;
        while (Physics.Raycast(ray, out RaycastHit hit, range, aimMask))
        {
            if (hit.transform.root != ignore)
                return hit.point;
            ray.origin = hit.point + ray.direction * 0.01f;
            range -= hit.distance + 0.01f;
        }
        return ray.GetPoint(range);
    }
}
