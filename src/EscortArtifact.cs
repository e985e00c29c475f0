using UnityEngine;

// The escort event's artifact: it appears at a cell, is taken toward its target and delivered there.
public class EscortArtifact : MonoBehaviour
{
    public Vector3 targetPosition;
    public float progress;

    public void SnapToPosition(Vector3 p)
    {
        transform.position = p;
        progress = 0f;
        gameObject.SetActive(true);
    }

    public void NotifyOfProgress(float p)
    {
        progress = p;
    }

    public void DeliverArtifact()
    {
        progress = 1f;
        gameObject.SetActive(false);
        if (ChatManager.chatManager) ChatManager.chatManager.AddMessage("The artifact has been delivered.");
    }
}
