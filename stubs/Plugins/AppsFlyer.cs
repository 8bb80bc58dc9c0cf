// Stands in for the AppsFlyer attribution SDK's Unity plug-in (AppsFlyer.trackEvent): logs each event.
using UnityEngine;

public class AppsFlyer
{
	public static void trackEvent (string eventName, string eventValue)
	{
		Debug.Log ("APPSFLYER: " + eventName + " " + eventValue);
	}
}
