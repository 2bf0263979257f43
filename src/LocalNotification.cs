/*
 * Holds the data for one notification: title, message, badge count, repeat interval and fire time.
 * The fire time defaults to the moment of construction.
 */
using System;
using UnityEngine;

public class LocalNotification
{
    public string title = string.Empty;
    public string message = string.Empty;
    public int badgeNum = 0 ;

    public LocalNotificationInterval repeatInterval;

    public DateTime scheduleTime = DateTime.Now;

    public void Schedule (DateTime sd)
    {
        scheduleTime = sd;
    }

    public void ScheduleFromDelay ( int delayInHours )
    {
        // The time is counted from the moment of the call, so a negative delay gives a time in the
        // past.
        scheduleTime = DateTime.Now.AddHours(delayInHours);
    }

}
