/*
 * Defines bundle load operations that can be yielded in a coroutine. A caller's coroutine is
 * resumed until IsDone is true, while Update reports whether further polling is needed. The
 * simulated operation finishes at once with an object it was given. The manifest operation saves
 * the loaded manifest into AssetBundleManager once its request finishes. The self operation polls
 * the manager until the bundle is loaded or an error is reported. LoadedAssetBundle pairs a bundle
 * with a reference count that starts at 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update ();
		
		public abstract bool IsDone ();
		
		public object Current {
			get {
				return null;
			}
		}
		
		/// <summary>
		/// Returning true while the operation is unfinished makes a coroutine that yields this
		/// object wait another step; Current is always null.
		/// </summary>
		public bool MoveNext ()
		{
			return !IsDone ();
		}
		
		public void Reset ()
		{
		}
	}

	
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		Object m_SimulatedObject;
		
		public AssetBundleLoadAssetOperationSimulation (Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}
		
		/// <summary>
		/// The as cast returns null when the stored object is not of type T.
		/// </summary>
		public override T GetAsset<T>()
		{
			return m_SimulatedObject as T;
		}

		public override bool Update ()
		{
			return false;
		}

		
		public override bool IsDone ()
		{
			return true;
		}
	}
	
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type) : base(bundleName, assetName, type)
		{
		}

		public override bool Update ()
		{
			base.Update();

			if (m_Request != null && m_Request.isDone)
			{
				// The manifest is published only once the request is done, and returning false
				// then tells the caller that polling can stop.
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				return false;
			}
			else
            {
                return true;
            }
        }
	}
    
	public class AssetBundleLoadSelfOperation : AssetBundleLoadOperation
	{
        string m_AssetBundleName;
        string m_DownloadingError;
        LoadedAssetBundle m_AssetBundle;

        public AssetBundleLoadSelfOperation(string assetbundleName)
        {
            m_AssetBundleName = assetbundleName;
        }

		public override bool IsDone ()
		{
			return m_AssetBundle != null || !string.IsNullOrEmpty(m_DownloadingError);
		}

		public bool hasError
		{
			get
			{
				return !string.IsNullOrEmpty(m_DownloadingError);
			}
		}

		public string error
		{
			get
			{
				return m_DownloadingError;
			}
		}

        // Returns true if more Update calls are required.
        public override bool Update()
        {
            // Each call asks the manager again. A loaded bundle or a non-empty error ends the
            // operation, and neither being present means it is still pending.
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            
			if (bundle != null)
			{
				m_AssetBundle = bundle;
				return false;
			}
			else if (!string.IsNullOrEmpty(m_DownloadingError))
			{
				return false;
			}
			else
			{
				return true;
			}
        }
	}
	
	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle(AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
			m_ReferencedCount = 1;
		}
	}
}
