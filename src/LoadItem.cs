/*
 * Holds one weighted share of the loading bar and has LoadingScene redraw the bar on each update.
 */
using UnityEngine;

public class LoadItem
{
	public float totalWeight;
	public float currentProgress;

	public LoadItem(float totalWeight)
	{
		this.totalWeight = totalWeight;
		this.currentProgress = 0;
	}

	public void UpdateProgress(float newProgress)
	{
		currentProgress = newProgress;
		Singleton<LoadingScene>.instance.UpdateLoadingBar();
	}
}
