/*
 * Resolves named assets from the Resources folder first and otherwise from asset bundles stored
 * under the persistent data path, loading each bundle once and sharing it between requests. A
 * bundle becomes known only after it is loaded, from a hash-checked local file or a finished
 * download, when its metadata text asset registers which asset names it holds. Each asset load
 * from a bundle raises that bundle's reference count and ReleaseAssetReference lowers it. A
 * coroutine started in Start unloads bundles whose count is below one once counts have been still
 * for half a second.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class AssetBundles : Singleton<AssetBundles>
{
	#region Member vars

	/// <summary>
	/// Maps each asset name to the bundle descriptor that registered it first. Only
	/// AddLoadedAssetbundle fills it and nothing empties it, so an asset stays resolvable after its
	/// bundle is unloaded, and the bundle is then reloaded from its file.
	/// </summary>
	Dictionary<string, AssetBundleDTO> assetsList 					= new Dictionary<string, AssetBundleDTO>();
	Dictionary<string, AssetBundle> assetBundleList 				= new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Names of bundles a LoadAssetRoutine is reading from disk right now, so a second request for
	/// the same bundle waits instead of loading it twice.
	/// </summary>
	List<string> bundlesLoading										= new List<string>();

	/// <summary>
	/// Outstanding asset loads per bundle name; a count below one marks the bundle for the next
	/// sweep in UnloadUnusedAssets.
	/// </summary>
	Dictionary<string, int> bundleReferenceCounter 					= new Dictionary<string, int>();

	/// <summary>
	/// Time.time of the last reference count change, or 0 after a sweep, meaning nothing is
	/// pending.
	/// </summary>
	float unloadBundleTime;

	#endregion

	#region Monobehaviour

	// Use this for initialization
	void Start()
	{
		StartCoroutine(UnloadUnusedAssets());
	}

	#endregion

	#region Asset Management
	
	/// <summary>
	/// Returns an empty string for names that no loaded bundle has registered.
	/// </summary>
	public string GetAssetBundleNameForAsset(string assetName)
	{
		if(!assetsList.ContainsKey(assetName))
		{
			return string.Empty;
		}

		return assetsList[assetName].Name;
	}

	/**
	 * Load an asset and fall back to an asset bundle if not available in the resources.
	 */
	public Coroutine LoadAsset(string assetName, string resourcesPath, bool suppressLogging, LoadedAssetComplete loadedAssetCallBack)
	{
		return StartCoroutine(LoadAssetRoutine(assetName, resourcesPath, suppressLogging, loadedAssetCallBack));
	}

	IEnumerator LoadAssetRoutine(string assetName, string resourcesPath, bool suppressLogging, LoadedAssetComplete loadedAssetCallBack)
	{
		UnityEngine.Object asset = null;
		//Load the correct resource folder first.
		if(string.IsNullOrEmpty(resourcesPath))
		{
			asset = Resources.Load(assetName);
		}
		else
		{
			// The path is joined as is, so resourcesPath needs its own trailing separator; e.g.
			// "Robots/" plus "Arm" gives "Robots/Arm".
			asset = Resources.Load(resourcesPath + assetName);
		}

		// A Resources hit always wins; the bundle path is taken only for names that some loaded
		// bundle has registered.
		if(asset == null && assetsList.ContainsKey(assetName))
		{
			if(!suppressLogging)
			{
				Debug.Log("Asset loaded form asset bundle named: " + assetName);
			}

			string bundleName = assetsList[assetName].Name;

			// Counted before waiting or loading, so a sweep cannot unload the bundle in the
			// meantime. The count stays raised even when loading fails, so callers pair every call
			// with ReleaseAssetReference.
			IncreaseAssetReferenceCount(bundleName);

			// Polls once per frame while another routine loads the same bundle; that routine
			// removes the name when its load ends, whether it succeeded or not.
			while (bundlesLoading.Contains(bundleName))
			{
				yield return null;
			}

			AssetBundle bundle = null;

			if(IsAssetBundleLoaded(bundleName))
			{
				bundle = assetBundleList[bundleName];
			}
			else
			{
				bundlesLoading.Add(bundleName);

				// The callback runs on success and on failure, so the name always leaves
				// bundlesLoading; on success LoadAssetBundleCache has already added the bundle to
				// assetBundleList.
				yield return StartCoroutine(LoadAssetBundleCache(assetsList[assetName], delegate(AssetBundle assetBundle)
				                                                 {
					bundle = assetBundle;

					bundlesLoading.Remove(bundleName);
				}));
			}

			if(bundle == null)
			{
				// Every path through this routine invokes the callback exactly once, with null
				// when nothing could be loaded.
				loadedAssetCallBack(null);
				yield break;
			}

			asset = bundle.Load(assetName);
			loadedAssetCallBack(asset);
		}
		else
		{
			if(asset == null && !suppressLogging)
			{
				Debug.LogError(string.Format("The asset named {0} could not be loaded from an asset bundle or resource folder.", assetName));
			}
			
			loadedAssetCallBack(asset);
		}
	}

	/// <summary>
	/// Lowers the count of the bundle holding the asset; names that no bundle registered, such as
	/// Resources assets, are ignored.
	/// </summary>
	public void ReleaseAssetReference(string assetName)
	{
		if(!assetsList.ContainsKey(assetName))
		{
			return;
		}

		AssetBundleDTO dto = assetsList[assetName];
		DecreaseAssetReferenceCount(dto.Name);
	}
	
	#endregion

	#region AssetBundle Management

	/**
	 * Loads an asset bundle from the local file system.
	 */
	public void LoadAssetBundle(AssetBundleDTO assetBundleInfo, Action<bool, AssetBundleDTO> loadAssetBundleCallBack)
	{
		// A null descriptor returns without invoking the callback.
		if(assetBundleInfo == null)
		{
			return;
		}

		if(assetBundleList.ContainsKey(assetBundleInfo.Name))
		{
			loadAssetBundleCallBack(true, assetBundleInfo);
			return;
		}

		string path = GetAssetBundlePath(assetBundleInfo.Name);
		string checkMD5Hash = string.Empty;
		if(File.Exists(path))
		{
			using(MD5 md5 = MD5.Create())
			{
				using (var stream = File.OpenRead(path))
				{
					// Lowercase hex without dashes, so descriptor hashes must use the same form;
					// e.g. bytes AB 01 format as "AB-01" and end up as "ab01".
					checkMD5Hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
				}
			}
		}

		// An empty hash means there is no file. A stale file is deleted here, so the check below
		// reports false and the caller can download the bundle again.
		if(checkMD5Hash != string.Empty && checkMD5Hash != assetBundleInfo.MD5Hash)
		{
			RemoveAssetBundle(assetBundleInfo.Name);
		}

		if(File.Exists(path))
		{
			StartCoroutine(LoadAssetBundleFirstTime(assetBundleInfo, loadAssetBundleCallBack));
		}
		else
		{
			loadAssetBundleCallBack(false, assetBundleInfo);
		}
	}

	// Downloads an asset given all the necessary information and callback. 
	public AssetBundleDownloader DownloadAssetBundle(AssetBundleDTO assetBundleInfo, AssetBundleDownloader.DownloadAssetBundleComplete downloadCompleteCallBack, bool forceDownload = false)
	{
		// With no URL it reports invalid_url and returns null; otherwise the returned downloader
		// handles the transfer.
		if(string.IsNullOrEmpty(assetBundleInfo.URL))
		{
			downloadCompleteCallBack(assetBundleInfo, "invalid_url");
			return null;
		}

		return AssetBundleDownloader.CreateAssetBundleDownloader(this, assetBundleInfo, downloadCompleteCallBack);
	}


	/// <summary>
	/// True once this descriptor has registered at least one asset name, compared with ==.
	/// </summary>
	public bool CanAssetBundleLoadedFromCache(AssetBundleDTO assetBundleDTO)
	{
		return assetsList.Any(a => a.Value == assetBundleDTO);
	}

	/**
	 * Simply boolean check to see if the asset has or has not already been loaded.
	 */
	public bool IsAssetBundleLoaded(string assetBundleName)
	{
		return assetBundleList.ContainsKey(assetBundleName);
	}
	
	/// <summary>
	/// Unload(true) also destroys objects already loaded from the bundle. assetsList keeps its
	/// entries, so a later request reloads the bundle from its file.
	/// </summary>
	public void UnloadAssetBundle(string assetBundleName)
	{
		if(assetBundleList.ContainsKey(assetBundleName))
		{
			AssetBundle item = assetBundleList[assetBundleName];
			item.Unload(true);
			assetBundleList.Remove(assetBundleName);
			bundleReferenceCounter.Remove(assetBundleName);
		}
	}

	public void UnloadAllAssetBundle(List<string> excludeList = null)
	{
		// Keys are copied first because UnloadAssetBundle removes entries from the dictionary
		// being walked.
		string [] keys = assetBundleList.Keys.ToArray();
		foreach(string key in keys)
		{
			if(excludeList == null || !excludeList.Contains(key))
			{
				UnloadAssetBundle(key);
			}
		}

		// Also clears the counts of excluded bundles, so their references start over from zero.
		bundleReferenceCounter.Clear();
	}

	/**
	 * Checks to see if the given Asset Bundle is actually on the file system.
	 */
	public bool IsAssetBundleDownloaded(string assetBundleName)
	{
		string path = GetAssetBundlePath(assetBundleName);

		return File.Exists(path);
	}

	/// <summary>
	/// Deletes the stored version entry and the file at the same path GetAssetBundlePath builds; a
	/// bundle that is already loaded stays in memory.
	/// </summary>
	public void RemoveAssetBundle(string assetBundleName)
	{
		PlayerPrefs.DeleteKey("AssetVersion_" + assetBundleName);
		
		string storagePath = Application.persistentDataPath + "/assetbundles";
		storagePath += "/" + assetBundleName + ".unity3D";
		
		File.Delete(storagePath);
	}

	/// <summary>
	/// Unloads and deletes each listed bundle, then forgets every reference count, including those
	/// of bundles not in the list.
	/// </summary>
	public void ClearAssetBundles(List<AssetBundlesInfoDTO> assetBundlesInfoList)
	{
		foreach (AssetBundlesInfoDTO bundleInfo in assetBundlesInfoList)
		{
			UnloadAssetBundle(bundleInfo.Name);
			RemoveAssetBundle(bundleInfo.Name);
		}
		
		bundleReferenceCounter.Clear();
	}

	/**
	 * This callback coroutine receives a completed asset bundle.
	 */
	public void OnRequestDidFinish(AssetBundleDTO assetBundleInfo, AssetBundle assetBundle, byte[] assetBundleData, string error, AssetBundleDownloader.DownloadAssetBundleComplete downloadAssetBundleCallback)
	{
		// Only a bundle that comes with its raw bytes is stored. The bytes are written first and
		// then hashed from the file, so the check covers what a later LoadAssetBundle will read.
		if(assetBundle != null && assetBundleData != null)
		{
			// Build the storage path using persistant data path.
			string storagePath = Application.persistentDataPath + "/assetbundles";

			if(!Directory.Exists(storagePath))
			{
				Directory.CreateDirectory(storagePath);
			}

			storagePath += "/" + assetBundleInfo.Name + ".unity3D";

			// Overwrites any earlier file for the same bundle name.
			File.WriteAllBytes(storagePath, assetBundleData);

			string checkMD5Hash = string.Empty;
			if(File.Exists(storagePath))
			{
				using(MD5 md5 = MD5.Create())
				{
					using (var stream = File.OpenRead(storagePath))
					{
						checkMD5Hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
					}
				}
			}
			// A written file whose hash differs from the expected one is deleted and the bundle is
			// unloaded, not registered; the callback runs with an md5_mismatch error.
			if(checkMD5Hash != assetBundleInfo.MD5Hash)
			{
				File.Delete(storagePath);
				assetBundle.Unload(true);
				if(downloadAssetBundleCallback != null)
				{
					downloadAssetBundleCallback(assetBundleInfo, "md5_mismatch: " + assetBundleInfo.Name);
				}
				return;
			}

			// Registers the bundle and its asset names, so LoadAsset can use it without reading
			// the file again.
			AddLoadedAssetbundle(assetBundleInfo, assetBundle);

			if(downloadAssetBundleCallback != null)
			{
				downloadAssetBundleCallback(assetBundleInfo, error);
			}
		}
		else if(downloadAssetBundleCallback != null)
		{
			// Bytes that make no bundle fail as well, without a download error.
			downloadAssetBundleCallback(assetBundleInfo, error ?? "invalid_asset_bundle");
		}
	}


    #endregion

	#region Private AssetBundle Management

	/// <summary>
	/// Reduces the loaded bundle to success or failure for the callback LoadAssetBundle passed in.
	/// </summary>
	IEnumerator LoadAssetBundleFirstTime(AssetBundleDTO assetBundleInfo, Action<bool, AssetBundleDTO> loadAssetBundleCallBack)
	{
		yield return StartCoroutine(LoadAssetBundleCache(assetBundleInfo, delegate(AssetBundle loadedAssetBundle)
		                                                 {
			if(loadedAssetBundle == null)
			{
				loadAssetBundleCallBack (false, assetBundleInfo);
				return;
			}
    		
			loadAssetBundleCallBack (true, assetBundleInfo);
		}));
	}

	IEnumerator LoadAssetBundleCache(AssetBundleDTO assetBundleInfo, Action<AssetBundle> callBack)
	{
		// Join the local path and the bundle name together.
		string localUrl = "file://" + GetAssetBundlePath(assetBundleInfo.Name);
		WWW assetBundleFile = new WWW(localUrl);
		
		yield return assetBundleFile;
		
		// Now the mobile device has the bundle saved locally.
		AssetBundle loadedAssetBundle = assetBundleFile.assetBundle;
		if(loadedAssetBundle != null)
		{
			AddLoadedAssetbundle(assetBundleInfo, loadedAssetBundle);
		}
		// Called whether or not loading succeeded.
		callBack(loadedAssetBundle);
	}

	void AddLoadedAssetbundle(AssetBundleDTO assetBundleInfo, AssetBundle assetBundle)
	{
		string bundleName = assetBundleInfo.Name;
		// Dictionary.Add throws on a duplicate key, so the bundle name must not already be loaded.
		assetBundleList.Add(bundleName, assetBundle);
    	
		// The bundle's main asset is read as the text asset holding the metadata that lists its
		// object names.
		TextAsset textAsset = assetBundle.mainAsset as TextAsset;
		AssetBundleMetaData meta = AssetBundleMetaData.ConvertTextAsset(textAsset);
		// A descriptor that registered its names before, as on a reload after unloading, adds
		// nothing again.
		if(assetsList.ContainsValue(assetBundleInfo))
		{
			return;
		}
		foreach (string key in meta.ObjectsList)
		{
			// The first bundle to claim a name keeps it; later claims only log a warning.
			if (assetsList.ContainsKey(key))
			{
				AssetBundleDTO info = assetsList[key];

				Debug.LogWarning(info.Name + " already contains " + key + ", with " + assetBundle.mainAsset.name + " trying to add it again");
			}
			else
			{
				assetsList.Add(key, assetBundleInfo);
			}
		}
	}

	public void ClearOldCache()
	{
		// Clears Unity's download cache, not the files under the assetbundles folder.
		Caching.CleanCache();
	}

	/**
	 * Helper method to get the full path to the asset bundle.
	 */
	string GetAssetBundlePath(string bundleName)
	{
		string storagePath = Application.persistentDataPath + "/assetbundles";
		// Creates the storage folder as a side effect, so the returned path can be written to.
		if(!Directory.Exists(storagePath))
		{
			Directory.CreateDirectory(storagePath);
		}
		storagePath += "/" + bundleName + ".unity3D";
		return storagePath;
	}

	#endregion

	#region private methods

	void IncreaseAssetReferenceCount(string bundleName)
	{
		// Any change restarts the half-second quiet period before the next sweep.
		unloadBundleTime = Time.time;

		if(bundleReferenceCounter.Keys.Contains(bundleName))
		{
			bundleReferenceCounter[bundleName]++;
		}
		else
		{
			bundleReferenceCounter.Add(bundleName, 1);
		}
	}

	void DecreaseAssetReferenceCount(string bundleName)
	{
		// Unknown bundles stay uncounted, but the timer still restarts. Counts may fall below zero
		// and are then unloaded just like zero.
		if(bundleReferenceCounter.Keys.Contains(bundleName))
		{
			bundleReferenceCounter[bundleName]--;
		}

		unloadBundleTime = Time.time;
	}

	IEnumerator UnloadUnusedAssets()
	{
		while(gameObject.activeSelf)
		{
			// Waits in quarter-second steps until a change is pending and half a second has passed
			// since it; e.g. a release at 10.0 s is swept at the first check after 10.5 s.
			while(unloadBundleTime < 0.1f || Time.time < unloadBundleTime + 0.5f)
			{
				yield return new WaitForSeconds(0.25f);
			}

			// Collected first because UnloadAssetBundle removes entries from
			// bundleReferenceCounter.
			List<string> unloadBundles = new List<string>();
			foreach(KeyValuePair<string, int> bundleReference in bundleReferenceCounter)
			{
				if(bundleReference.Value < 1)
				{
					unloadBundles.Add(bundleReference.Key);
				}
			}

			foreach(string bundleName in unloadBundles)
			{
				UnloadAssetBundle(bundleName);
			}

			Resources.UnloadUnusedAssets();

			// Marks nothing as pending until the next count change.
			unloadBundleTime = 0;
		}
	}

	#endregion
}
