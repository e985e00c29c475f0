/*
 * Popup for one notification. It holds its text, button and source record, and when its animation
 * ends it asks its owning center to remove the oldest popup and load a queued one.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationPopup : MonoBehaviour
{
    public Text text;
    public Button button;
    public NotificationCenter.Notification notification;
    public NotificationCenter nCenter;

    private void Awake()
    {
        // Keeps the animator's state when the popup is disabled instead of resetting it.
        if (TryGetComponent(out Animator anim))
        {
            anim.keepAnimatorControllerStateOnDisable = true;
        }
    }

    /// <summary>
    /// nCenter has to be assigned before the animation reaches its end, which the center does when
    /// it creates the popup.
    /// </summary>
    public void DoneDisplaying()
    {
        //called by animation end

        nCenter.KillLatestNotification();
    }
}
