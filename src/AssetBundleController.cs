/*
 * Loads Unity asset bundles by ID and shares each loaded bundle among callers through a reference
 * count. Callers go through DownloadAssetBundle, which either hands back a bundle that is already
 * loaded or starts a coroutine that downloads the bundle or reads it from the Unity cache.
 * Requests for an ID that is still downloading join that one operation, and all of them receive
 * its result. UnloadBundle releases a reference and, once none remain, removes the bundle at once
 * or after a delay. Bundle URLs and versions come from the AssetBundleModel singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleController : Singleton<AssetBundleController> {
	public const bool simulateAssetBundle = true;
	public const bool useLocalAssetBundle = false;

	/// <summary>
	/// Bundles that finished loading, keyed by bundle ID; an entry exists only after a successful
	/// download and is removed by RemoveBundle.
	/// </summary>
	private Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
	/// <summary>
	/// Downloads in progress, keyed by bundle ID, collecting the extra requests and callbacks that
	/// arrive before the download ends.
	/// </summary>
	private Dictionary<string, LoadingOperation> loadingOperations = new Dictionary<string, LoadingOperation>();
	/// <summary>
	/// Pending delayed unloads per bundle ID, kept so that a newer unload request or a forced
	/// unload can stop the older timer.
	/// </summary>
	private Dictionary<string, Coroutine> unloadingOperations = new Dictionary<string, Coroutine>();

	public static string platform = "android";

	public static bool isCached(string bundleID)
	{
		AssetBundleInfo assetBundleInfo = Singleton<AssetBundleModel>.instance.GetAssetBundleInfo(bundleID);
		if(assetBundleInfo != null)
		{
			// The URL must be built the same way as in DownloadOrLoadBundleFromCache, or this
			// check looks up a different cache entry than the one the download stored.
			var url = GHConst.ASSET_BUNDLE_ROOT_URL + assetBundleInfo.bundleURL + "." + platform;
			return Caching.IsVersionCached(url, assetBundleInfo.bundleVersion);
		}
		return false;
	}
    public static bool IsBundled(string bundleID)
    {
        return Singleton<AssetBundleModel>.instance.GetAssetBundleInfo(bundleID) != null;
    }
	public static void ClearCache()
	{
		Caching.CleanCache();
	}

	// Asynchronous version of UnityEngine.AssetBundle.LoadAsset with Coroutine.
	// The callback receives null if asset bundle or the asset failed to load.
	public void LoadAssetFromBundle<T>(string bundleID, string prefabName, System.Action<T> callback) 
	{
		DownloadAssetBundle(
			bundleID, 
			(AssetBundle assetBundle)=>{
			T asset = default(T);
			if(assetBundle != null)
			{
				var assetBundleObject = assetBundle.LoadAsset(prefabName, typeof(T));
				if(assetBundleObject != null)
					asset = (T)(object)assetBundleObject;
				
				// Releases the reference taken by DownloadAssetBundle once the asset is extracted,
				// so the bundle is freed when no other caller holds it.
				UnloadBundle(bundleID, false);
			}
			
			
			if(callback != null)
				callback(asset);
		});

	}

	// asynchronous version of downloading/loading the asset bundle 
	//if the bundle is not cached in unity caching system.
	public void DownloadAssetBundle(string bundleID, System.Action<AssetBundle> callback, System.Action<float> progress = null) {
		if (loadedAssetBundles.ContainsKey(bundleID)) {
			// Each caller that receives the bundle counts as one reference and is expected to call
			// UnloadBundle once.
			loadedAssetBundles[bundleID].Ref();
			if (callback != null)
				callback(loadedAssetBundles[bundleID].assetBundle);
			return;
		}
		
		StartCoroutine(DownloadOrLoadBundleFromCache(bundleID, callback, progress));
	}

	public void UnloadBundle(string bundleID, bool forceUnload = false) {
		if (loadedAssetBundles.ContainsKey(bundleID)) {
			var lab = loadedAssetBundles[bundleID];
			lab.Unref();

			if(forceUnload)
			{
				// A delayed unload still pending would later remove a newer load of the same ID.
				if(unloadingOperations.ContainsKey(bundleID))
					StopCoroutine(unloadingOperations[bundleID]);
				// A forced unload removes the bundle even if other callers still hold references.
				RemoveBundle(lab);
			}
			else
			{
				// With no references left, the bundle is kept for ASSET_BUNDLE_ALIVE_TIME seconds
				// so that a quick reload reuses it; a zero or negative time removes it now.
				if (lab.refCount <= 0) {
					var delayUnloadTime = GHConst.ASSET_BUNDLE_ALIVE_TIME;
					if(delayUnloadTime > 0) {
						if(unloadingOperations.ContainsKey(bundleID)) {
							StopCoroutine(unloadingOperations[bundleID]);
						}
						unloadingOperations[bundleID] = StartCoroutine(DelayUnloadBundle(lab, delayUnloadTime));
					} else {
						RemoveBundle(lab);
					}
				}
			}
		}
	}

	private IEnumerator DelayUnloadBundle(LoadedAssetBundle loadedAssetBundle, float time) {
		yield return new WaitForSeconds(time);
		// A request that arrived during the wait raised refCount again, and in that case the
		// bundle stays.
		if(loadedAssetBundle.refCount <= 0) {
			RemoveBundle(loadedAssetBundle);
		}
	}

	private void RemoveBundle(LoadedAssetBundle loadedAssetBundle) {
		// Unload(false) frees the bundle data but leaves assets already loaded from it alive.
		loadedAssetBundle.assetBundle.Unload(false);
		loadedAssetBundles.Remove(loadedAssetBundle.bundleID);
	}
	
	private IEnumerator DownloadOrLoadBundleFromCache(string bundleID, System.Action<AssetBundle> callback, System.Action<float> progress = null) {
		// if same assetbundle is being loaded
		if (loadingOperations.ContainsKey(bundleID)) {
			// A second request for an ID still downloading only adds its callback and one to the
			// count; it starts no download of its own and gets no progress reports.
			loadingOperations[bundleID].count++;
			loadingOperations[bundleID].callback += callback;
			yield break;
		}

		AssetBundleInfo bundleInfo = Singleton<AssetBundleModel>.instance.GetAssetBundleInfo(bundleID);

		if(bundleInfo == null)
		{
			// Unknown IDs fail at once with a null callback and never enter loadingOperations.
			Debug.LogError(bundleID + " does not exist");

			if(callback != null)
				callback(null);
			yield break;
		}
		
		var url = GHConst.ASSET_BUNDLE_ROOT_URL + bundleInfo.bundleURL + "." + platform ;

		WWW www = WWW.LoadFromCacheOrDownload(url, bundleInfo.bundleVersion);

		// Registered before the first yield, so any request made during the download finds it.
		loadingOperations[bundleID] = new LoadingOperation(callback);
		while(!www.isDone) {
			yield return null;
			if(progress != null)
				progress(www.progress);
		}

		AssetBundle assetBundle = null;
		if(www.error == null) {
			assetBundle = www.assetBundle;
			loadedAssetBundles[bundleID] = new LoadedAssetBundle(bundleID, assetBundle);
			// Every request that joined this download receives the bundle, so the reference count
			// starts at the number of joined requests. On error the bundle is not recorded and
			// every callback receives null.
			loadedAssetBundles[bundleID].refCount = loadingOperations[bundleID].count;
		}

		// release resource
		www.Dispose();
		
		// invoke callback
		if (loadingOperations[bundleID].callback != null)
			loadingOperations[bundleID].callback(assetBundle);
			
		// remove the loading assetbundle
		loadingOperations.Remove(bundleID);

	}

	void OnDestroy() {
		foreach(var bundle in loadedAssetBundles.Values) {
			bundle.assetBundle.Unload(false);
		}
	}


}

public class AssetBundleInfo {
	public string bundleID;
	public string bundleURL;
	public int bundleVersion;
	public float bundleSize;

	public AssetBundleInfo() {
	}

	public AssetBundleInfo(string bundleID, string bundleURL, int bundleVersion, float bundleSize) {
		this.bundleID = bundleID;
		this.bundleURL = bundleURL;
		this.bundleVersion = bundleVersion;
		this.bundleSize = bundleSize;
	}
}
