// Stand-in of the Unity engine for headless runs: UnityEngine.Caching, the asset-bundle cache of
// WWW.LoadFromCacheOrDownload, kept as files in <persistentDataPath>/Caching.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public partial class Caching
	{
		public static bool compressionEnabled = true;

		internal static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "Caching"); }
		}

		// The cache file of a URL at a version: the URL made safe for a file name, then the version.
		internal static string PathFor(string url, string version)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in url)
				sb.Append(char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_');
			return Path.Combine(Folder, sb.ToString() + "@" + version);
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
			return true;
		}
	}
}
