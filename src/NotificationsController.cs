/*
 * Keeps one persistent instance that schedules and cancels local notifications through the
 * UTNotifications Manager. Reminder delays come from the NotificationsDay values in GlobalVars and
 * are converted from days to seconds. Initialize guards the Manager setup so that it runs at most
 * once per instance.
 */
using UnityEngine;
using UTNotifications;

public class NotificationsController : MonoBehaviour
{
    [System.NonSerialized]
    public string Title = "Switchy Road";
    [System.NonSerialized]
    public static string strNotify1 = "Come back to Switchy Road, you have free tries remaining!";
    [System.NonSerialized]
    public static string strNotify2 = "Come back, you have free tries left!";
    [System.NonSerialized]
    public static string strNotify3a = "You are out of tries.\n\nBut here is an extra ";
    [System.NonSerialized]
    public static string strNotify3b = " tries on us!";

    private static bool created = false;
    public bool DEBUG;

    public static NotificationsController _instance;
    private bool initialized;

    public static NotificationsController Instance
    {
        get { return _instance; }
    }
    void Awake()
    {
        // created is static, so the first instance survives scene loads and becomes Instance. Any
        // later copy, such as one from reloading the scene, destroys itself.
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
            _instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }


    public void Initialize()
    {
        Debug.Log("UTNotifications initialize");
        if (initialized == false)
        {
            Manager.Instance.Initialize(false, 0 ,  false);
            initialized = true;
            Debug.Log("UTNotifications initialized");
        }
    }


    public void NotifyFreeLives()
    {
        DoNotification(DaysToSeconds(GlobalVars.Instance.NotificationsDay1), Title, strNotify2, 1);
    }

    /// <summary>
    /// Example: 3 days gives 86400 × 3 = 259200 seconds. The arithmetic is int, so values above
    /// about 24855 days overflow.
    /// </summary>
    public int DaysToSeconds(int days)
    {
        return (24 * 60 * 60) * days;
    }

    public void NotifyDays()
    {
        // IDs 2, 3 and 4 give the three reminders separate IDs, distinct from ID 1, which
        // NotifyFreeLives uses.
        DoNotification(DaysToSeconds(GlobalVars.Instance.NotificationsDay1), Title, strNotify1, 2);
        DoNotification(DaysToSeconds(GlobalVars.Instance.NotificationsDay2), Title, strNotify1, 3);
        DoNotification(DaysToSeconds(GlobalVars.Instance.NotificationsDay3), Title, strNotify1, 4);

        if (DEBUG == true)
        {
            testNotifications();
        }
    }

    public void CancelDays()
    {
        // Clears every scheduled notification, not just the three day reminders.
        Manager.Instance.CancelAllNotifications();
    }

    public void DoNotification(int notificationSeconds, string title, string notificationmessage, int notificationID)
    {
        // When Manager.Instance is null, nothing is scheduled and nothing is logged.
        if (Manager.Instance != null)
        {
            Manager.Instance.ScheduleNotification(notificationSeconds,
                title,
                notificationmessage, notificationID);

            Debug.Log("UTNotifications scheduled " + notificationSeconds + " seconds, id: " + notificationID + " message: " + notificationmessage);
        }
    }


    public void testNotifications()
    {
        Debug.Log("UTNotifications DEBUG TESTING");
        // These test notifications fire after 1 and 60 seconds. They reuse IDs 1 and 2, the same
        // IDs as NotifyFreeLives and the first day reminder.
        DoNotification(1, Title, strNotify1, 1);
        DoNotification(60, Title, strNotify2, 2);
    }

}
