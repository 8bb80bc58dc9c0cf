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

		public static string temporaryCachePath
		{
			get { return Path.Combine(s_PersistentDataPath, "tmp"); }
		}

		public static string version
		{
			get { return Engine.Version; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return Engine.Language; }
		}

		public static int targetFrameRate = -1;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static string loadedLevelName
		{
			get { return World.LoadedLevelName; }
		}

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
