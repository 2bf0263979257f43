/*
 * Persistent component that forwards scheduling and cancelling to an Android implementation and
 * keeps a static list of what it scheduled. Awake keeps only the first instance and creates the
 * implementation, so calls made on a component whose Awake has not run would reach a null
 * implementation.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;


public sealed class LocalNotificationService : MonoBehaviour
{
    private static LocalNotificationService _instance = null;
    /// <summary>
    /// Static, so the list is shared by every instance and outlives any one of them.
    /// </summary>
    private static List<LocalNotification> _notifications = new List<LocalNotification>();
  
    
    ILocalNotificationService _serviceImpl;

    private void Awake(){
        if( ( null != _instance ) && ( _instance != this ) ){
            // This destroys only the duplicate component, not its GameObject.
            Destroy( this );
            return;
        }
        _instance = this;
        DontDestroyOnLoad( this );
        _serviceImpl = new AndroidLocalNotificationServiceImpl();
        _serviceImpl.Init();
    }
    

    public void CancelAllNotifications()
    {
        Debug.Log("CancelAllNotifications UNITY");
        _serviceImpl.CancelAllNotifications();
        _notifications.Clear();
    }

    public void ScheduleNotification(LocalNotification notification)
    {
        Debug.Log(notification + "ScheduleNotification UNITY");
        _serviceImpl.ScheduleNotification(notification);
        // Scheduling the same object twice adds it twice. CancelNotifications then cancels it
        // twice, and the second call finds no id and does nothing.
        _notifications.Add(notification);
    }

    public void CancelNotifications()
    {
        Debug.Log("CancelNotifications UNITY");
        foreach (LocalNotification notification in _notifications)
        {
            _serviceImpl.CancelNotification(notification);
        }
        _notifications.Clear();
    }
   
}
