// Stand-in for the native plugins' local notifications (UM_NotificationController; the device's
// notification service is not here): scheduled notifications are kept in memory and logged.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Schedules and cancels the device's local notifications.</summary>
public class UM_NotificationController
{
    private readonly List<string> scheduled = new List<string>();

    public static UM_NotificationController Instance { get; } = new UM_NotificationController();

    public void ScheduleLocalNotification(string title, string message, int seconds)
    {
        this.scheduled.Add(title + ": " + message);
        Debug.Log("Local notification in " + seconds + " s: " + title + ": " + message);
    }

    public void CancelAllLocalNotifications()
    {
        Debug.Log("Local notifications cancelled: " + this.scheduled.Count);
        this.scheduled.Clear();
    }
}
