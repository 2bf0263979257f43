/// <summary>
/// A platform's local notifications.
/// </summary>
public interface ILocalNotificationService
{
    bool Init();
    void ScheduleNotification(LocalNotification notification);
    void CancelNotification(LocalNotification notification);
    void CancelAllNotifications();
}
