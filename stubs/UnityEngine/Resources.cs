// Stand-in of the Unity engine for headless runs: UnityEngine.Resources. Load reads
// <dataRoot>/Assets/Resources/<path>.<csv|txt|json|bytes|xml> into a TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
	public partial class Resources
	{
		static readonly string[] s_Extensions = { ".csv", ".txt", ".json", ".bytes", ".xml" };

		public static Object Load(string path, Type systemTypeInstance)
		{
			// Only TextAsset loads succeed here; Unity also loads prefabs, textures and other
			// assets.
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string folder = Path.Combine(Application.dataPath, "Resources");
			foreach (string ext in s_Extensions)
			{
				string file = Path.Combine(folder, path + ext);
				if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
