// Stands in for the developer's local notifications plug-in (ru.cyrifen.unity.notifications,
// CyrifenLocalNotifications): no device here, so scheduled notifications are recorded with their
// time and texts, and each call is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ru.cyrifen.unity.notifications
{
	public class LocalNotification
	{
		public DateTime fireDate;
		public string title;
		public string message;
	}

	public static class CyrifenLocalNotifications
	{
		// Notifications scheduled and not cancelled or cleared, in scheduling order.
		public static List<LocalNotification> Scheduled = new List<LocalNotification> ();

		public static void ScheduleLocalNotification (DateTime fireDate, string title, string message)
		{
			Scheduled.Add (new LocalNotification { fireDate = fireDate, title = title, message = message });
			Debug.Log ("NOTIFICATIONS: scheduled at " + fireDate.ToString ("u") + ": " + title + " / " + message);
		}

		// Removes the notifications already delivered (fire time passed).
		public static void ClearAllLocalNotifications ()
		{
			Scheduled.RemoveAll (n => n.fireDate <= DateTime.Now);
			Debug.Log ("NOTIFICATIONS: delivered notifications cleared");
		}

		// Cancels the notifications still pending.
		public static void CancelAllLocalNotifications ()
		{
			Scheduled.RemoveAll (n => n.fireDate > DateTime.Now);
			Debug.Log ("NOTIFICATIONS: pending notifications cancelled");
		}
	}
}
