/*
 * Schedules and cancels device notifications through the shared notification manager: a "come
 * back" reminder about a day later, a new-order alert and the cancelling of an order-expiry alert.
 * The manager is initialized in Awake and pending comeback and order alerts are cleared in Start.
 * Orders calls NewOrder and CancelNewOrder as its countdown changes. Every scheduling call does
 * nothing until the manager reports it is initialized, and each kind of alert is cancelled by its
 * id before being scheduled again, so at most one of each stays pending.
 */
using UnityEngine;

using UTNotifications;
using UTNotifications.Platform;

using System.Collections.Generic;

using Lorlara;

public class MobileNotifcations : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last instance to wake wins; Orders reaches this
    /// class only through it.
    /// </summary>
    public static MobileNotifcations instance;

    /// <summary>
    /// Check does nothing when this is left unassigned.
    /// </summary>
    [SerializeField]
    private GameObject askForPermission;
    
    /// <summary>
    /// Starts far below zero so the first Comeback call passes the 60 second throttle even when
    /// Time.time is near 0.
    /// </summary>
    private float lastTimeComebackRequested = -1000;
    [SerializeField]
    private int warningOnOrderExprireTime = 120;

    #region InitAndStart
    private void Awake()
    {
        instance = this;

        Manager.Instance.Initialize(false);
    }

    /// <summary>
    /// Clears reminders left from an earlier session; Comeback and NewOrder schedule them again as
    /// needed.
    /// </summary>
    private void Start()
    {
        Manager.Instance.CancelNotification((int)NotificationTypes.Comeback);
        Manager.Instance.CancelNotification((int)NotificationTypes.Order);
    }
    #endregion

    #region CallNotifications
    /// <summary>
    /// Records in the save that access was requested before closing other tabs and showing the
    /// prompt.
    /// </summary>
    public void Check()
    {
        if(askForPermission)
        {
            GameManager.Instance.Persistence.Save.hasRequestedNotificationAccess = true;
            GameManager.Instance.GetUserInterface().CloseTabs();
            askForPermission.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the choice as 1 or 0 under "notificationsEnabled", initializes the manager if it is
    /// not yet running, and saves the game only in that case.
    /// </summary>
    public void AllowNotifications(bool allow)
    {
        if(allow)
        {
            GameStats.Set("notificationsEnabled", 1);
        }
        else
        {
            GameStats.Set("notificationsEnabled", 0);
        }

        if (!Manager.Instance.Initialized)
        {
            Manager.Instance.Initialize(false);
            GameManager.Instance.SaveGame();
        }
    }

    /// <summary>
    /// Throttled by Time.time, so calls less than a minute apart are ignored.
    /// </summary>
    public void Comeback()
    {
        if (!Manager.Instance.Initialized)
            return;

        if (Time.time - lastTimeComebackRequested > 60) //only call once per minute
        {
            lastTimeComebackRequested = Time.time;
            
            int triggerTime = 60 * 60 * 24;
            System.DateTime notificationTriggerTime = System.DateTime.Now;
            notificationTriggerTime = notificationTriggerTime.AddSeconds(triggerTime);
            // The delay of 24 hours is moved so the hour falls between 10 and 20. Example: at
            // 08:30 the target hour is 8, so 2 hours are added and it fires at 10:30 the next day;
            // at 22:15 the hour is 22, so 2 hours are taken off and it fires at 20:15.
            if (notificationTriggerTime.Hour < 10)
            {
                triggerTime += (10 * 60 * 60) - (notificationTriggerTime.Hour * 60 * 60);
            }
            else if (notificationTriggerTime.Hour >= 20)
            {
                triggerTime -= (notificationTriggerTime.Hour * 60 * 60) - (20 * 60 * 60);
            }

            notificationTriggerTime = System.DateTime.Now.AddSeconds(triggerTime);

            
            // Cancelling first replaces any earlier comeback reminder instead of adding a second
            // one.
            Manager.Instance.CancelNotification((int)NotificationTypes.Comeback);
            Manager.Instance.ScheduleNotification(
                triggerTime, "We miss you!", 
                "Libby and the family are ready to keep making clothes!", 
                (int)NotificationTypes.Comeback, new Dictionary<string, string>(), "comeback"
            );
        }
    }

    /// <summary>
    /// The delay in seconds is cut to a whole number by the int cast, and any earlier order alert
    /// is replaced.
    /// </summary>
    public void NewOrder(float time)
    {
        if (!Manager.Instance.Initialized)
            return;

        Manager.Instance.CancelNotification((int)NotificationTypes.Order);
        Manager.Instance.ScheduleNotification(
            (int)time, "New Order Arrived!", 
            "A new order has arrived at the Sheep Shop!", 
                (int)NotificationTypes.Order, new Dictionary<string, string>(), "order"
        );
    }

    public void CancelNewOrder()
    {
        if (!Manager.Instance.Initialized)
            return;

        Manager.Instance.CancelNotification((int)NotificationTypes.Order);
    }

    public void OrderExpire(float time, string item)
    {
    }

    public void CancelOrderExpire()
    {
        if (!Manager.Instance.Initialized)
            return;

        Manager.Instance.CancelNotification((int)NotificationTypes.Expire);
    }

    /// <summary>
    /// Schedules an order alert 10 seconds ahead.
    /// </summary>
    public void TestNotification()
    {
        NewOrder(10f);
    }
    #endregion
}
