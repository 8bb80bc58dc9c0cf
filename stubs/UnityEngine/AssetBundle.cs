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

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			return new AssetBundle(Path.GetFileName(path), File.ReadAllBytes(path));
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return new AssetBundle("", binary);
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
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

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return LoadAssetAsync(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest(LoadAsset(name, type));
			request.Complete();
			return request;
		}

		public bool Contains(string name)
		{
			return Engine.LoadAsset(m_Name, name) != null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Destroyed = true;
		}
	}
}
