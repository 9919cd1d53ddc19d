/*
 * Loads localized asset bundles from files under the persistent data path and caches the results
 * by full file path. A single instance registers itself in Awake and survives scene loads. The VO
 * index loader keeps each AssetBundle open until CleanupLoadedBundles unloads them all. The prefab
 * and font loaders instead instantiate the bundle's main asset as a container, cache that, and
 * unload the bundle right away.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AssetBundleManager : MonoBehaviour 
{
	static AssetBundleManager _instance;
	public static AssetBundleManager instance { get { return _instance; } }
	
	/// <summary>
	/// Holds the instantiated containers, kept across scenes; an entry whose object was destroyed
	/// compares equal to null and is dropped on the next load.
	/// </summary>
	Dictionary<string, GameObject> bundles = new Dictionary<string, GameObject>();
	Dictionary<string, AssetBundle> assetbundles = new Dictionary<string, AssetBundle>();
	
	void Awake () 
	{
		_instance = this;
	}
	
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void CleanupLoadedBundles()
	{
		foreach (KeyValuePair<string, AssetBundle> pair in assetbundles)
		{
			// Unload(false) frees the bundle data but leaves objects already loaded from it alive.
			pair.Value.Unload(false);
		}
		assetbundles = new Dictionary<string, AssetBundle>();
	}
    
	public void CleanupAsset (string fileName)
	{
		// Must match the loaders' path; for example fileName "vo" with LANGUAGE "en" gives
		// <persistentDataPath>/AssetBundles/en_vo.unity3d, so a container loaded under another
		// language is not removed.
		string path = Application.persistentDataPath + "/AssetBundles/" + SaveManager.LANGUAGE + "_" + fileName + ".unity3d";
		if (bundles.ContainsKey(path))
		{
			Destroy(bundles[path]);
			bundles.Remove(path);
		}
	}

	public Object[] LoadVOAssetsFromMemory(string fileName, string gameID)
	{
		string path = Application.persistentDataPath + "/AssetBundles/" + SaveManager.LANGUAGE + "_" + fileName + ".unity3d";
		if(System.IO.File.Exists(path))
		{
			AssetBundle bundle = null;
			if (assetbundles.ContainsKey(path))
			{
				bundle = assetbundles[path];
			}
			else
			{
				bundle = AssetBundle.CreateFromMemoryImmediate(System.IO.File.ReadAllBytes(path));
				assetbundles.Add(path, bundle);
			}
			// The index asset lists one asset name per line, and gameID "Game1" looks up
			// "game1_index". Blank lines, such as one after a trailing newline, are skipped below.
			TextAsset index = bundle.Load(gameID.ToLower() + "_index", typeof(TextAsset)) as TextAsset;
			string[] lines = index.text.Split("\n"[0]);
			List<Object> objects = new List<Object>();
			
			for (int i=0; i < lines.Length; i++)
			{
				if (!string.IsNullOrEmpty(lines[i]))
				{
					objects.Add (bundle.Load (lines[i]));
				}
			}
			
			return objects.ToArray();
		}
		// Returns null when the bundle file does not exist.
		return null;
	}
	
	public GameObject LoadVOAssetFromMemory(string fileName, string gameID)
	{
		string path = Application.persistentDataPath + "/AssetBundles/" + SaveManager.LANGUAGE + "_" + fileName + ".unity3d";
		if (bundles.ContainsKey(path))
		{
			if (bundles[path] != null)
			{
				GameObject container = bundles[path];
				return container.transform.Find(gameID).gameObject;
			}
			else
			{
				bundles.Remove(path);
			}
		}
		if(System.IO.File.Exists(path))
		{
			AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(System.IO.File.ReadAllBytes(path));
			GameObject container = Instantiate(bundle.mainAsset) as GameObject;
			DontDestroyOnLoad(container);
			bundles.Add(path, container);
			// The container is an instantiated copy, so the bundle can be unloaded here, and later
			// calls find the container in bundles.
			bundle.Unload(false);
			return container.transform.Find(gameID).gameObject;
		}
		return null;
	}
	
	public tk2dFontData LoadFontAssetFromMemory(string fileName, string fontName)
	{
		
		string path = Application.persistentDataPath + "/AssetBundles/" + SaveManager.LANGUAGE + "_" + fileName + ".unity3d";
		if (bundles.ContainsKey(path))
		{
			if (bundles[path] != null)
			{
				GameObject container = bundles[path];
				tk2dFontData fontData = container.transform.Find(fontName + " data").GetComponent<tk2dFontData>();
				return fontData;
			}
			else
			{
				bundles.Remove(path);
			}
		}
		if(System.IO.File.Exists(path))
		{
			AssetBundle bundle = AssetBundle.CreateFromMemoryImmediate(System.IO.File.ReadAllBytes(path));
			GameObject container = Instantiate(bundle.mainAsset) as GameObject;
			DontDestroyOnLoad(container);
			bundles.Add(path, container);
			// The font data is a component on the child named fontName plus " data".
			tk2dFontData fontData = container.transform.Find(fontName + " data").GetComponent<tk2dFontData>();
			bundle.Unload(false);
			return fontData;
		}
		return null;
	}
}
