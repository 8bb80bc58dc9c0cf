// Stands in for the publisher's analytics service client (RAnalytics): logs each stage and
// common action.
using UnityEngine;

public class RAnalytics
{
	public enum CommonActionsTypes
	{
		StoreEarn
	}

	public static void SendStage (int level, string stage)
	{
		Debug.Log ("RANALYTICS: stage " + stage + " (level " + level + ")");
	}

	public static void SendCommonAction (int level, string action, string parameter, int value = 0, string extra = "", string currency = "")
	{
		Log (level.ToString (), action, parameter, value, extra, currency);
	}

	public static void SendCommonAction (CommonActionsTypes type, string action, string parameter, int value, string extra, string currency)
	{
		Log (type.ToString (), action, parameter, value, extra, currency);
	}

	static void Log (string context, string action, string parameter, int value, string extra, string currency)
	{
		Debug.Log ("RANALYTICS: " + action + " [" + context + "] " + parameter + " " + value + " " + extra + " " + currency);
	}
}
