/*
 * Boots the app from a loading scene. After a bundle-identifier check it clears cached info docs
 * when the version changes, refreshes them, caches each asset bundle not yet cached, and then
 * loads PlayScene asynchronously. A weighted loading bar on loadingBarFill combines LoadItem
 * entries into one scale. Download callbacks share a set of pending IDs, and the callback that
 * empties it decides whether to load the scene or test connectivity.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class LoadingScene : Singleton<LoadingScene>
{
	public GameObject loadingBarFill;

	void Awake()
	{
		// A failed check stops here, so no update, download or scene load starts and the object is
		// not kept across scenes.
		if (!CheckIdentifier())
			return;

		// Delete all caches after it's updated to new version
		string lastVersion = PlayerPrefs.GetString("last_version");
        // A stored version that differs from GameModel.appVersion wipes the info-doc files before
        // InfoDocsUpdater fetches them again below.
        if (lastVersion != GameModel.appVersion)
        {
            InfoDocsUpdater.ClearFiles();
        }
		PlayerPrefs.SetString("last_version", GameModel.appVersion);
        PlayerPrefs.Save();

		// InfoDocs is required for loading app versions for bundles
		ServerAPI.Init ("no_ad_id", "", "");
		InfoDocsUpdater.Run(()=> {
			// UpdateAssetBundles runs only from this callback, after InfoDocsUpdater finishes.
			UpdateAssetBundles();
		});

		GameController.ResizeCameras();
		ResetLoadingBar();
		DontDestroyOnLoad(gameObject);
	}

	private void UpdateAssetBundles()
	{
		Singleton<AssetBundleModel>.instance.InitializeModel();

		// Download all bundle that doesn't match the latest version
		bool allBundledUpdated = true;
		HashSet<string> outdatedBundleID = new HashSet<string>();
		string[] allBundleIds = Singleton<AssetBundleModel>.instance.GetAllAssetBundleIDs();
		foreach (string bundleID in allBundleIds)
		{
			// Only bundles that AssetBundleController reports as uncached are collected; if there
			// are none, the scene loads at once.
			if (!AssetBundleController.isCached(bundleID))
			{
				outdatedBundleID.Add(bundleID);
			}
		}

		if (outdatedBundleID.Count > 0)
		{
			// Async downloading
			foreach (string thisBundleID in new HashSet<string>(outdatedBundleID))
			{
				// The loop walks a copy of the set because each completion callback removes its ID
				// from outdatedBundleID. The bundle size becomes the LoadItem's weight on the bar.
				float weight = Singleton<AssetBundleModel>.instance.GetAssetBundleInfo(thisBundleID).bundleSize;
				LoadItem thisLoadItem = AddLoadItem(weight);
				Singleton<AssetBundleController>.instance.DownloadAssetBundle(thisBundleID, 
					(AssetBundle result)=> {
					if (result)
					{
						// Unload it, we just want to cache
						Singleton<AssetBundleController>.instance.UnloadBundle(thisBundleID, true);
					}
					else
					{
						// allBundledUpdated is captured by every callback, so one failed download
						// marks the whole batch as failed.
						allBundledUpdated = false;
					}
					outdatedBundleID.Remove(thisBundleID);
					// Only the callback that empties the set continues, so the outcome is judged
					// once, after every download has reported.
					if (outdatedBundleID.Count <= 0)
					{
						if (allBundledUpdated)
						{
							// This is invoked by name, so the string must match LoadPlayScene.
							Invoke("LoadPlayScene", 0.1f);
						}
						else
						{
							// Check if it's because of internet connection
							CheckInternet((bool isConnected)=> {
								// isConnected is true only when ServerTime succeeded within 3 s;
								// either way only a log is written and no scene loads.
								if (isConnected)
								{
									Debug.LogError("Failed to update all bundles");
								}
								else
								{
									Debug.LogError("No internet. Unable to download bundles");
								}
							});
						}
					}
				}, 
				(float progress)=> {
					thisLoadItem.UpdateProgress(progress);
				});
			}

			return;
		}

		// All up to date
		LoadPlayScene();
	}

	public void LoadPlayScene()
	{
		StartCoroutine("LoadRoutine");
	}

	private System.Collections.IEnumerator LoadRoutine()
	{
		// Replaces the bundle LoadItems so the bar restarts from zero for the scene load.
		ResetLoadingBar();

		AsyncOperation loadOp = SceneManager.LoadSceneAsync("PlayScene");
		while(!loadOp.isDone)
		{
			// Scene loading fills at most half the bar; for example, loadOp.progress 0.9 gives a
			// scale of 0.45.
			currentProgress = 0.5f * loadOp.progress;
			loadingBarFill.transform.localScale = new Vector3(currentProgress, 1, 1);
			yield return null;
        }

        progressOffset = 0.5f;
	}

	private List<LoadItem> allLoadItems;
	private float currentProgress;
	private float progressOffset; // The progress exist before you resetted the load items

	public LoadItem AddLoadItem(float weight)
	{
		LoadItem newLoadItem = new LoadItem(weight);
		allLoadItems.Add(newLoadItem);
		UpdateLoadingBar();
		return newLoadItem;
	}

	public void UpdateLoadingBar()
	{
		// Cancelling first merges calls made in quick succession, such as one per bundle added,
		// into one recompute 0.01 s later.
		CancelInvoke("DoUpdateLoadingBar");
		Invoke("DoUpdateLoadingBar", 0.01f);
	}

	public void ResetLoadingBar()
	{
        allLoadItems = new List<LoadItem>();
		currentProgress = 0;
		progressOffset = 0;
		DoUpdateLoadingBar();
	}

	private void DoUpdateLoadingBar()
	{
		float totalWeight = 0;
		float loadedSize = 0;
		for (int i = 0; i < allLoadItems.Count; i++)
		{
			if (allLoadItems[i] != null)
			{
				LoadItem thisLoadItem = allLoadItems[i];
				loadedSize += thisLoadItem.currentProgress * thisLoadItem.totalWeight;
				totalWeight += thisLoadItem.totalWeight;
			}
		}

		// The weighted average is mapped onto the part of the bar above progressOffset. With
		// weights 10 and 30 at progress 1 and 0.5, (10 + 15) / 40 = 0.625 at offset 0, or 0.8125
		// at offset 0.5. With no weight at all, the result is 0.
		float thisProgress = (totalWeight <= 0 ? 0 : progressOffset + (1f - progressOffset) * (loadedSize / totalWeight));
			
		// The bar never moves backwards until ResetLoadingBar sets currentProgress to 0.
		currentProgress = Mathf.Max(currentProgress, thisProgress);
		loadingBarFill.transform.localScale = new Vector3(currentProgress, 1, 1);
	}

	private void CheckInternet(Action<bool> callback)
	{
		float maxTime = 3f;
		float startTime = Time.time;
		ServerAPI.ServerTime(delegate(ServerResponse response)
		{
			// A success that arrives after more than 3 s of game time still counts as no
			// connection.
			bool result = (response.IsSuccess && (Time.time - startTime <= maxTime));
			if (callback != null)
			{
				callback(result);
			}
		});
	}

	private bool CheckIdentifier()
	{
		if (!GHPlugin.GetAndroidBundleIdentifier().Equals(GameModel.bundleIdentifier))
		{
			GHPlugin.ShowNativeDialog("Error", "Sorry, this version is not valid. Please go to the Play Store to download the game.", "OK", true);
			return false;
		}
		return true;
	}

	public void DestroyLoadingScene()
	{
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();
	}
}
