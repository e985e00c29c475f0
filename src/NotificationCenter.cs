using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : MonoBehaviour
{
    /// <summary>
    /// Oldest popup first; removal always takes the front.
    /// </summary>
    LinkedList<NotificationPopup> loadedNotifications = new LinkedList<NotificationPopup>();

    [SerializeField]
    GameObject popupPrefab;

    [SerializeField]
    Transform popupParent;

    [SerializeField]
    int maxNotifications = 5;

    [SerializeField]
    NotificationPopup pinnedPopup;

    int notificationsVisible = 0;

    LinkedList<Notification> queuedNotifications = new LinkedList<Notification>();

    /// <summary>
    /// Once the queue is full and the screen is full, new notifications are still shown, and the
    /// oldest popup is destroyed at once.
    /// </summary>
    [SerializeField]
    int maxQueuedNotifications;
    int queuedNotificationsCt = 0;

    public class Notification
    {
        public float arrivalTime;
        public delegate void NotificationClickEffect();
        public string text;
        public NotificationClickEffect clickEffect;

        public Notification(string text, NotificationClickEffect e = null)
        {
            this.text = text;
            this.clickEffect = e;
            // fixedTime is the time of the last physics step, not the current frame.
            this.arrivalTime = Time.fixedTime;
        }
    }

    public delegate void CreateNotification(Notification n);
    public static CreateNotification createNotification;
    /// <summary>
    /// Nothing here subscribes to this delegate, so NotifyPinned does nothing unless it is hooked
    /// up elsewhere.
    /// </summary>
    public static CreateNotification createPinnedNotification;

    public static void NotifyPinned(string nText)
    {
        Notification n = new Notification(nText);
        createPinnedNotification?.Invoke(n);
    }

    public static void Notify(string nText)
    {
        Notification n = new Notification(nText);
        createNotification?.Invoke(n);
    }

    private void Awake()
    {
        // Only normal notifications are hooked here; OnDestroy removes this to avoid a call to a
        // destroyed center.
        createNotification += LoadNotification;
    }



    private void UpdatePinnedNotification(Notification n)
    {

    }

    //This queues a notification to be loaded into the top of the notification center when a space is available
    public void LoadNotification(Notification n)
    {
        // Queue only when every slot is used and the queue has room.
        if (notificationsVisible >= maxNotifications && queuedNotificationsCt < maxQueuedNotifications)
        {
            //queue the notification to be loaded
            queuedNotificationsCt++;
            queuedNotifications.AddLast(n);
            return;
        }
        
        //A notification is being generated, destroy the older notification so that it does not exceed the max notification count
        GameObject popupObj = Instantiate(popupPrefab, popupParent);
        popupObj.SetActive(true);
        NotificationPopup popup = popupObj.GetComponent<NotificationPopup>();
        popup.nCenter = this;
        popup.text.text = n.text;
        popup.notification = n;
        loadedNotifications.AddLast(popup);

        // Going above the maximum is possible only when the queue was full; the next call then
        // destroys the oldest popup.
        notificationsVisible++;
        TryRemovingNotification();
    }

    private void LoadQueuedNotification()
    {
        if (queuedNotificationsCt < 1)
        {
            //No notifications to display
            return;
        }

        if (notificationsVisible >= maxNotifications)
        {
            //No space to display notificaton
            return;
        }

        Notification n = queuedNotifications.First.Value;
        queuedNotifications.RemoveFirst();

        queuedNotificationsCt--;
        // Space was checked above, so LoadNotification shows it rather than queueing it again.
        LoadNotification(n);
    }

    private void TryRemovingNotification()
    {
        if (notificationsVisible > maxNotifications)
        {
            notificationsVisible--;

            // Assumes loadedNotifications stays in step with notificationsVisible.
            NotificationPopup popup = loadedNotifications.First.Value;
            loadedNotifications.RemoveFirst();

            Destroy(popup.gameObject);
        }
    }

    private void RemoveOldestNotification()
    {
        //Removes the oldest notification, assuming that that notif has finished and it's animation has already played
        if (notificationsVisible > 0)
        {
            notificationsVisible--;

            NotificationPopup popup = loadedNotifications.First.Value;
            loadedNotifications.RemoveFirst();

            Destroy(popup.gameObject);
        }
    }

    //called by the notification prefab on animation end
    public void KillLatestNotification()
    {
        RemoveOldestNotification();
        LoadQueuedNotification();
    }

    private void OnDestroy()
    {
        createNotification -= LoadNotification;
    }
}
