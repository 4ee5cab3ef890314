/*
 * Schedules and cancels device notifications through the LocalNotification class, using
 * NotificationID values as the notification ids. Each scheduling method first cancels any pending
 * notification with its id, then schedules a new one with secondsLeft. Calling one again therefore
 * replaces the pending notification rather than adding a second. All of them share the same color,
 * icon name and inexact execute mode, and take their title and message from Language.Get with
 * per-notification keys.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalNotifications : MonoBehaviour
{
   /// <summary>
   /// The enum values double as notification ids, so GoldTileReady is 1 and TapEventReady is 7.
   /// Null at 0 is never scheduled or cancelled by this class's own methods.
   /// </summary>
   public enum NotificationID
   {
      Null = 0,
      GoldTileReady,
      RainEnd,
      BossEvent1Hour,
      BossEventIncoming,
      IdleGainsMax,
      TimedChestReady,
      TapEventReady
   }

   void OnGUI()
   {
   }

   /// <summary>
   /// Takes a plain int, so callers cast a NotificationID or pass any id.
   /// </summary>
   public static void CancelNotification(int id)
   {
      LocalNotification.CancelNotification(id);
   }

   public static void CancelNotifications()
   {
      // Enum.GetValues returns values in ascending order of their underlying numbers, so index 0
      // is Null. The loop starts at 1 and cancels each real id from 1 to 7.
      int[] notificationIds = (System.Enum.GetValues(typeof(NotificationID)) as int[]);
      for (int i = 1; i < notificationIds.Length; i++)
      {
         LocalNotification.CancelNotification(notificationIds[i]);
      }
   }

   public static void SetGoldBlockNotification(int secondsLeft)
   {
      // Any earlier pending gold tile notification is cancelled before the new one is scheduled.
      CancelNotification((int)NotificationID.GoldTileReady);
      LocalNotification.SendNotification((int)NotificationID.GoldTileReady, secondsLeft, Language.Get("Notification_Goldland_Title"), Language.Get("Notification_Goldland_Message"), new Color32(0xb9, 0x32, 0x00, 255), true, null, true, true, "app_icon", LocalNotification.NotificationExecuteMode.Inexact);
   }

   public static void SetRainEndNotification(int secondsLeft)
   {
      CancelNotification((int)NotificationID.RainEnd);
      LocalNotification.SendNotification((int)NotificationID.RainEnd, secondsLeft, Language.Get("Notification_RainEnd_Title"), Language.Get("Notification_RainEnd_Message"), new Color32(0xb9, 0x32, 0x00, 255), true, null, true, true, "app_icon", LocalNotification.NotificationExecuteMode.Inexact);
   }

   public static void TapEventNotification(int secondsLeft)
   {
      CancelNotification((int)NotificationID.TapEventReady);
      LocalNotification.SendNotification((int)NotificationID.TapEventReady, secondsLeft, Language.Get("Notification_TapEvent_Title"), Language.Get("Notification_TapEvent_Message"), new Color32(0xb9, 0x32, 0x00, 255), true, null, true, true, "app_icon", LocalNotification.NotificationExecuteMode.Inexact);
   }

   public static void SetBossEvent1HourNotification(int secondsLeft)
   {
      CancelNotification((int)NotificationID.BossEvent1Hour);
      LocalNotification.SendNotification((int)NotificationID.BossEvent1Hour, secondsLeft, Language.Get("Notification_BossEvent1HourLeft_Title"), Language.Get("Notification_BossEvent1HourLeft_Message"), new Color32(0xb9, 0x32, 0x00, 255), true, null, true, true, "app_icon", LocalNotification.NotificationExecuteMode.Inexact);
   }

   public static void SetBossEventIncomingNotification(int secondsLeft)
   {
      CancelNotification((int)NotificationID.BossEventIncoming);
      LocalNotification.SendNotification((int)NotificationID.BossEventIncoming, secondsLeft, Language.Get("Notification_BossEventIncoming_Title"), Language.Get("Notification_BossEventIncoming_Message"), new Color32(0xb9, 0x32, 0x00, 255), true, null, true, true, "app_icon", LocalNotification.NotificationExecuteMode.Inexact);
   }

   public static void SetIdleGainsNotification(int secondsLeft)
   {
      CancelNotification((int)NotificationID.IdleGainsMax);
      LocalNotification.SendNotification((int)NotificationID.IdleGainsMax, secondsLeft, Language.Get("Notification_IdleGains_Title"), Language.Get("Notification_IdleGains_Message"), new Color32(0xb9, 0x32, 0x00, 255), true, null, true, true, "app_icon", LocalNotification.NotificationExecuteMode.Inexact);
   }

   public static void SetTimedChestNotification(int secondsLeft)
   {
      CancelNotification((int)NotificationID.TimedChestReady);
      LocalNotification.SendNotification((int)NotificationID.TimedChestReady, secondsLeft, Language.Get("Notification_TimedChest_Title"), Language.Get("Notification_TimedChest_Message"), new Color32(0xb9, 0x32, 0x00, 255), true, null, true, true, "app_icon", LocalNotification.NotificationExecuteMode.Inexact);
   }
}
