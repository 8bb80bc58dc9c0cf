/*
 * Defines load operations that a Unity coroutine can yield on: MoveNext reports true until IsDone,
 * so the coroutine resumes only once the load finishes. The simulation variant is done at once and
 * hands back an object it was given; the manifest variant stores the loaded manifest on
 * AssetBundleManager when its request completes.
 */
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update();
		public abstract bool IsDone();
		
		#region IEnumerator implementation
		
		public bool MoveNext()
		{
			return !IsDone();
		}
		
		public void Reset()
		{
		}
		
		public object Current
		{
			get
			{
				return null;
			}
		}
		
		#endregion
	}
	
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : Object;
	}
	
	public partial class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		Object			m_SimulatedObject;
	
		public AssetBundleLoadAssetOperationSimulation (Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}
		
		public override bool Update ()
		{
			return false;
		}
		
		public override bool IsDone ()
		{
			return true;
		}

		public override T GetAsset<T>()
		{
			// Returns null when the held object is not of type T.
			return m_SimulatedObject as T;
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type)
			: base (bundleName, assetName, type)
		{
			
		}
		
		public override bool Update ()
		{
			base.Update();
			
			if (m_Request != null && m_Request.isDone)
			{
				// Stored only once the request has finished; Update returns false from then on.
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest> ();

				return false;
			}
			else
				return true;
		}		
	}

	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle (AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
			// Starts at 1: a new entry already counts one reference.
			m_ReferencedCount = 1;
		}
	}
}
