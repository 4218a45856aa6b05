/*
 * Loads one asset from a bundle: Update waits until AssetBundleManager has the bundle (or an
 * error for it), then starts an asynchronous asset request; the operation is done when that
 * request is, or at once on a bundle error.
 */
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected string m_DownloadingError;
		protected System.Type m_Type;
		protected AssetBundleRequest m_Request = null;

		public AssetBundleLoadAssetOperationFull (string bundleName, string assetName, System.Type type)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
		}

		public override T GetAsset<T>()
		{
			if (m_Request != null && m_Request.isDone)
				return m_Request.asset as T;
			return null;
		}

		// Returns true if more Update calls are required.
		public override bool Update ()
		{
			if (m_Request != null)
				return false;

			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle (m_AssetBundleName, out m_DownloadingError);
			if (bundle != null)
			{
				m_Request = bundle.m_AssetBundle.LoadAssetAsync (m_AssetName, m_Type);
				return false;
			}
			return string.IsNullOrEmpty (m_DownloadingError);
		}

		public override bool IsDone ()
		{
			if (m_Request == null && !string.IsNullOrEmpty (m_DownloadingError))
			{
				Debug.LogError (m_DownloadingError);
				return true;
			}
			return m_Request != null && m_Request.isDone;
		}
	}
}
