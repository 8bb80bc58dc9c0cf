// Stand-in of the Unity engine for headless runs: UnityEngine.Application. Paths come from
// Engine.Reset; level loads go through the scene registry at the end of the frame; OpenURL and
// Quit are recorded in Engine and logged.
using System.IO;

namespace UnityEngine
{
	public partial class Application
	{
		internal static string s_DataRoot = "";
		internal static string s_PersistentDataPath = "";

		public static string persistentDataPath
		{
			get { return s_PersistentDataPath; }
		}

		public static string dataPath
		{
			get { return Path.Combine(s_DataRoot, "Assets"); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(s_DataRoot, "Assets", "StreamingAssets"); }
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static int targetFrameRate = -1;

		public static void LoadLevel(string name)
		{
			World.QueueLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			World.QueueLoad(name, true);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return World.QueueLoad(levelName, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return World.QueueLoad(levelName, true);
		}

		public static void OpenURL(string url)
		{
			Engine.OpenedURLs.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
			Debug.Log("Application.Quit");
		}
	}
}
