/*
 * Schedules and cancels Android local notifications through AndroidLocalNotificationCenter,
 * mapping each LocalNotification object to the integer id it was sent with. Ids come from a
 * counter that Init and CancelAllNotifications reset to zero, so ids restart at 1 after either
 * call.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using Random = UnityEngine.Random;

internal class AndroidLocalNotificationServiceImpl : ILocalNotificationService
{
   

    private int _counter = 0;
    private Dictionary<LocalNotification, int > _items = new Dictionary<LocalNotification, int>();

    public bool Init()
    {
        _counter = 0;
        return true;
    }

    public void CancelAllNotifications()
    {
        foreach(var v in _items.Values)
        {
            AndroidLocalNotificationCenter.CancelNotification(v);
        }
        _items.Clear();
        _counter = 0;
    }

    public void ScheduleNotification(LocalNotification notification)
    {
        // Scheduling the same object again replaces its earlier notification.
        CancelNotification(notification);
        _counter++;
        int id = _counter;
        // The delay is in whole seconds from now, and the cast drops the fraction: 90.7 seconds
        // becomes 90, and a time already past gives zero or a negative value.
        var delay = (long)(notification.scheduleTime - DateTime.Now).TotalSeconds;

        AndroidLocalNotificationCenter.SendNotification(id, delay, notification.title, notification.message, Color.white, true, true, true, string.Empty);
        // Add throws on a duplicate key, which the cancel at the top of this method prevents by
        // removing any earlier entry for this object.
        _items.Add( notification, id );
    }

    public void CancelNotification(LocalNotification notification)
    {
        int id = 0;
        if( _items.TryGetValue( notification, out id ))
        {
            AndroidLocalNotificationCenter.CancelNotification(id);
            _items.Remove( notification );
        }
    }


}
