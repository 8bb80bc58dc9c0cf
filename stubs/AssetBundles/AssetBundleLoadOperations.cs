// Stands in for the operations of Unity's AssetBundle Manager sample (AssetBundleLoadOperation.cs)
// that src/AssetBundles does not hold: AssetBundleLoadAssetOperationFull (an asset of a downloaded
// bundle, from the engine's asset registry under the bundle's name without its variant; the
// manifest bundle answers its AssetBundleManifest itself)
// and AssetBundleLoadLevelOperation (a scene of a downloaded bundle, from the scene registry).
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		// An asset request that completes at once (the registry builds the asset on demand).
		protected class AssetRequest
		{
			public bool isDone = true;
			public Object asset;
		}

		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected string m_DownloadingError;
		protected System.Type m_Type;
		protected AssetRequest m_Request = null;

		public AssetBundleLoadAssetOperationFull (string bundleName, string assetName, System.Type type)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
		}

		public override T GetAsset<T> ()
		{
			if (m_Request != null && m_Request.isDone) {
				return m_Request.asset as T;
			}
			return null;
		}

		// True while the bundle is still downloading.
		public override bool Update ()
		{
			if (m_Request != null || m_DownloadingError != null) {
				return false;
			}
			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle (m_AssetBundleName, out m_DownloadingError);
			if (bundle == null) {
				return m_DownloadingError == null;
			}
			m_Request = new AssetRequest ();
			if (m_Type == typeof (AssetBundleManifest)) {
				m_Request.asset = bundle.m_AssetBundle.LoadAsset (m_AssetName, m_Type);
			} else {
				m_Request.asset = Engine.LoadAsset (AssetBundleManager.NameWithoutVariant (m_AssetBundleName), m_AssetName);
				if (m_Request.asset == null) {
					Debug.LogError ("There is no asset with name \"" + m_AssetName + "\" in " + m_AssetBundleName);
				}
			}
			return false;
		}

		public override bool IsDone ()
		{
			return m_DownloadingError != null || (m_Request != null && m_Request.isDone);
		}
	}

	public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
	{
		protected string m_AssetBundleName;
		protected string m_LevelName;
		protected bool m_IsAdditive;
		protected string m_DownloadingError;
		protected AsyncOperation m_Request;

		public AssetBundleLoadLevelOperation (string assetbundleName, string levelName, bool isAdditive)
		{
			m_AssetBundleName = assetbundleName;
			m_LevelName = levelName;
			m_IsAdditive = isAdditive;
		}

		// True while the bundle is still downloading.
		public override bool Update ()
		{
			if (m_Request != null || m_DownloadingError != null) {
				return false;
			}
			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle (m_AssetBundleName, out m_DownloadingError);
			if (bundle == null) {
				return m_DownloadingError == null;
			}
			m_Request = m_IsAdditive ? Application.LoadLevelAdditiveAsync (m_LevelName) : Application.LoadLevelAsync (m_LevelName);
			return false;
		}

		public override bool IsDone ()
		{
			return m_DownloadingError != null || (m_Request != null && m_Request.isDone);
		}
	}
}
