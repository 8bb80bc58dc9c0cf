// Stand-in of the Unity engine for headless runs: UnityEngine.Debug, writing the log to standard
// output.
using System;

namespace UnityEngine
{
	public partial class Debug
	{
		static readonly object s_Lock = new object();

		static void Write(string kind, object message)
		{
			lock (s_Lock)
				Console.Out.WriteLine(kind + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
	}
}
