/*
 * Wraps asset-bundle loads so a coroutine can yield on them. Each operation polls
 * AssetBundleManager.GetLoadedAssetBundle in Update; once the bundle is there, it loads an asset
 * or a level and reports done. A download error also ends it. Being an IEnumerator, a yielded
 * operation keeps its coroutine waiting until IsDone is true. BaseLoader maps the running platform
 * to the bundle folder name.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The companions of AssetBundleManager: a loaded bundle with its reference count, and the
/// operations that AssetBundleManager.Update advances until their bundle is there.
/// </summary>
public class LoadedAssetBundle
{
	public AssetBundle m_AssetBundle;
	public int m_ReferencedCount;

	public LoadedAssetBundle(AssetBundle assetBundle)
	{
		m_AssetBundle = assetBundle;
		// The count starts at one, for the load that made this entry.
		m_ReferencedCount = 1;
	}
}

public abstract class AssetBundleLoadOperation : IEnumerator
{
	public object Current
	{
		get { return null; }
	}

	/// <summary>
	/// Unity's coroutine runner calls this each frame; true keeps the yielding coroutine waiting,
	/// so it resumes once IsDone turns true.
	/// </summary>
	public bool MoveNext()
	{
		return !IsDone();
	}

	public void Reset()
	{
	}

	// Returns false once the operation needs no more updates.
	abstract public bool Update();

	abstract public bool IsDone();
}

public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
	public abstract T GetAsset<T>() where T : UnityEngine.Object;
}

public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
{
	protected string m_AssetBundleName;
	protected string m_AssetName;
	protected string m_DownloadingError;
	protected System.Type m_Type;
	protected UnityEngine.Object m_Asset;

	public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
	{
		m_AssetBundleName = bundleName;
		m_AssetName = assetName;
		m_Type = type;
	}

	/// <summary>
	/// The as cast gives null when nothing was loaded or the asset is of another type.
	/// </summary>
	public override T GetAsset<T>()
	{
		return m_Asset as T;
	}

	public override bool Update()
	{
		// Once the asset is loaded, there is nothing left to poll.
		if (m_Asset != null)
			return false;

		// Each call overwrites m_DownloadingError through the out parameter.
		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
		if (bundle != null)
		{
			m_Asset = bundle.m_AssetBundle.LoadAsset(m_AssetName, m_Type);
			return false;
		}
		// Updating goes on while there is no error; after an error, m_Asset stays null and
		// GetAsset returns null.
		return m_DownloadingError == null;
	}

	public override bool IsDone()
	{
		return m_Asset != null || m_DownloadingError != null;
	}
}

public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
{
	public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
		: base(bundleName, assetName, type)
	{
	}

	public override bool Update()
	{
		// The base loads the manifest asset once its bundle is there.
		base.Update();
		if (m_Asset != null)
		{
			// The loaded manifest is published on AssetBundleManager for the loads that follow.
			AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
			return false;
		}
		return !IsDone();
	}
}

public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
{
	protected string m_AssetBundleName;
	protected string m_LevelName;
	protected bool m_IsAdditive;
	protected string m_DownloadingError;
	protected bool m_IsLoaded;

	public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
	{
		m_AssetBundleName = assetbundleName;
		m_LevelName = levelName;
		m_IsAdditive = isAdditive;
	}

	public override bool Update()
	{
		if (m_IsLoaded)
			return false;

		LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
		if (bundle != null)
		{
			// LoadLevelAdditive keeps the current scene's objects; LoadLevel replaces them.
			if (m_IsAdditive)
				Application.LoadLevelAdditive(m_LevelName);
			else
				Application.LoadLevel(m_LevelName);
			m_IsLoaded = true;
			return false;
		}
		return m_DownloadingError == null;
	}

	public override bool IsDone()
	{
		return m_IsLoaded || m_DownloadingError != null;
	}
}

namespace Common
{
	public class BaseLoader
	{
		// The folder of the asset bundles built for each player platform.
		public static string GetPlatformFolderForAssetBundles(RuntimePlatform platform)
		{
			switch (platform)
			{
				case RuntimePlatform.Android:
					return "Android";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.WebGLPlayer:
					return "WebGL";
				case RuntimePlatform.OSXPlayer:
					return "OSX";
				// WindowsPlayer and every platform not listed, the editor included, use the
				// Windows folder.
				default:
					return "Windows";
			}
		}
	}
}
