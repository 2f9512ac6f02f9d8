// Stands in for the UTNotifications plugin: keeps and prints the notifications scheduled and cancelled.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UTNotifications
{
    public class Manager
    {
        public static Manager Instance { get; private set; } = new Manager();

        internal static void ResetState()
        {
            Instance = new Manager();
        }

        public Dictionary<int, string> Scheduled = new Dictionary<int, string>();

        public bool Initialized { get; private set; }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Initialized = true;
            return true;
        }

        /// <summary>
        /// This stub only stores and logs the text under its id; the plugin would post a device
        /// notification after the delay.
        /// </summary>
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id,
            IDictionary<string, string> userData = null, string notificationProfile = null)
        {
            Scheduled[id] = title + " - " + text;
            Engine.Log("Notification scheduled: id " + id + " in " + triggerInSeconds + " s: " + title + " - " + text);
        }

        public void CancelNotification(int id)
        {
            if (Scheduled.Remove(id))
                Engine.Log("Notification cancelled: id " + id);
        }
    }
}

namespace UTNotifications.Platform
{
    internal class Placeholder
    {
    }
}
