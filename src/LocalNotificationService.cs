using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;


public sealed class LocalNotificationService : MonoBehaviour
{
    private static LocalNotificationService _instance = null;
    private static List<LocalNotification> _notifications = new List<LocalNotification>();
  
    
    ILocalNotificationService _serviceImpl;

    /// <summary>
    /// Only the first instance is kept and persists across scenes; later duplicates destroy this
    /// component.
    /// </summary>
    private void Awake(){
        if( ( null != _instance ) && ( _instance != this ) ){
            Destroy( this );
            return;
        }
        _instance = this;
        DontDestroyOnLoad( this );
    }
    

    public void CancelAllNotifications()
    {
        Debug.Log("CancelAllNotifications UNITY");
    }

    public void ScheduleNotification(LocalNotification notification)
    {
        Debug.Log(notification + "ScheduleNotification UNITY");
    }

    public void CancelNotifications()
    {
        Debug.Log("CancelNotifications UNITY");
    }
   
}
