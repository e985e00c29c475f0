using UnityEngine;

// A player's networked position. The server sets ignorePositionData while it places the player
// itself (spawning, joining a crew), so that the client's reports wait until it is done.
public class syncPlayerPos : MonoBehaviour
{
    public bool ignorePositionData;

    // Puts the player there at once, off any platform it stood on.
    public void SnapToPosition(Vector3 position, Quaternion rotation)
    {
        transform.rotation = rotation;
        GetComponent<playercontrol>().SnapToPosition(position, null);
    }
}
