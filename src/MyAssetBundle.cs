using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's front of AssetBundleManager: one bundle per area, named after the area
/// ("A_0001" is a_0001.unity3d). Once downloaded, a bundle's assets are kept by name, so the
/// bundle itself can be unloaded while the area's scenes go on loading from them.
/// </summary>
public class MyAssetBundle : AssetBundleManager
{
	static Dictionary<string, Dictionary<string, Object>> m_Assets = new Dictionary<string, Dictionary<string, Object>>();

	static string GetBundleName(string bundle)
	{
		return bundle.ToLower() + ".unity3d";
	}

	public IEnumerator InitMyAssetBundle(InitAssetBundleFunc done)
	{
		BaseDownloadingURL = Extern.GetAssetFilePath();
		AssetBundleLoadManifestOperation request = Initialize(Common.BaseLoader.GetPlatformFolderForAssetBundles(Application.platform));
		yield return request;

		if (done != null)
			done();
	}

	public IEnumerator DownloadAssetBundle(string bundle, string folder, CompleteDownLoadFunc done)
	{
		string name = GetBundleName(bundle);
		LoadAssetBundle(name);

		string error = null;
		LoadedAssetBundle loaded = null;
		while (AssetBundleManifestObject != null)
		{
			loaded = GetLoadedAssetBundle(name, out error);
			if (loaded != null || error != null)
				break;
			yield return null;
		}

		if (loaded == null)
		{
			// RemapVariantName has already shown the box when there is no manifest.
			if (AssetBundleManifestObject != null)
			{
				Network.GetPtr().DeleteAssetLoading();
				GameExtern.OkBox(Extern.GetMsgFromLocal("REQUIRE_INTERNET"), Extern.GoTitleScene);
			}
			yield break;
		}

		Dictionary<string, Object> assets = new Dictionary<string, Object>();
		foreach (Object asset in loaded.m_AssetBundle.LoadAllAssets())
		{
			assets[asset.name] = asset;
		}
		m_Assets[bundle] = assets;

		if (done != null)
			done();
	}

	public static bool ExistMyAssetBundle(string bundle)
	{
		return ExistAssetBundle(GetBundleName(bundle));
	}

	static Object LoadAsset(string bundle, string name)
	{
		Dictionary<string, Object> assets;
		Object asset;
		if (m_Assets.TryGetValue(bundle, out assets) && assets.TryGetValue(name, out asset))
			return asset;
		Debug.LogWarning("MyAssetBundle: " + bundle + " has no " + name);
		return null;
	}

	public static GameObject LoadPrefab(string bundle, string name)
	{
		return LoadAsset(bundle, name) as GameObject;
	}

	public static Texture2D LoadTexture(string bundle, string name)
	{
		return LoadAsset(bundle, name) as Texture2D;
	}

	public static Sprite LoadSprite(string bundle, string name)
	{
		return LoadAsset(bundle, name) as Sprite;
	}

	public static string LoadText(string bundle, string name)
	{
		TextAsset text = LoadAsset(bundle, name) as TextAsset;
		return text != null ? text.text : null;
	}

	public new static void UnloadAssetBundle(string bundle)
	{
		AssetBundleManager.UnloadAssetBundle(GetBundleName(bundle));
	}

	// Objects made from a bundle lose their shaders' binding; each material gets its shader again
	// by name.
	public static void ChangeShader(GameObject obj)
	{
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.sharedMaterials)
			{
				if (material != null && material.shader != null)
					material.shader = Shader.Find(material.shader.name);
			}
		}
	}

	// The effect stuff draws with the black-keyed particle shader.
	public static void ChangeFxEffectShaderBlack(GameObject obj)
	{
		foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.sharedMaterials)
			{
				if (material != null)
					material.shader = Shader.Find("Particles/Additive");
			}
		}
	}
}
