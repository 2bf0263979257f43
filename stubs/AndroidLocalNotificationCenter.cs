// Stand-in for the Android local-notification plug-in: the device is not rebuilt. It keeps the
// pending notifications by id and prints each one scheduled and cancelled.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidLocalNotificationCenter
{
    public static readonly Dictionary<int, (long Delay, string Title, string Message)> Pending = new Dictionary<int, (long, string, string)>();

    public static void SendNotification(int id, long delay, string title, string message, Color color, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Pending[id] = (delay, title, message);
        Console.WriteLine("Notification " + id + " scheduled in " + delay + " s: " + message);
    }

    public static void CancelNotification(int id)
    {
        Pending.Remove(id);
        Console.WriteLine("Notification " + id + " cancelled");
    }
}
