// Stand-in of the Unity engine for headless runs: UnityEngine.AssetBundle. A bundle file is a
// blank placeholder; its assets come from the asset registry (Engine.RegisterAsset). The manifest
// bundle answers its "AssetBundleManifest" asset from its own text.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public partial class AssetBundle : Object
	{
		readonly byte[] m_Bytes;
		AssetBundleManifest m_Manifest;

		internal AssetBundle(string bundleName, byte[] bytes)
		{
			m_Name = bundleName;
			m_Bytes = bytes ?? new byte[0];
		}

		public Object LoadAsset(string name, Type type)
		{
			if (m_Destroyed) return null;
			if (type == typeof(AssetBundleManifest) || name == "AssetBundleManifest")
			{
				Object registered = Engine.LoadAsset(m_Name, name);
				if (registered != null) return registered;
				if (m_Manifest == null) m_Manifest = AssetBundleManifest.Parse(Encoding.UTF8.GetString(m_Bytes));
				return m_Manifest;
			}
			Object asset = Engine.LoadAsset(m_Name, name);
			if (asset == null || !type.IsInstanceOfType(asset)) return null;
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}
	}
}
