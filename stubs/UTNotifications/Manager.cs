// Stand-in for the UTNotifications plug-in (the device's notifications, not rebuilt): it keeps the
// list of scheduled notifications that the device would show.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class ScheduledNotification
    {
        public DateTime triggerAt;
        public string title, text;
        public int id;
    }

    public class Manager
    {
        private static Manager instance = new Manager();

        public static Manager Instance { get { return instance; } }

        public bool initialized { get; private set; }
        public List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        public void Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            initialized = true;
        }

        /// <summary>A notification replaces any scheduled one with the same id.</summary>
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            scheduled.RemoveAll(n => n.id == id);
            scheduled.Add(new ScheduledNotification { triggerAt = DateTime.Now.AddSeconds(triggerInSeconds), title = title, text = text, id = id });
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
        }
    }
}
