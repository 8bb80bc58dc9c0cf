// Stand-in of the Unity engine for headless runs: UnityEngine.GUI (immediate-mode GUI). Nothing
// is drawn; the labels of each OnGUI pass are kept in Engine.GUITexts, and Button(rect, text) is
// true in the OnGUI pass after Engine.ClickGUI(text).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class GUI
	{
		static readonly List<string> s_PendingClicks = new List<string>();
		static List<string> s_Clicks = new List<string>();
		static List<string> s_Drawn = new List<string>();
		static readonly Stack<Rect> s_Groups = new Stack<Rect>();

		internal static void Reset()
		{
			s_PendingClicks.Clear();
			s_Clicks = new List<string>();
			s_Drawn = new List<string>();
			s_Groups.Clear();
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
			s_Drawn = new List<string>();
			s_Groups.Clear();
		}

		internal static void EndPass()
		{
			s_Clicks.Clear();
			Engine.GUITexts = s_Drawn;
		}

		public static bool Button(Rect position, string text)
		{
			s_Drawn.Add(text);
			return s_Clicks.Remove(text);
		}

		public static void Box(Rect position, string text)
		{
			s_Drawn.Add(text);
		}

		public static void Label(Rect position, string text)
		{
			s_Drawn.Add(text);
		}

		public static void BeginGroup(Rect position)
		{
			s_Groups.Push(position);
		}

		public static void EndGroup()
		{
			if (s_Groups.Count > 0) s_Groups.Pop();
		}
	}
}
