// Stand-in of the Unity engine for headless runs: UnityEngine.AssetBundleManifest. Here the
// manifest bundle file is plain text, one bundle a line: "<bundleName> <hash> [dependency ...]";
// blank lines and lines starting with '#' are skipped. Parse (not Unity's) reads that text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AssetBundleManifest : Object
	{
		readonly List<string> m_Bundles = new List<string>();
		readonly Dictionary<string, Hash128> m_Hashes = new Dictionary<string, Hash128>();
		readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();

		public static AssetBundleManifest Parse(string text)
		{
			AssetBundleManifest manifest = new AssetBundleManifest();
			manifest.m_Name = "AssetBundleManifest";
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				string name = parts[0];
				if (!manifest.m_Hashes.ContainsKey(name)) manifest.m_Bundles.Add(name);
				manifest.m_Hashes[name] = parts.Length > 1 ? Hash128.Parse(parts[1]) : new Hash128();
				string[] deps = new string[Math.Max(0, parts.Length - 2)];
				Array.Copy(parts, 2, deps, 0, deps.Length);
				manifest.m_Dependencies[name] = deps;
			}
			return manifest;
		}

		public string[] GetAllAssetBundlesWithVariant()
		{
			return m_Bundles.FindAll(b => b.Contains(".")).ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 hash;
			return assetBundleName != null && m_Hashes.TryGetValue(assetBundleName, out hash) ? hash : new Hash128();
		}
	}
}
