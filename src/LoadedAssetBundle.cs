using UnityEngine;

/// <summary>
/// A loaded asset bundle and the number of users holding it.
/// </summary>
public class LoadedAssetBundle
{
	public string bundleID;
	public AssetBundle assetBundle;
	public int refCount;

	public LoadedAssetBundle(string bundleID, AssetBundle assetBundle)
	{
		this.bundleID = bundleID;
		this.assetBundle = assetBundle;
		refCount = 1;
	}

	public void Ref()
	{
		refCount++;
	}

	public void Unref()
	{
		refCount--;
	}
}
