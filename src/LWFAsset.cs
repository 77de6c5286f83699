/*
 * Loads the asset at assetPath and hands it to the callback. With no bundle name it loads
 * synchronously from Resources; otherwise AssetBundleController loads it from the named bundle.
 */
using UnityEngine;
using System;

[Serializable]
public class LWFAsset
{
	public string assetPath = string.Empty;
	public string assetBundleName = string.Empty;

	public void LoadAsset<T>(Action<T> callback)
	{
		// Load from resounres if AssetBundle name is not provided
		if (string.IsNullOrEmpty(assetBundleName))
		{
			T returnObject = default(T);

			// The path must contain GHConst.RESOURCES and a dot, or LastIndexOf gives -1 and
			// Substring or Remove throws. The marker, everything before it and the extension are
			// stripped.
			string resoucePath = assetPath.Substring(assetPath.LastIndexOf(GHConst.RESOURCES));
			resoucePath = resoucePath.Replace(GHConst.RESOURCES, string.Empty);
			resoucePath = resoucePath.Remove(resoucePath.LastIndexOf('.'));

			object assetObject = Resources.Load(resoucePath);
			if (assetObject != null)
			{
				returnObject = (T)assetObject;
			}

			if (callback != null)
			{
				callback(returnObject);
			}
		}
		else
		{
			AssetBundleController.instance.LoadAssetFromBundle(assetBundleName, assetPath, (T result) =>
			{
				if (callback != null)
				{
					callback(result);
				}
			});
		}
	}
}
