// Stand-in of the Unity engine for headless runs: UnityEngine.GUI (immediate-mode GUI). Nothing
// is drawn; Button(rect, text) is true in the OnGUI pass after Engine.ClickGUI(text).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUI
	{
		static readonly List<string> s_PendingClicks = new List<string>();
		static List<string> s_Clicks = new List<string>();

		internal static void Reset()
		{
			s_PendingClicks.Clear();
			s_Clicks = new List<string>();
		}

		internal static void QueueClick(string text)
		{
			s_PendingClicks.Add(text);
		}

		// Before the OnGUI pass: the clicks queued since the last one become active.
		internal static void BeginPass()
		{
			s_Clicks = new List<string>(s_PendingClicks);
			s_PendingClicks.Clear();
		}

		internal static void EndPass()
		{
			s_Clicks.Clear();
		}

		public static bool Button(Rect position, string text)
		{
			return s_Clicks.Remove(text);
		}

		// Boxes and groups only draw or place; headless there is nothing to do.
		public static void Box(Rect position, string text) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
	}
}
