/*
 * Loads asset bundles from BaseDownloadingURL + bundle name and keeps them by name. Initialize
 * loads the manifest bundle first; LoadAllAssetBundles then loads every bundle the manifest lists,
 * taking for each bundle with variants ("name.variant") the one whose variant comes first in
 * ActiveVariants. A hidden persistent object checks the downloads and polls the in-progress
 * operations once a frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManager : MonoBehaviour
	{
		public enum LogMode { JustErrors, All }

		public static LogMode logMode = LogMode.JustErrors;
		public static string BaseDownloadingURL = "";
		public static string[] ActiveVariants = new string[0];
		public static AssetBundleManifest AssetBundleManifestObject;

		static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle> ();
		static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW> ();
		static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string> ();
		static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation> ();

		static void Log (string text)
		{
			if (logMode == LogMode.All)
				Debug.Log ("[AssetBundleManager] " + text);
		}

		public static AssetBundleLoadManifestOperation Initialize (string manifestAssetBundleName)
		{
			var manager = new GameObject ("AssetBundleManager").AddComponent<AssetBundleManager> ();
			DontDestroyOnLoad (manager.gameObject);

			LoadAssetBundleInternal (manifestAssetBundleName);
			var operation = new AssetBundleLoadManifestOperation (manifestAssetBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
			m_InProgressOperations.Add (operation);
			return operation;
		}

		public static List<AssetBundleLoadSelfOperation> LoadAllAssetBundles ()
		{
			var variants = new HashSet<string> (AssetBundleManifestObject.GetAllAssetBundlesWithVariant ());
			var operations = new List<AssetBundleLoadSelfOperation> ();
			var names = new HashSet<string> ();
			foreach (var name in AssetBundleManifestObject.GetAllAssetBundles ())
			{
				var bundleName = variants.Contains (name) ? RemapVariantName (name.Substring (0, name.LastIndexOf ('.'))) : name;
				if (!names.Add (bundleName))
					continue;

				LoadAssetBundleInternal (bundleName);
				var operation = new AssetBundleLoadSelfOperation (bundleName);
				m_InProgressOperations.Add (operation);
				operations.Add (operation);
			}
			return operations;
		}

		/// <summary>
		/// The variant of the bundle named baseName that comes first in ActiveVariants (any of its
		/// variants when none is active); baseName itself when it has no variants.
		/// </summary>
		static string RemapVariantName (string baseName)
		{
			string best = baseName;
			int bestIndex = int.MaxValue;
			foreach (var name in AssetBundleManifestObject.GetAllAssetBundlesWithVariant ())
			{
				int dot = name.LastIndexOf ('.');
				if (name.Substring (0, dot) != baseName)
					continue;

				int index = Array.IndexOf (ActiveVariants, name.Substring (dot + 1));
				if (index < 0)
					index = int.MaxValue - 1;
				if (index < bestIndex)
				{
					best = name;
					bestIndex = index;
				}
			}
			return best;
		}

		static void LoadAssetBundleInternal (string assetBundleName)
		{
			if (m_LoadedAssetBundles.ContainsKey (assetBundleName) || m_DownloadingWWWs.ContainsKey (assetBundleName))
				return;

			Log ("Loading " + BaseDownloadingURL + assetBundleName);
			m_DownloadingWWWs.Add (assetBundleName, new WWW (BaseDownloadingURL + assetBundleName));
		}

		/// <summary>
		/// Null while the bundle is still loading or when it failed; error then holds the failure.
		/// A name without variant finds the active variant once the manifest is loaded.
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle (string assetBundleName, out string error)
		{
			if (AssetBundleManifestObject != null && !m_LoadedAssetBundles.ContainsKey (assetBundleName))
				assetBundleName = RemapVariantName (assetBundleName);

			if (m_DownloadingErrors.TryGetValue (assetBundleName, out error))
				return null;

			LoadedAssetBundle bundle;
			m_LoadedAssetBundles.TryGetValue (assetBundleName, out bundle);
			return bundle;
		}

		void Update ()
		{
			var finished = new List<string> ();
			foreach (var pair in m_DownloadingWWWs)
			{
				WWW download = pair.Value;
				if (!download.isDone)
					continue;

				if (!string.IsNullOrEmpty (download.error))
				{
					m_DownloadingErrors.Add (pair.Key, string.Format ("Failed downloading bundle {0} from {1}: {2}", pair.Key, BaseDownloadingURL + pair.Key, download.error));
				}
				else if (download.assetBundle == null)
				{
					m_DownloadingErrors.Add (pair.Key, string.Format ("{0} is not a valid asset bundle.", pair.Key));
				}
				else
				{
					Log ("Loaded " + pair.Key);
					m_LoadedAssetBundles.Add (pair.Key, new LoadedAssetBundle (download.assetBundle));
				}
				finished.Add (pair.Key);
			}
			foreach (var key in finished)
				m_DownloadingWWWs.Remove (key);

			for (int i = 0; i < m_InProgressOperations.Count;)
			{
				if (!m_InProgressOperations[i].Update ())
					m_InProgressOperations.RemoveAt (i);
				else
					i++;
			}
		}
	}
}
