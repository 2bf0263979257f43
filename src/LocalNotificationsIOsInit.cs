/*
 * Component whose Init method runs the iOS notification check on NotificationController.
 */
using UnityEngine;

public class LocalNotificationsIOsInit : MonoBehaviour
{
    public void Init()
    {
        NotificationController.Instance.IOSNotificationCheck();
    }
}
