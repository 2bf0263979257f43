/*
 * Checks the reminders the scene schedules at start, through the Android notification center's
 * Pending table keyed by id. It also checks that a recheck and a cancel leave that table as
 * expected.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NotificationTests : GameTest
{
    [Fact]
    public void TheStartSchedulesEachReminderAndARecheckReplacesThem()
    {
        Scene.Load();
        Assert.Equal(new[] { 1, 2 }, AndroidLocalNotificationCenter.Pending.Keys.OrderBy(id => id));
        // Delays are in seconds: 24 hours is 86400. The range allows for one second passing
        // between scheduling and this check.
        Assert.InRange(AndroidLocalNotificationCenter.Pending[1].Delay, 24 * 3600 - 1, 24 * 3600);
        Assert.InRange(AndroidLocalNotificationCenter.Pending[2].Delay, 72 * 3600 - 1, 72 * 3600);
        Assert.Equal("Your friends miss you. Come back and play!", AndroidLocalNotificationCenter.Pending[1].Message);

        var before = Output.ToString().Length;
        Engine.Find("Notifications").GetComponent<LocalNotificationsIOsInit>().Init();
        var recheck = Output.ToString().Substring(before);
        // A recheck cancels the old reminders before it schedules new ones, so "Notification 2
        // cancelled" appears in the log ahead of "Notification 1 scheduled".
        Assert.True(recheck.IndexOf("Notification 2 cancelled") < recheck.IndexOf("Notification 1 scheduled"));
        Assert.Equal(new[] { 1, 2 }, AndroidLocalNotificationCenter.Pending.Keys.OrderBy(id => id));
    }

    [Fact]
    public void CancelNotificationsCancelsEachOneScheduled()
    {
        Scene.Load();
        var service = Engine.Find("Notifications").GetComponent<LocalNotificationService>();
        var notification = new LocalNotification();
        notification.ScheduleFromDelay(1);
        service.ScheduleNotification(notification);
        // The two reminders from the start plus the one added here make three.
        Assert.Equal(3, AndroidLocalNotificationCenter.Pending.Count);

        service.CancelNotifications();
        Assert.Empty(AndroidLocalNotificationCenter.Pending);
    }
}
