// Stand-in for the Android local notifications plugin (global namespace): keeps the scheduled notifications; shows nothing.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact,
        Exact,
        ExactAndAllowWhileIdle
    }

    // Scheduled notifications by id; a second send with the same id replaces the first.
    public static readonly Dictionary<int, (long delay, string title, string message)> Scheduled = new Dictionary<int, (long, string, string)>();

    static LocalNotification() => Engine.Resetting += Scheduled.Clear;

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, string soundName = null, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        Scheduled[id] = (delay, title, message);
        Debug.Log($"Notification {id} in {delay} s: {title} - {message}");
    }

    public static void CancelNotification(int id)
    {
        if (Scheduled.Remove(id))
        {
            Debug.Log($"Notification {id} cancelled");
        }
    }
}
