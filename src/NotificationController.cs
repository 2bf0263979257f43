/*
 * Reschedules the game's reminders. IOSNotificationCheck cancels every pending notification on its
 * object's LocalNotificationService, then schedules one per configured reminder, with its text and
 * delay.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reschedules the game's reminders through the LocalNotificationService of its object.
/// </summary>
public class NotificationController : MonoBehaviour
{
    private static NotificationController _instance;

    [SerializeField] private List<LocalNotificationInfo> _notifications;

    public static NotificationController Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    public void IOSNotificationCheck()
    {
        var service = GetComponent<LocalNotificationService>();
        // Cancelling first means repeated calls replace the reminders rather than piling up
        // copies.
        service.CancelAllNotifications();
        foreach (LocalNotificationInfo info in _notifications)
        {
            var notification = new LocalNotification();
            notification.message = info.Text;
            // The reminder's Delay goes to ScheduleFromDelay unchanged.
            notification.ScheduleFromDelay(info.Delay);
            service.ScheduleNotification(notification);
        }
    }
}
