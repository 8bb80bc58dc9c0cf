// Stand-in of the Unity engine for headless runs: UnityEngine.AssetBundleRequest, the answer of
// AssetBundle.LoadAssetAsync (done at once, since assets come from the registry).
namespace UnityEngine
{
	public partial class AssetBundleRequest : AsyncOperation
	{
		readonly Object m_Asset;

		internal AssetBundleRequest(Object asset)
		{
			m_Asset = asset;
		}

		public Object asset
		{
			get { return m_Asset; }
		}

		public Object[] allAssets
		{
			get { return m_Asset == null ? new Object[0] : new Object[] { m_Asset }; }
		}
	}
}
