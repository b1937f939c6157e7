/*
 * Tracks asset bundle downloads and their loaded results in static tables that every caller
 * shares. Initialize creates a persistent host object and queues the manifest download.
 * LoadAssetAsync and LoadLevelAsync then remap a name to the preferred variant, start the bundle
 * and its manifest dependencies, and queue an operation. Each frame, Update moves finished
 * downloads into the loaded table or the error table, then advances queued operations and drops
 * any whose Update returns false. Loaded bundles are reference counted, and UnloadAssetBundle
 * releases a bundle together with the dependencies recorded when it was first loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetBundleManager : MonoBehaviour
{
	static string m_BaseDownloadingURL = string.Empty;
	static string[] m_Variants = new string[] { };
	static AssetBundleManifest m_AssetBundleManifest = null;

	/// <summary>
	/// Set to true when a load is requested for a name whose download is already in flight; nothing
	/// in this class sets it back to false.
	/// </summary>
	public static bool m_IsFile = false;

	public static string BaseDownloadingURL
	{
		get { return m_BaseDownloadingURL; }
		set { m_BaseDownloadingURL = value; }
	}

	public static string[] Variants
	{
		get { return m_Variants; }
		set { m_Variants = value; }
	}

	public static AssetBundleManifest AssetBundleManifestObject
	{
		get { return m_AssetBundleManifest; }
		set { m_AssetBundleManifest = value; }
	}

	/// <summary>
	/// Completed bundles keyed by the name they were requested under, after variant remapping.
	/// </summary>
	static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
	/// <summary>
	/// Downloads still in flight; Update moves each one out once it errors or finishes.
	/// </summary>
	static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
	/// <summary>
	/// Error text per bundle name; GetLoadedAssetBundle consults it before the loaded table.
	/// </summary>
	static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
	static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();
	/// <summary>
	/// Dependency names recorded per bundle by LoadDependencies and removed by UnloadDependencies.
	/// </summary>
	static Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();

	/// <summary>
	/// Returns null while the bundle, or any recorded dependency, is still downloading, so callers
	/// poll until the result is non-null. A download error on the bundle itself returns null with
	/// error filled. An error on a dependency returns the bundle with error filled.
	/// </summary>
	static public LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
	{
		if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
			return null;

		LoadedAssetBundle bundle = null;
		m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
		if (bundle == null)
			return null;

		// No dependencies are recorded, only the bundle itself is required.
		string[] dependencies = null;
		if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies))
			return bundle;

		// Make sure all dependencies are loaded
		foreach (var dependency in dependencies)
		{
			if (m_DownloadingErrors.TryGetValue(dependency, out error))
				return bundle;

			// Wait all the dependent assetBundles being loaded.
			LoadedAssetBundle dependentBundle;
			m_LoadedAssetBundles.TryGetValue(dependency, out dependentBundle);
			if (dependentBundle == null)
				return null;
		}

		return bundle;
	}
	
	public static AssetBundleLoadManifestOperation Initialize(string manifestAssetBundleName)
	{
		// The host is looked up by name so only one persistent instance runs Update.
		// DontDestroyOnLoad keeps downloads progressing across scene changes.
		if (GameObject.Find("AssetBundleManager") == null)
		{
			GameObject go = new GameObject("AssetBundleManager", typeof(AssetBundleManager));
			DontDestroyOnLoad(go);
		}

		// The manifest is loaded with the flag set, which skips variant remapping and dependency
		// loading, since both read the manifest itself.
		LoadAssetBundle(manifestAssetBundleName, true);
		var operation = new AssetBundleLoadManifestOperation(manifestAssetBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
		m_InProgressOperations.Add(operation);
		return operation;
	}
	/// <summary>
	/// Dependencies are started only when this call began a new download. A bundle already loaded
	/// or downloading had its dependencies started at that time.
	/// </summary>
	protected static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest = false)
	{
		if (!isLoadingAssetBundleManifest)
		{
			assetBundleName = RemapVariantName(assetBundleName);
		}

		// RemapVariantName returns null when the manifest could not be read and a dialog has been
		// shown, so nothing is started.
		if (assetBundleName == null)
			return;

		// Check if the assetBundle has already been processed.
		bool isAlreadyProcessed = LoadAssetBundleInternal(assetBundleName, isLoadingAssetBundleManifest);

		// Load dependencies.
		if (!isAlreadyProcessed && !isLoadingAssetBundleManifest)
			LoadDependencies(assetBundleName);
	}
	
	/// <summary>
	/// Picks the variant whose suffix comes earliest in m_Variants. With Variants {"hd","sd"} and
	/// variant bundles {"chars.sd","chars.hd"}, a request for "chars.sd" returns "chars.hd",
	/// because "hd" is at index 0.
	/// </summary>
	protected static string RemapVariantName(string assetBundleName)
	{
		string[] bundlesWithVariant;
		try
		{
			bundlesWithVariant = m_AssetBundleManifest.GetAllAssetBundlesWithVariant();
		}
		catch (System.Exception)
		{
			// GetAllAssetBundlesWithVariant throws while m_AssetBundleManifest is still null. The
			// loading state is cleared and a message box is shown whose callback is ReLoadTitle.
			Network.GetPtr().DeleteAssetLoading();
			GameExtern.OkBox(Extern.GetMsgFromLocal("REQUIRE_INTERNET"), ReLoadTitle);
			return null;
		}
		// If the asset bundle doesn't have variant, simply return.
		if (System.Array.IndexOf(bundlesWithVariant, assetBundleName) < 0)
			return assetBundleName;

		string[] split = assetBundleName.Split('.');

		int bestFit = int.MaxValue;
		int bestFitIndex = -1;
		// Loop all the assetBundles with variant to find the best fit variant assetBundle.
		for (int i = 0; i < bundlesWithVariant.Length; i++)
		{
			string[] curSplit = bundlesWithVariant[i].Split('.');
			// split[0] is the base name before the first dot; curSplit[1] is the variant suffix.
			if (curSplit[0] != split[0])
				continue;

			int found = System.Array.IndexOf(m_Variants, curSplit[1]);

			if (found == -1)
				continue;

			if (found < bestFit)
			{
				bestFit = found;
				bestFitIndex = i;
			}
		}

		// Falls back to the requested name when none of its variants is listed in m_Variants.
		if (bestFitIndex != -1)
			return bundlesWithVariant[bestFitIndex];
		else
			return assetBundleName;
	}

	/// <summary>
	/// Empties every shared table and then returns to the title scene; used as the message box
	/// callback from RemapVariantName.
	/// </summary>
	static void ReLoadTitle()
	{
		m_LoadedAssetBundles.Clear();
		m_DownloadingWWWs.Clear();
		m_DownloadingErrors.Clear();
		m_InProgressOperations.Clear();
		m_Dependencies.Clear();

		Extern.GoTitleScene();
	}

	// Where we actuall call WWW to download the assetBundle.
	protected static bool LoadAssetBundleInternal(string assetBundleName, bool isLoadingAssetBundleManifest)
	{
		// Already loaded.
		LoadedAssetBundle bundle = null;
		m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);

		if (bundle != null)
		{
			// A repeated request for a loaded bundle only raises its reference count. Returning
			// true tells LoadAssetBundle to skip dependencies.
			bundle.m_ReferencedCount++;
			return true;
		}

		// A download already in flight is not started twice.
		if (m_DownloadingWWWs.ContainsKey(assetBundleName))
		{
			m_IsFile = true;
			return true;
		}

		string bundleBaseDownloadingURL = m_BaseDownloadingURL + assetBundleName;

		WWW download;
		// The manifest is fetched directly. Other bundles go through Unity's cache keyed by the
		// manifest hash, so an unchanged bundle is reused from disk.
		if (isLoadingAssetBundleManifest)
		{
			download = new WWW(bundleBaseDownloadingURL);
		}
		else
		{
			download = WWW.LoadFromCacheOrDownload(bundleBaseDownloadingURL, m_AssetBundleManifest.GetAssetBundleHash(assetBundleName), 0);
		}
		m_DownloadingWWWs.Add(assetBundleName, download);
		return false;
	}

	/// <summary>
	/// Reports whether the cache holds the version matching the manifest hash; always false before
	/// the manifest is loaded.
	/// </summary>
	public static bool ExistAssetBundle(string bundle_name)
	{
		if (m_AssetBundleManifest == null)
		{
			return false;
		}

		string bundleBaseDownloadingURL = m_BaseDownloadingURL + bundle_name;
		return Caching.IsVersionCached(bundleBaseDownloadingURL, m_AssetBundleManifest.GetAssetBundleHash(bundle_name));
	}

	public static int GetLoadingPercent(string bundle_name)
	{
		int per = 0;
		// Callers pass the bare name: "Stage1" becomes "stage1.unity3d".
		bundle_name = bundle_name.ToLower() + ".unity3d";
		if (m_DownloadingWWWs.ContainsKey(bundle_name))
		{
			WWW w = m_DownloadingWWWs[bundle_name];
			// Progress runs from 0 to 1 and is scaled to a clamped percentage. Names not in
			// flight, including finished ones, report 0.
			per = (int)(w.progress * 100);
			if(per >= 100)
			{
				per = 100;
			}
		}
		else
		{
			per = 0;
		}
		return per;
	}
	
	// Where we get all the dependencies and load them all.
	protected static void LoadDependencies(string assetBundleName)
	{
		if (m_AssetBundleManifest == null)
			return;

		// Get dependecies from the AssetBundleManifest object..
		string[] dependencies = m_AssetBundleManifest.GetAllDependencies(assetBundleName);
		if (dependencies.Length == 0)
			return;

		// Dependencies are remapped before being recorded, so unloading and GetLoadedAssetBundle
		// look up the same names that were downloaded.
		for (int i = 0; i < dependencies.Length; i++)
			dependencies[i] = RemapVariantName(dependencies[i]);

		// Record and load all dependencies.
		m_Dependencies.Add(assetBundleName, dependencies);

		for (int i = 0; i < dependencies.Length; i++)
		{
			// GetAllDependencies returns the full dependency chain, so LoadAssetBundleInternal is
			// called directly and no recursion is needed.
			LoadAssetBundleInternal(dependencies[i], false);
		}
	}
	
	// Unload assetbundle and its dependencies.
	public static void UnloadAssetBundle(string assetBundleName)
	{
		UnloadAssetBundleInternal(assetBundleName);
		UnloadDependencies(assetBundleName);
	}

	protected static void UnloadDependencies(string assetBundleName)
	{
		string[] dependencies = null;
		if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies))
			return;

		// Loop dependencies.
		foreach (var dependency in dependencies)
		{
			UnloadAssetBundleInternal(dependency);
		}

		m_Dependencies.Remove(assetBundleName);
	}

	protected static void UnloadAssetBundleInternal(string assetBundleName)
	{
		string error;
		// GetLoadedAssetBundle returns null while dependencies are downloading or after a download
		// error, and in that case nothing is released.
		LoadedAssetBundle bundle = GetLoadedAssetBundle(assetBundleName, out error);
		if (bundle == null)
			return;

		// Only the last reference unloads. Unload(false) frees the bundle but leaves assets
		// already taken from it alive.
		if (--bundle.m_ReferencedCount == 0)
		{
			bundle.m_AssetBundle.Unload(false);
			m_LoadedAssetBundles.Remove(assetBundleName);
		}
	}

	void Update()
	{
		// Collect all the finished WWWs.
		var keysToRemove = new List<string>();
		foreach (var keyValue in m_DownloadingWWWs)
		{
			WWW download = keyValue.Value;

			// If downloads failed.
			if (download.error != null)
			{
				// The error is checked before isDone, so a failed download never reaches the
				// loaded table.
				m_DownloadingErrors[keyValue.Key] = download.error;
				keysToRemove.Add(keyValue.Key);
				continue;
			}

			// If downloading succeeds.
			if (download.isDone)
			{
				m_LoadedAssetBundles.Add(keyValue.Key, new LoadedAssetBundle(download.assetBundle));
				keysToRemove.Add(keyValue.Key);
			}
		}

		// Remove the finished WWWs.
		foreach (var key in keysToRemove)
		{
			WWW download = m_DownloadingWWWs[key];
			m_DownloadingWWWs.Remove(key);
			download.Dispose();
		}

		// Update all in progress operations
		for (int i = 0; i < m_InProgressOperations.Count;)
		{
			if (!m_InProgressOperations[i].Update())
			{
				m_InProgressOperations.RemoveAt(i);
			}
			else
				i++;
		}
	}
	
	// Load asset from the given assetBundle.
	public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
	{
		AssetBundleLoadAssetOperation operation = null;
		// The bundle download starts before the operation is queued. Update then polls the
		// operation until it reports completion.
		LoadAssetBundle(assetBundleName);
	
		operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);

		m_InProgressOperations.Add(operation);

		return operation;
	}
	
	// Load level from the given assetBundle.
	public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
	{
		AssetBundleLoadOperation operation = null;
		LoadAssetBundle(assetBundleName);
		operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);

		m_InProgressOperations.Add(operation);

		return operation;
	}
}
