/*
 * Holds the table of asset bundle records, keyed by bundle ID and read from the "AssetBundleInfo"
 * info document. InitializeModel fills the table, on Awake unless initializeOnAwake is turned off,
 * and GetAssetBundleInfo serves lookups to the asset bundle controller.
 */
using UnityEngine;
using System;

using System.Collections.Generic;


public class AssetBundleModel : Singleton<AssetBundleModel> {

	public bool initializeOnAwake = true;

	// key: bundle ID, value: bundle info
	private Dictionary<string, AssetBundleInfo> allBundleInfos = new Dictionary<string, AssetBundleInfo>();

	/// <summary>
	/// Returns null for an ID not in the table, which callers treat as a bundle that doesn't exist.
	/// </summary>
	public AssetBundleInfo GetAssetBundleInfo(string bundleID) {
		AssetBundleInfo result = null;
		
		if(allBundleInfos.ContainsKey(bundleID)) {
			result = allBundleInfos[bundleID];
		}
		return result;
	}

	/// <summary>
	/// Returns a new array of the IDs, so the caller may change it freely.
	/// </summary>
	public string[] GetAllAssetBundleIDs() {
		var allKeys = new string[allBundleInfos.Count];
		allBundleInfos.Keys.CopyTo(allKeys, 0);
		return allKeys;
	}
	
	protected void Awake() {
		if(initializeOnAwake) {
			InitializeModel();
		}
	}
	
	public void InitializeModel() {
		var infoDoc = InfoDocs.GetInfoDoc("AssetBundleInfo");
		for(int i = 0 ; i < infoDoc.GetRowCount() ; i++)
		{
			string bundleID;
			// A row missing any of the four cells, or failing to parse one, is logged and skipped.
			if (!infoDoc.TryGetCell<string>(i, "BundleID", out bundleID, false)) {
				Debug.LogError("Parsing failed at " + infoDoc.GetCellString(i, "BundleID"));
				continue;
			}
			
			string bundleURL;
			if (!infoDoc.TryGetCell<string>(i, "BundleURL", out bundleURL, false)) {
				Debug.LogError("bundleURL parsing failed at " + bundleID);
				continue;
			}
			
			int bundleVersion;
			if (!infoDoc.TryGetCell<int>(i, "BundleVersion", out bundleVersion, false)) {
				Debug.LogError("bundleVersion parsing failed at " + bundleID);
				continue;
			}
			
			float bundleSize;
			if (!infoDoc.TryGetCell<float>(i, "BundleSize", out bundleSize, false)) {
				Debug.LogError("bundleSize parsing failed at " + bundleID);
				continue;
			}
			
			// A later row with the same ID replaces the earlier one, and a second call adds to the
			// table without clearing it.
			allBundleInfos[bundleID] = new AssetBundleInfo(bundleID, bundleURL, bundleVersion, bundleSize);

		}
	}
}
