using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class DelayLoadedItem
{
	public GameObject gameObject;
	public float weight;
}

public class LoadingController : Singleton<LoadingController>
{
	public DelayLoadedItem[] allDelayLoadedItems;

	void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += () =>
		{
			LoadingScene loadingScene = FindObjectOfType<LoadingScene>();

			if (loadingScene != null)
			{
				loadingScene.Invoke("DestroyLoadingScene", 0.1f);
			}
		};
	}

	public void StartLoad(Action onLoadComplete = null)
	{
		StartCoroutine("DelayLoad", onLoadComplete);
	}

	IEnumerator DelayLoad(Action onLoadComplete = null)
	{
		LoadItem loadItem = null;

		// Add total load weight as num of frames
		float totalWeight = 0;
		float loadedWeight = 0;

		// Iterate through all items and disable the gameObjects and count the total weight 
		for (int i = 0; i < allDelayLoadedItems.Length; ++i)
		{
			DelayLoadedItem item = allDelayLoadedItems[i];

			if (item != null && item.gameObject != null)
			{
				item.gameObject.SetActive(false);
				totalWeight += item.weight;
			}
		}

		LoadingScene loadingScene = FindObjectOfType<LoadingScene>();
		if (loadingScene != null)
		{
			loadItem = loadingScene.AddLoadItem(totalWeight);

			// Adds a tiny item already at full progress.
			LoadItem dummy = loadingScene.AddLoadItem(0.01f);
			dummy.UpdateProgress(1f);
		}

		// Wait until the start of next frame
		if (allDelayLoadedItems.Length > 0)
			yield return null;

		// Enable the items and wait for next frame
		for (int i = 0; i < allDelayLoadedItems.Length; ++i)
		{
			DelayLoadedItem item = allDelayLoadedItems[i];

			if (item != null && item.gameObject != null)
			{
				item.gameObject.SetActive(true);

				loadedWeight += item.weight;
				if (loadItem != null)
				{
					// The bar climbs by each item's share of the weight; with weights 3 and 1 it
					// goes 0.75 then 1. With every weight 0 it is full at once.
					loadItem.UpdateProgress(totalWeight > 0 ? loadedWeight / totalWeight : 1f);
				}

				// One object is turned on per frame, so their Awake and Start costs fall on
				// separate frames.
				yield return null;
			}
		}

		// Emptied so a second StartLoad neither hides nor counts these objects again.
		allDelayLoadedItems = new DelayLoadedItem[0];

		if (onLoadComplete != null)
			onLoadComplete();

		yield return null;
	}
}
