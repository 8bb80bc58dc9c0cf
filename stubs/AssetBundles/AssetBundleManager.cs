// Stands in for AssetBundleManager.cs of Unity's AssetBundle Manager sample (namespace AssetBundles).
// Bundle files are downloaded with WWW from BaseDownloadingURL; what a bundle holds comes from the
// engine's asset registry (Engine.LoadAsset), its scenes from the scene registry. The manifest bundle
// (named after the platform folder, "Android") is the engine's plain text manifest, one "name hash"
// per line (a bundle with a variant is named "name.variant", e.g. "dialogs.hd").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManager : MonoBehaviour
	{
		const string PlatformName = "Android";

		public static AssetBundleManifest m_AssetBundleManifest = null;

		static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle> ();
		static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW> ();
		static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string> ();
		static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation> ();
		static AssetBundleManager m_Instance;

		public static string BaseDownloadingURL { get; private set; } = "";

		public static string[] ActiveVariants { get; set; } = { };

		public static AssetBundleManifest AssetBundleManifestObject {
			set { m_AssetBundleManifest = value; }
		}

		public static void SetSourceAssetBundleDirectory (string relativePath)
		{
			BaseDownloadingURL = "file://" + Application.streamingAssetsPath + relativePath;
		}

		/// <summary>
		/// Starts afresh (nothing loaded) and loads the manifest bundle of the platform.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize ()
		{
			m_LoadedAssetBundles.Clear ();
			m_DownloadingWWWs.Clear ();
			m_DownloadingErrors.Clear ();
			m_InProgressOperations.Clear ();
			m_AssetBundleManifest = null;

			LoadAssetBundle (PlatformName);
			return AddOperation (new AssetBundleLoadManifestOperation (PlatformName, "AssetBundleManifest", typeof (AssetBundleManifest)));
		}

		/// <summary>
		/// "dialogs" becomes "dialogs.hd" when the manifest lists that bundle for an active variant
		/// (the first active variant that has one wins); otherwise the name is kept.
		/// </summary>
		public static string RemapVariantName (string assetBundleName)
		{
			if (m_AssetBundleManifest == null) {
				return assetBundleName;
			}
			string[] bundlesWithVariant = m_AssetBundleManifest.GetAllAssetBundlesWithVariant ();
			foreach (string variant in ActiveVariants) {
				string candidate = assetBundleName + "." + variant;
				if (Array.IndexOf (bundlesWithVariant, candidate) >= 0) {
					return candidate;
				}
			}
			return assetBundleName;
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync (string assetBundleName, string assetName, Type type)
		{
			assetBundleName = RemapVariantName (assetBundleName);
			LoadAssetBundle (assetBundleName);
			return AddOperation (new AssetBundleLoadAssetOperationFull (assetBundleName, assetName, type));
		}

		public static AssetBundleLoadOperation LoadLevelAsync (string assetBundleName, string levelName, bool isAdditive)
		{
			assetBundleName = RemapVariantName (assetBundleName);
			LoadAssetBundle (assetBundleName);
			return AddOperation (new AssetBundleLoadLevelOperation (assetBundleName, levelName, isAdditive));
		}

		/// <summary>
		/// The loaded bundle, or null while it downloads or when it failed (error then says why).
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle (string assetBundleName, out string error)
		{
			if (m_DownloadingErrors.TryGetValue (assetBundleName, out error)) {
				return null;
			}
			LoadedAssetBundle bundle;
			m_LoadedAssetBundles.TryGetValue (assetBundleName, out bundle);
			return bundle;
		}

		// The name the asset registry knows a bundle by: without the active variant suffix.
		internal static string NameWithoutVariant (string assetBundleName)
		{
			int dot = assetBundleName.LastIndexOf ('.');
			if (dot >= 0 && Array.IndexOf (ActiveVariants, assetBundleName.Substring (dot + 1)) >= 0) {
				return assetBundleName.Substring (0, dot);
			}
			return assetBundleName;
		}

		static void LoadAssetBundle (string assetBundleName)
		{
			if (m_LoadedAssetBundles.ContainsKey (assetBundleName) || m_DownloadingWWWs.ContainsKey (assetBundleName)) {
				return;
			}
			m_DownloadingErrors.Remove (assetBundleName);
			m_DownloadingWWWs.Add (assetBundleName, new WWW (BaseDownloadingURL + assetBundleName));
		}

		// The operations are advanced by the manager's Update, so one manager object is kept alive.
		static T AddOperation<T> (T operation) where T : AssetBundleLoadOperation
		{
			if (m_Instance == null) {
				var go = new GameObject ("AssetBundleManager", typeof (AssetBundleManager));
				DontDestroyOnLoad (go);
				m_Instance = go.GetComponent<AssetBundleManager> ();
			}
			m_InProgressOperations.Add (operation);
			return operation;
		}

		void Update ()
		{
			var finished = new List<string> ();
			foreach (var entry in m_DownloadingWWWs) {
				WWW download = entry.Value;
				if (!string.IsNullOrEmpty (download.error)) {
					string error = "Failed downloading bundle " + entry.Key + " from " + download.url + ": " + download.error;
					m_DownloadingErrors[entry.Key] = error;
					Debug.LogError (error);
					finished.Add (entry.Key);
				} else if (download.isDone) {
					m_LoadedAssetBundles[entry.Key] = new LoadedAssetBundle (download.assetBundle);
					finished.Add (entry.Key);
				}
			}
			foreach (string key in finished) {
				m_DownloadingWWWs.Remove (key);
			}

			for (int i = 0; i < m_InProgressOperations.Count;) {
				if (!m_InProgressOperations[i].Update ()) {
					m_InProgressOperations.RemoveAt (i);
				} else {
					i++;
				}
			}
		}
	}
}
