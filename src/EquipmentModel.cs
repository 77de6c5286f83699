/*
 * Keeps the player's equipment state in three collections: a catalogue of equipment definitions
 * read from the "EquipmentInfo" info doc, the backpack list of owned items, and the list of
 * unlocked look IDs. The backpack and look list are filled from a local save dictionary through
 * LoadFromSaveDict, or from server data through LoadFromServer. SyncToServer compares server
 * counters with local values and refetches when they differ, and the refetched backpack goes
 * through LoadFromServer. Equipping pushes a bonus into BonusModel under the source string
 * "Equipment.<category>", so removing a bonus needs only the category. UpdatedBackpack,
 * UpdatedLook and EquipmentModifierChangedDelegate tell listeners about changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Random = UnityEngine.Random;

public class EquipmentModel : Singleton<EquipmentModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave {
    /// <summary>
    /// Catalogue with one entry per valid info doc row, keyed by EquipmentID; GetAllLooksIn indexes
    /// it directly, so every look ID must have an entry here.
    /// </summary>
    private Dictionary<EquipmentID, EquipmentInfo> allEquipmentInfo;
    /// <summary>
    /// AddToLookList skips IDs already present, but both server load paths copy the received list
    /// entry by entry without that check.
    /// </summary>
    private List<EquipmentID> allLookIDs;
    /// <summary>
    /// Owned items in display order. GetRemoveAbleList re-sorts this list and ReverseBackpack
    /// reverses it, so indices from GetBackpackIndex or GetEquippedBackpackIndex only hold until
    /// the next reorder or removal.
    /// </summary>
    private List<EquipmentInfo> backpackEquipment;

    /// <summary>
    /// Drop stages at or below this value are not counted by GetUncollectedEquipments; that method
    /// can also raise this value as a side effect.
    /// </summary>
    public int lastMaxStage;
    /// <summary>
    /// Set only in GameLoadedHandler as a snapshot of allLookIDs.Count; later unlocks in this class
    /// do not update it.
    /// </summary>
    public int numLooks;
    public System.Action EquipmentModifierChangedDelegate;
    public System.Action<EquipmentAction, EquipmentInfo> UpdatedBackpack;
    public System.Action<EquipmentCategory, EquipmentID> UpdatedLook;

    /// <summary>
    /// The collections must exist before ParseEquipmentInfo runs, because it writes into
    /// allEquipmentInfo straight away.
    /// </summary>
    private void Awake() {
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        allEquipmentInfo = new Dictionary<EquipmentID, EquipmentInfo>(GHComparers.EquipmentIDComparer);
        allLookIDs = new List<EquipmentID>();
        backpackEquipment = new List<EquipmentInfo>();
        ParseEquipmentInfo();
    }

    /// <summary>
    /// Adds the number of items still flagged isNew to the equipment tab badge, then fires
    /// UpdatedBackpack with Init and a null item so listeners can rebuild from the whole backpack.
    /// </summary>
    private void GameLoadedHandler() {
        //count how many we have, not how many total we have gotten
        List<EquipmentInfo> allEquipment = GetBackpackEquipment();
        int equipmentCount = 0;
        for (int i = 0; i < allEquipment.Count; i++) {
            if (allEquipment[i].isNew) {
                equipmentCount++;
            }
        }
        Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabEquipment, equipmentCount);
        if (UpdatedBackpack != null) UpdatedBackpack(EquipmentAction.Init, null);

        // Captures the look count once the game has loaded.
        numLooks = allLookIDs.Count;
    }

    /// <summary>
    /// Subscribed in Awake but empty, so a prestige leaves this model's collections and
    /// lastMaxStage as they are.
    /// </summary>
    private void PrestigeHandler() {
    }

    private void ParseEquipmentInfo() {
        //fills out lookups for equipmentInfo
        InfoDoc infoDoc = InfoDocs.GetInfoDoc("EquipmentInfo");
        // A missing info doc leaves the catalogue empty without any error being logged.
        if (infoDoc != null) {
            for (int row = 0; row < infoDoc.GetRowCount(); row++) {
                EquipmentCategory keyCategory = EquipmentCategory.None;
                // A row is skipped entirely as soon as any one of its six cells fails to read.
                if (!infoDoc.TryGetCell<EquipmentCategory>(row, "EquipmentCategory", out keyCategory, false)) {
                    continue;
                }

                EquipmentID equipmentID = EquipmentID.None;
                if (!infoDoc.TryGetCell<EquipmentID>(row, "EquipmentID", out equipmentID, false)) {
                    continue;
                }

                BonusType bonusType = BonusType.None;
                if (!infoDoc.TryGetCell<BonusType>(row, "BonusType", out bonusType, false)) {
                    continue;
                }

                float attributeBaseAmount = 0;
                if (!infoDoc.TryGetCell<float>(row, "AttributeBaseAmount", out attributeBaseAmount, false)) {
                    continue;
                }

                float attributeBaseInc = 0;
                if (!infoDoc.TryGetCell<float>(row, "AttributeBaseInc", out attributeBaseInc, false)) {
                    continue;
                }
                // The default of 1 is overwritten by TryGetCell. The clamp below turns values such
                // as 0 or -2 into 1, which keeps RarityModifier from seeing values below 1.
                int rarity = 1;
                if (!infoDoc.TryGetCell<int>(row, "Rarity", out rarity, false)) {
                    continue;
                }
                if (rarity < 1) {
                    rarity = 1;
                }

                EquipmentInfo rowEquipmentInfo = new EquipmentInfo(keyCategory, equipmentID, bonusType, attributeBaseAmount, attributeBaseInc, rarity);

                // On a duplicate ID the first row wins and later rows are only logged.
                if (allEquipmentInfo.ContainsKey(equipmentID)) {
                    Debug.LogError("Duplicate Equipment Info: " + equipmentID);
                } else {
                    allEquipmentInfo.Add(equipmentID, rowEquipmentInfo);
                }
            }
        }
    }

    /// <summary>
    /// Backpack items are keyed by uniqueID as a string, so two items sharing a uniqueID would
    /// leave only the later one in the save.
    /// </summary>
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
        //allEquipment
        Dictionary<string, Dictionary<string, object>> allEquipmentSaveDict = new Dictionary<string, Dictionary<string, object>>();
        for (int i = 0; i < backpackEquipment.Count; i++) {
            allEquipmentSaveDict[backpackEquipment[i].uniqueID.ToString()] = backpackEquipment[i].GetSaveDict();
        }
        saveDict["allEquipment"] = allEquipmentSaveDict;

        //allLookIDs
        HashSet<EquipmentID> equipmentIDSet = new HashSet<EquipmentID>();
        // Copying into a HashSet drops any duplicate look IDs before saving.
        foreach (EquipmentID equipmentID in allLookIDs) {
            equipmentIDSet.Add(equipmentID);
        }
        saveDict["allLookIDs"] = equipmentIDSet;

        //last max stage
        saveDict["lastMaxStage"] = lastMaxStage;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
        //clear
        ClearAll();

        //allEquipment
        if (saveDict.ContainsKey("allEquipment")) {
            // The string keys are not used; each value dictionary rebuilds one EquipmentInfo
            // through LoadSaveDict.
            Dictionary<string, Dictionary<string, object>> allEquipmentSaveDict = saveDict.GetValueOrDefault<Dictionary<string, Dictionary<string, object>>>("allEquipment", null);
            foreach (KeyValuePair<string, Dictionary<string, object>> kvp in allEquipmentSaveDict) {
                EquipmentInfo tempEquipment = new EquipmentInfo();
                tempEquipment.LoadSaveDict(kvp.Value);
                AddToBackpack(tempEquipment);
                // BonusModel is not part of this save, so each loaded item flagged as equipped
                // pushes its bonus again.
                if (tempEquipment.equipped) {
                    Singleton<EquipmentModel>.instance.ApplyEquipmentBonus(tempEquipment, true);
                }
            }
        }

        //allLookIDs
        if (saveDict.ContainsKey("allLookIDs")) {
            HashSet<EquipmentID> equipmentIDSet = saveDict.GetValueOrDefault<HashSet<EquipmentID>>("allLookIDs", null);
            foreach (EquipmentID equipmentID in equipmentIDSet) {
                allLookIDs.Add(equipmentID);
            }
        }

        // A missing key resets lastMaxStage to 0.
        lastMaxStage = saveDict.GetValueOrDefault<int>("lastMaxStage", 0);
    }

    #region IServerSave
    /// <summary>
    /// Stores the allLookIDs list object itself, not a copy, so later edits to allLookIDs also show
    /// through saveDict. Backpack items are not written here.
    /// </summary>
    public void SaveToServer(Dictionary<string, object> saveDict) {
        saveDict["allLookIDs"] = allLookIDs;
        saveDict["lastMaxStage"] = lastMaxStage;
    }

    //This is called when needing to initialize or refresh from server data.
    public void LoadFromServer(Dictionary<string, object> saveDict) {
        // An exception in any section logs its stack trace and skips every later section,
        // including the UpdatedBackpack notification.
        try {
            if (saveDict.ContainsKey("allLookIDs")) {
                // When the key is present, the look list is replaced outright. Each entry is
                // turned into text and parsed back into an EquipmentID.
                allLookIDs.Clear();
                List<object> allLookIDsObjects = GHTool.GetValueOrEmpty<List<object>>("allLookIDs", saveDict);
                for (int i = 0; i < allLookIDsObjects.Count; i++) {
                    EquipmentID equipmentID = GHTool.GetEnum<EquipmentID>(allLookIDsObjects[i].ToString());
                    allLookIDs.Add(equipmentID);
                }
            }

            if (saveDict.ContainsKey("equipment_list")) {
                // The equipped and locked items are captured before the backpack is cleared, so
                // their flags can be carried over to the rebuilt items. All five category bonuses
                // are then removed.
                List<EquipmentInfo> equippedEquipment = GetEquippedInfos();
                List<EquipmentInfo> lockedEquipment = GetLockedInfos();
                backpackEquipment.Clear();
                RemoveAllEquipmentBonus();
                List<object> equipmentList = GHTool.GetValueOrEmpty<List<object>>("equipment_list", saveDict);
                for (int i = 0; i < equipmentList.Count; i++) {
                    Dictionary<string, object> itemDict = (equipmentList[i] as Dictionary<string, object>);
                    if (itemDict != null) {
                        // Missing fields fall back to WeaponDefault, level 0 and slot 0.
                        // RemoveFromBackpack(List<int>) looks up these slot numbers as uniqueIDs.
                        EquipmentID equipmentID = GHTool.GetValueOrDefault<EquipmentID>("equipment_id", itemDict, EquipmentID.WeaponDefault);
                        int level = GHTool.GetValueOrDefault<int>("level", itemDict, 0);
                        int slot = GHTool.GetValueOrDefault<int>("slot", itemDict, 0);
                        EquipmentInfo tempInfo = new EquipmentInfo(equipmentID, slot, level, equipmentID);
                        // Items that come from the server are marked as seen, so GameLoadedHandler
                        // and IsNewIn do not count them as new.
                        tempInfo.MarkAsSeen();
                        //now determine if we should be equipped
                        for (int j = 0; j < equippedEquipment.Count; j++) {
                            if (equippedEquipment[j].equipmentID == equipmentID && equippedEquipment[j].level == level) {
                                tempInfo.Equip(true);
                                equippedEquipment.RemoveAt(j);
                                break;
                            }
                        }
                        // Uses the same one-to-one matching as above; ToggleLock flips the lock
                        // state of the fresh item.
                        for (int j = 0; j < lockedEquipment.Count; j++) {
                            if (lockedEquipment[j].equipmentID == equipmentID && lockedEquipment[j].level == level) {
                                tempInfo.ToggleLock();
                                lockedEquipment.RemoveAt(j);
                                break;
                            }
                        }
                        AddToBackpack(tempInfo);
                        // Every item received from the server also unlocks its own look.
                        AddToLookList(equipmentID);
                    }
                }
            }

            if (saveDict.ContainsKey("lastMaxStage")) {
                int maxStage = GHTool.GetValueOrDefault<int>("lastMaxStage", saveDict, 0);
                // Here lastMaxStage can only rise: a local 40 against a server 35 stays 40.
                // SyncToServer, by contrast, takes the server value either way.
                if (maxStage > lastMaxStage) {
                    lastMaxStage = maxStage;
                }
            }

            if (UpdatedBackpack != null) UpdatedBackpack(EquipmentAction.Init, null);
        } catch (System.Exception ex) {
            Debug.LogError(ex.StackTrace);
        }
    }

    /// <summary>
    /// Compares four server counters with local state and corrects only the ones that differ. The
    /// backpack is checked through its level sum: for example, local levels 3, 5 and 0 sum to 8, so
    /// a server sum of 9 triggers a full EquipmentList refetch.
    /// </summary>
    public void SyncToServer(Dictionary<string, object> data) {
        if (data.ContainsKey("equipment_sync_sum")) {
            int serverLevelSum = GHTool.GetValueOrDefault<int>("equipment_sync_sum", data, 0);
            if (serverLevelSum != GetEquipmentLevelSum()) {
                // On success the response data goes through LoadFromServer; on failure nothing
                // changes.
                ServerAPI.EquipmentList((ServerResponse result) => {
                    if (result.IsSuccess) {
                        LoadFromServer(result.GetData());
                    }
                });
            }
        }
        if (data.ContainsKey("player_look_count")) {
            int serverLookCount = GHTool.GetValueOrDefault<int>("player_look_count", data, 0);
            // Only the counts are compared. A mismatch replaces the look list with the server's
            // list and fires no UpdatedLook.
            if (serverLookCount != Singleton<EquipmentModel>.instance.allLookIDs.Count) {
                ServerAPI.EquipmentLookList((ServerResponse result) => {
                    if (result.IsSuccess) {
                        if (result.ContainsKey("equipment_look_list")) {
                            List<object> lookList = result.GetList("equipment_look_list");
                            allLookIDs.Clear();
                            for (int i = 0; i < lookList.Count; i++) {
                                EquipmentID equipmentID = GHTool.GetEnum<EquipmentID>(lookList[i].ToString());
                                allLookIDs.Add(equipmentID);
                            }
                        }
                    }
                });
            }
        }
        if (data.ContainsKey("max_equipment_stage")) {
            int serverMaxStage = GHTool.GetValueOrDefault<int>("max_equipment_stage", data, 0);
            // The server value is taken whether it is higher or lower than the local one.
            if (serverMaxStage != lastMaxStage) {
                lastMaxStage = serverMaxStage;
            }
        }
        if (data.ContainsKey("total_equipment_collected")) {
            double equipmentCollected = Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.EquipmentCollected).GetProgress();
            int serverGotten = GHTool.GetValueOrDefault<int>("total_equipment_collected", data, 0);
            // The progress value is truncated to an int before comparing, so 12.0 against 12
            // counts as equal and no SetProgress call is made.
            if ((int)equipmentCollected != serverGotten) {
                Singleton<AchievementModel>.instance.SetProgress(AchievementType.EquipmentCollected, serverGotten, false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Counts the drop stages minStage + k·delta that lie above lastMaxStage and at or below the
    /// highest stage reached. For example, with min 10, delta 5, lastMaxStage 12 and maxStage 27,
    /// the first loop moves nextDropStage to 15, then 15, 20 and 25 are counted, giving 3. The
    /// delta must be positive, or the loops never end.
    /// </summary>
    public int GetUncollectedEquipments() {
        int maxStage = Singleton<PlayerModel>.instance.GetMaxStageReached();
        // Once the boss of the highest stage is defeated, the next stage counts as reached.
        if (Singleton<StageLogicController>.instance.currentStage == maxStage && Singleton<StageLogicController>.instance.bossDefeated) {
            maxStage = Singleton<StageLogicController>.instance.mainStageLogic.GetNextStage();
        }

        if (maxStage < ServerVarsModel.equipmentStageMin) {
            return 0;
        }
        if (lastMaxStage < ServerVarsModel.equipmentStageMin) {
            // Raising lastMaxStage to min - 1 makes the first drop stage countable: with min 10, a
            // lastMaxStage of 0 becomes 9, so stage 10 is included. This writes shared state from
            // inside a getter.
            lastMaxStage = ServerVarsModel.equipmentStageMin - 1;
        }
        int uncollected = 0;
        int delta = ServerVarsModel.equipmentStageDelta;
        int nextDropStage = ServerVarsModel.equipmentStageMin;
        while (nextDropStage <= lastMaxStage) {
            nextDropStage += delta;
        }
        while (maxStage >= nextDropStage) {
            ++uncollected;
            nextDropStage += delta;
        }

        return uncollected;
    }

    public List<int> GetEquippedSlots() {
        List<int> ret = new List<int>();

        // Casts the values 0 to 4 to EquipmentCategory and collects the uniqueID of the equipped
        // item in each one that has an item.
        for (int i = 0; i <= 4; i++) {
            EquipmentInfo temp = GetEquippedInfo((EquipmentCategory)i);
            if (temp != null) {
                ret.Add(temp.uniqueID);
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns the live list, so callers that change it change the model.
    /// </summary>
    public List<EquipmentInfo> GetBackpackEquipment() {
        return backpackEquipment;
    }

    public List<int> GetRemoveAbleList(int numToAdd) {
        //first, we will sort the equipment using fancy old linq
        backpackEquipment = backpackEquipment.OrderBy(o => o.level * RarityModifier(o.rarity)).ToList<EquipmentInfo>();

        //then get that number of list that are the lowest level (but not locked)
        List<int> ret = new List<int>();

        // This value is the number of items to remove, not free room. For example, with 50 max
        // slots, 49 held and 3 to add, 3 - 1 = 2 removals are needed. It is zero or less when
        // everything fits.
        int roomLeft = numToAdd - GetRoomLeftInBackpack();

        if (roomLeft > 0) {
            // Takes the lowest-scoring items that are neither locked nor equipped, and may return
            // fewer than needed if too few items qualify.
            for (int i = 0; ret.Count < roomLeft && i < backpackEquipment.Count; i++) {
                if (!backpackEquipment[i].locked && !backpackEquipment[i].equipped) {
                    ret.Add(backpackEquipment[i].uniqueID);
                }
            }
        }

        //returns a list of unique ids/slots that should be removed.
        return ret;
    }

    /// <summary>
    /// Rarity 2 and rarity 3 scale the sort score by server-set multipliers; any other rarity uses
    /// 1.
    /// </summary>
    int RarityModifier(int rarity) {
        if(rarity == 2) {
            return ServerVarsModel.equipmentRareToCommonModifier;
        }
        else if(rarity == 3) {
            return ServerVarsModel.equipmentLegendaryToCommonModifier;
        }
        return 1; //1 or 0, its all the same, stay safe though and negative can break it.
    }

    public int GetAllEquipmentCount() {
        return allEquipmentInfo.Count;
    }

    public int GetBackpackCount() {
        return backpackEquipment.Count;
    }

    public int GetNumOfEquipped() {
        int numEquipped = 0;

        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].equipped) {
                numEquipped++;
            }
        }

        return numEquipped;
    }

    public int GetNumOfNotEquipped() {
        int backpackCount = backpackEquipment.Count;
        int equippedCount = GetNumOfEquipped();
        return backpackCount - equippedCount;
    }

    public int GetNumOfLocked() {
        int numLocked = 0;

        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].locked) {
                numLocked++;
            }
        }

        return numLocked;
    }

    /// <summary>
    /// Goes negative if the backpack already holds more than maxEquipmentSlots.
    /// </summary>
    public int GetRoomLeftInBackpack() {
        return ServerVarsModel.maxEquipmentSlots - backpackEquipment.Count;
    }

    /// <summary>
    /// Returns the first equipped item of the category in backpack order, or -1 if there is none.
    /// </summary>
    public int GetEquippedBackpackIndex(EquipmentCategory iCategory) {
        for (int i = 0; i < backpackEquipment.Count; ++i) {
            if (backpackEquipment[i].category == iCategory && backpackEquipment[i].equipped) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Linear search by uniqueID; returns -1 when the ID is absent.
    /// </summary>
    public int GetBackpackIndex(int iUniqueID) {
        int backpackIndex = -1;
        int i = 0;
        while (backpackIndex == -1 && i < backpackEquipment.Count) {
            if (backpackEquipment[i].uniqueID == iUniqueID) {
                backpackIndex = i;
            } else {
                i++;
            }
        }
        return backpackIndex;
    }

    /// <summary>
    /// Levels of 0 or below are left out of the sum that SyncToServer compares with the server.
    /// </summary>
    public int GetEquipmentLevelSum() {
        int sum = 0;
        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].level > 0) {
                sum += backpackEquipment[i].level;
            }
        }
        return sum;
    }

    /// <summary>
    /// An unknown ID logs an error and returns null.
    /// </summary>
    public EquipmentInfo GetEquipmentInfo(EquipmentID iEquipmentID) {
        if (allEquipmentInfo.ContainsKey(iEquipmentID)) {
            return allEquipmentInfo[iEquipmentID];
        }

        Debug.LogError("Could not find " + iEquipmentID + " in allEquipmentInfo");
        return null;
    }

    public EquipmentInfo GetBackpackInfo(int iBackpackIndex) {
        // Also catches the -1 from the index lookups, which is why GetEquippedInfo can chain them
        // and get null.
        if (iBackpackIndex < 0 || iBackpackIndex >= backpackEquipment.Count) {
            return null;
        }
        return backpackEquipment[iBackpackIndex];
    }

    public EquipmentInfo GetEquippedInfo(EquipmentCategory iCategory) {
        int equippedBackpackIndex = GetEquippedBackpackIndex(iCategory);
        return GetBackpackInfo(equippedBackpackIndex);
    }

    /// <summary>
    /// The source is tied to the category, not the item. Unequipping removes whatever bonus that
    /// category holds, and equipping a second item in the same category calls ModifyBonus under the
    /// same source.
    /// </summary>
    public void ApplyEquipmentBonus(EquipmentInfo _info, bool _equip) {
        string source = "Equipment." + _info.category;
        if (_equip) {
            Singleton<BonusModel>.instance.ModifyBonus(_info.bonusType, _info.GetBonusAmount(), source, true);
        } else {
            Singleton<BonusModel>.instance.RemoveBonus(source, true);
        }

        if (EquipmentModifierChangedDelegate != null) {
            EquipmentModifierChangedDelegate();
        }
    }

    public bool IsNewIn(EquipmentCategory iCatagory) {
        bool foundNew = false;
        // Stops at the first new item found in the category.
        for (int i = 0; !foundNew && i < backpackEquipment.Count; ++i) {
            if (backpackEquipment[i].isNew && backpackEquipment[i].category == iCatagory) {
                foundNew = true;
            }
        }

        return foundNew;
    }

    /// <summary>
    /// Uses the same source strings as ApplyEquipmentBonus, clearing the bonus of all five
    /// categories whether or not anything is equipped.
    /// </summary>
    public void RemoveAllEquipmentBonus() {
        string source = "Equipment." + EquipmentCategory.Aura;
        Singleton<BonusModel>.instance.RemoveBonus(source, true);

        source = "Equipment." + EquipmentCategory.Hat;
        Singleton<BonusModel>.instance.RemoveBonus(source, true);

        source = "Equipment." + EquipmentCategory.Slash;
        Singleton<BonusModel>.instance.RemoveBonus(source, true);

        source = "Equipment." + EquipmentCategory.Suit;
        Singleton<BonusModel>.instance.RemoveBonus(source, true);

        source = "Equipment." + EquipmentCategory.Weapon;
        Singleton<BonusModel>.instance.RemoveBonus(source, true);
    }

    public Dictionary<EquipmentCategory, EquipmentID> GetEquippedLooks() {
        Dictionary<EquipmentCategory, EquipmentID> returnVal = new Dictionary<EquipmentCategory, EquipmentID>();

        EquipmentInfo auraEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Aura));
        EquipmentInfo hatEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Hat));
        EquipmentInfo slashEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Slash));
        EquipmentInfo suitEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Suit));
        EquipmentInfo weaponEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Weapon));

        // A category with nothing equipped reports its Default look ID, so the result always has
        // five entries.
        returnVal.Add(EquipmentCategory.Aura, auraEquippedInfo == null ? EquipmentID.AuraDefault : auraEquippedInfo.lookID);
        returnVal.Add(EquipmentCategory.Hat, hatEquippedInfo == null ? EquipmentID.HatDefault : hatEquippedInfo.lookID);
        returnVal.Add(EquipmentCategory.Slash, slashEquippedInfo == null ? EquipmentID.SlashDefault : slashEquippedInfo.lookID);
        returnVal.Add(EquipmentCategory.Suit, suitEquippedInfo == null ? EquipmentID.SuitDefault : suitEquippedInfo.lookID);
        returnVal.Add(EquipmentCategory.Weapon, weaponEquippedInfo == null ? EquipmentID.WeaponDefault : weaponEquippedInfo.lookID);

        return returnVal;
    }

    /// <summary>
    /// Returns at most one item per category, in the order Aura, Hat, Slash, Suit, Weapon.
    /// </summary>
    public List<EquipmentInfo> GetEquippedInfos() {
        List<EquipmentInfo> ret = new List<EquipmentInfo>();

        EquipmentInfo auraEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Aura));
        if (auraEquippedInfo != null) {
            ret.Add(auraEquippedInfo);
        }

        EquipmentInfo hatEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Hat));
        if (hatEquippedInfo != null) {
            ret.Add(hatEquippedInfo);
        }

        EquipmentInfo slashEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Slash));
        if (slashEquippedInfo != null) {
            ret.Add(slashEquippedInfo);
        }

        EquipmentInfo suitEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Suit));
        if (suitEquippedInfo != null) {
            ret.Add(suitEquippedInfo);
        }

        EquipmentInfo weaponEquippedInfo = GetBackpackInfo(GetEquippedBackpackIndex(EquipmentCategory.Weapon));
        if (weaponEquippedInfo != null) {
            ret.Add(weaponEquippedInfo);
        }

        return ret;
    }

    public List<EquipmentInfo> GetLockedInfos() {
        List<EquipmentInfo> ret = new List<EquipmentInfo>();

        for (int i = 0; i < backpackEquipment.Count; i++) {
            if (backpackEquipment[i].locked) {
                ret.Add(backpackEquipment[i]);
            }
        }

        return ret;
    }

    /// <summary>
    /// Leaves lastMaxStage, BonusModel entries and listeners untouched.
    /// </summary>
    public void ClearAll() {
        backpackEquipment.Clear();
        allLookIDs.Clear();
    }

    /// <summary>
    /// No capacity check; callers use GetRoomLeftInBackpack or GetRemoveAbleList to stay within
    /// maxEquipmentSlots.
    /// </summary>
    public void AddToBackpack(EquipmentInfo iEquipment) {
        backpackEquipment.Add(iEquipment);
    }

    /// <summary>
    /// An index of -1 or one past the end makes List.RemoveAt throw ArgumentOutOfRangeException.
    /// </summary>
    public void RemoveFromBackpack(int iIndex) {
        backpackEquipment.RemoveAt(iIndex);
    }

    public void RemoveFromBackpack(List<int> iSlots) {
        for (int i = 0; i < iSlots.Count; ++i) {
            // Each uniqueID is looked up again after the previous removal, because removals shift
            // indices. An ID not in the backpack yields -1, and the removal then throws.
            RemoveFromBackpack(GetBackpackIndex(iSlots[i]));
        }
    }

    public void ReverseBackpack() {
        backpackEquipment.Reverse();
    }

    public void AddToLookList(EquipmentID iEquipmentID) {
        if (!allLookIDs.Contains(iEquipmentID)) {
            allLookIDs.Add(iEquipmentID);
        }
    }

    public List<EquipmentID> GetAllLooksIn(EquipmentCategory iCategory) {
        List<EquipmentID> returnSet = new List<EquipmentID>();
        foreach (EquipmentID equipmentID in allLookIDs) {
            // The indexer throws KeyNotFoundException for a look ID that has no catalogue entry.
            if (allEquipmentInfo[equipmentID].category == iCategory) {
                returnSet.Add(equipmentID);
            }
        }
        return returnSet;
    }

    public void UpdateEquippedEquipmentLook(EquipmentCategory iCategory, EquipmentID iNewLook) {
        // The category must have an equipped item; otherwise GetEquippedInfo returns null and
        // SetLook throws.
        Singleton<EquipmentModel>.instance.GetEquippedInfo(iCategory).SetLook(iNewLook);
        if (UpdatedLook != null) {
            UpdatedLook(iCategory, iNewLook);
        }
    }
    /// <summary>
    /// Counts toward the EquipmentCollected achievement, adds the item without a room check,
    /// unlocks its look and fires UpdatedBackpack with Add.
    /// </summary>
    public void AddTournamentEquipment(EquipmentID iEquipment, int iLevel, int iSlot) {
        EquipmentInfo equipmentGotten = new EquipmentInfo(iEquipment, iSlot, iLevel, iEquipment);

        Singleton<AchievementModel>.instance.AddProgress(AchievementType.EquipmentCollected, 1);
        AddToBackpack(equipmentGotten);
        AddToLookList(iEquipment);

        if (UpdatedBackpack != null) UpdatedBackpack(EquipmentAction.Add, equipmentGotten);
    }

    public void PrintOutSlotNumbers() {
        // Writes one error-level log line per backpack item, showing its ID and uniqueID.
        foreach (EquipmentInfo info in backpackEquipment) {
            Debug.LogError("Name: " + info.equipmentID + " Slot: " +info.uniqueID);
        }
    }
}
