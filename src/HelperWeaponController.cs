/*
 * Tracks helper weapons in two saved lists of HelperID: weapons waiting to be collected and
 * weapons collected but not yet viewed. Each change is reported through a count delegate.
 * CollectAllWeapons starts one reward animation per pending entry, and each animation's callback
 * removes one matching entry and grants that weapon through HelperModel. Loading replaces both
 * lists without firing delegates, so Start broadcasts the viewed-badge count once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class HelperWeaponController : Singleton<HelperWeaponController> , ISavable<ISavableGlobal>, ISavableGlobal{
	
	public Action<int> weaponsToCollectCountChangedDelegate;
	public Action<int> newlyCollectedWeaponsChangedDelegate;

	List<HelperID> weaponsToCollect = new List<HelperID>();
	List<HelperID> newlyCollectedWeapons = new List<HelperID>();

	public void ClearNewlyCollectedWeapons() {
		newlyCollectedWeapons.Clear();
		NewlyCollectedWeaponsChanged();
	}

	public List<HelperID> GetListOfNewlyCollectedWeapons() {
		// Returns a copy, so callers can change it without touching this list.
		return new List<HelperID>(newlyCollectedWeapons);	
	}


	public bool isHelperWeaponNewlyCollected(HelperID id) {
		return newlyCollectedWeapons.Contains(id);
	}


	public void AddWeaponToNewlyCollectedWeapons(HelperID h) {
		newlyCollectedWeapons.Add(h);
		NewlyCollectedWeaponsChanged();
	}

	private void NewlyCollectedWeaponsChanged() {
		if(newlyCollectedWeaponsChangedDelegate != null) {
			newlyCollectedWeaponsChangedDelegate(newlyCollectedWeapons.Count);
		}
	}

	void Start() {
		// Sends the loaded count once so listeners such as the helper tab badge match the saved
		// state.
		NewlyCollectedWeaponsChanged();
	}

	void Update() {
	}


	public void SaveToSaveDict( SaveDict<ISavableGlobal> saveDict ) {
		saveDict["weaponsToCollect"] = weaponsToCollect;	
		saveDict["newlyCollectedWeapons"] = newlyCollectedWeapons;	
	}

	public void LoadFromSaveDict( SaveDict<ISavableGlobal> saveDict ) {
		// Missing keys load as empty lists.
		weaponsToCollect = saveDict.GetValueOrDefault("weaponsToCollect",new List<HelperID>());	
		newlyCollectedWeapons = saveDict.GetValueOrDefault("newlyCollectedWeapons",new List<HelperID>());	
	}

	public void TestGetWeaponFromServer() {
		// Duplicate IDs are allowed; each entry is collected separately.
		AddHelperToHelperWeaponsToCollect(HelperID.H01);
		AddHelperToHelperWeaponsToCollect(HelperID.H02);
		AddHelperToHelperWeaponsToCollect(HelperID.H03);
		AddHelperToHelperWeaponsToCollect(HelperID.H01);
	}

	public void AddHelperToHelperWeaponsToCollect(HelperID id) {
		//old versions may not have this initiated yet
		if(weaponsToCollect == null) {
			weaponsToCollect = new List<HelperID>();
		}
		weaponsToCollect.Add(id);	
		if(weaponsToCollectCountChangedDelegate != null) {
		weaponsToCollectCountChangedDelegate(weaponsToCollect.Count);
		}
	}

	public void TestPrintAllWeaponCounts() {
		string str="";
		List<HelperInfo> infos = Singleton<HelperModel>.instance.GetAllHelperInfos();
		for(int i=0;i< infos.Count;++i) {
			if(infos[i].GetWeaponLevel() > 0) {
				str += infos[i].ID +":"+infos[i].GetWeaponLevel()+",";
			}
		}
		GHDebug.LogError("all weapon levels: "+str);
	}

	public int GetWeaponsToCollectCount() {
		if(weaponsToCollect == null) {
			return 0;	
		} else {
			return weaponsToCollect.Count;	
		}
	}

	public void CollectAllWeapons() {
		for(int i=0;i< weaponsToCollect.Count;++i) {
			// A fresh local each iteration gives every lambda its own ID instead of sharing the
			// loop index.
			HelperID toCollect=weaponsToCollect[i];
			Action call = ()=>{CollectWeapon(toCollect);};

			RewardAnimationController.instance.DoRewardAnimation(RewardAnimationType.HelperWeapon,
				LocalizationModel.GetLocalizedString("HELPER_MASTERY_"+weaponsToCollect[i]),
				weaponsToCollect[i].ToString(),
				call, 2);
		}	
	}

	/// <summary>
	/// Removes only the first matching entry. Example: with [H01, H02, H01], collecting H01 leaves
	/// [H02, H01]. It then grants the weapon and reports the new count.
	/// </summary>
	private void CollectWeapon(HelperID h) {
		if(weaponsToCollect.Count < 1) {
			GHDebug.LogError("No more weapons to collect!");
			return;
		}

		for(int i=0;i<weaponsToCollect.Count;++i) {
			if(weaponsToCollect[i] == h) {
				weaponsToCollect.RemoveAt(i);
				Singleton<HelperModel>.instance.AddHelperWeapon(h);
				if(weaponsToCollectCountChangedDelegate != null) {
					weaponsToCollectCountChangedDelegate(weaponsToCollect.Count);
				}

				return;
			}
		}
		GHDebug.LogError("Helper Weapon "+h+" is not it weaponsToCollect!");
	}
}
