/*
 * Turns server replies into backpack changes. AddEquipment counts the uncollected drops and adds
 * them to achievement progress. SalvageExcessEquipment then asks the model for removable items and
 * sends them with the reward request. AddCallBack removes the items the server salvaged, builds an
 * EquipmentInfo for each reward, raises UpdatedBackpack and plays the reward animation, and only
 * after that credits any salvage diamonds. FeedEquipment marks an item as feeding and queues its
 * uniqueID before its request; FeedCallBack either removes the item or releases it. Equipping and
 * locking change local state at once, with no server call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coordinates backpack changes with the server; local state changes only after a successful
/// response, except the feeding flag and queue, which are set before the request and cleared
/// again when it fails.
/// </summary>
public class EquipmentController : Singleton<EquipmentController>
{

    /// <summary>
    /// Set in Awake, so any method that runs before Awake sees null here.
    /// </summary>
    EquipmentModel eMod;
    /// <summary>
    /// Unique IDs of items with a feed request in flight; an ID is removed when the server answers.
    /// </summary>
    public List<int> feedingLine { get; private set; }

    /// <summary>
    /// Must be assigned in the inspector: both feed paths call FeedAnim on it without a null check.
    /// </summary>
    public EquipmentScrollListScript scrollList;

    /// <summary>
    /// Creates feedingLine here, so FeedEquipment only works after Awake has run.
    /// </summary>
    void Awake()
    {
        eMod = Singleton<EquipmentModel>.instance;
        feedingLine = new List<int>();
    }

    void Start()
    {

    }

    public void AddEquipment()
    {
        // Ask the server for an equipment either from the stage reward or the coin bag drop.  Then add the new thing to the backpack.
        int numUncollected = eMod.GetUncollectedEquipments();
        eMod.GetRemoveAbleList(numUncollected);

        // Progress is added from the locally counted number before the server replies; a
        // successful AddCallBack later overwrites it with the server's total.
        Singleton<AchievementModel>.instance.AddProgress(AchievementType.EquipmentCollected, numUncollected);

        // SalvageExcessEquipment recomputes the count and the removable list itself, so it can
        // also be called directly.
        SalvageExcessEquipment();
    }

    public void SalvageExcessEquipment()
    {
        //Send the equipments that can be removed along with the reward request.
        int numUncollected = Singleton<EquipmentModel>.instance.GetUncollectedEquipments();
        // Only a proposal: AddCallBack removes whatever the server returns in salvage_list, not
        // this list.
        List<int> autoRemoveList = Singleton<EquipmentModel>.instance.GetRemoveAbleList(numUncollected);

        // The reward is requested for the highest stage reached; AddCallBack handles both success
        // and failure.
        ServerAPI.EquipmentReward(Singleton<PlayerModel>.instance.GetMaxStageReached(), autoRemoveList, AddCallBack);
    }

    public void FeedEquipment(EquipmentInfo iEquipment)
    {
        // Rejects null and any item that is equipped, locked or already feeding. Because the flag
        // is set on the next line, a second tap on the same item while its request is in flight is
        // ignored.
        if (iEquipment == null || !iEquipment.IsFeedable()) return;
        iEquipment.Feeding(true);

        feedingLine.Add(iEquipment.uniqueID);
        scrollList.FeedAnim(iEquipment, true);

        // The item is passed as the sender so the failure branch of FeedCallBack can read it back
        // from result.Sender.
        ServerAPI.EquipmentFeed(iEquipment.uniqueID, FeedCallBack, iEquipment);
    }

    public void AddCallBack(ServerResponse result)
    {
        if (result.IsSuccess)
        {
            //NOTE: This is the auto salvage functionality
            int salavagedDiamonds = 0;
            // Salvage diamonds are read only inside this branch, so a reply with diamonds_received
            // but no salvage_list credits nothing.
            if (result.GetData().ContainsKey("salvage_list"))
            {
                List<int> removeList = result.GetIntList("salvage_list");
                if (removeList != null && removeList.Count > 0)
                {
                    eMod.RemoveFromBackpack(removeList);
                }
                salavagedDiamonds = result.GetValueOrDefault<int>("diamonds_received", 0);
            }


            if (result.GetData().ContainsKey("reward"))
            {
                List<object> equipmentList = result.GetList("reward");
                if (equipmentList != null && equipmentList.Count > 0)
                {
                    // These are declared outside the loop, so an entry that lacks a key, or is not
                    // a dictionary, reuses the previous entry's values. For example, {level 3,
                    // slot 7, equipment_id X} followed by {equipment_id Y} gives the second item
                    // level 3 and slot 7. The first entry starts from 0, 0 and None.
                    int level = 0;
                    int slot = 0;
                    EquipmentID equipmentID = EquipmentID.None;

                    // lastMaxStage only ever rises; a missing key gives 0, which never raises it.
                    int lastCollected = result.GetValueOrDefault<int>("last_collected", 0);
                    if (eMod.lastMaxStage < lastCollected)
                    {
                        eMod.lastMaxStage = lastCollected;
                    }

                    List<RewardAnimationInfo> rewardAnimationList = new List<RewardAnimationInfo>();
                    foreach (object thisRaw in equipmentList)
                    {
                        Dictionary<string, object> thisEquipment = thisRaw as Dictionary<string, object>;
                        if (thisEquipment != null)
                        {
                            // int.TryParse writes 0 to its out value when parsing fails, so a bad
                            // level becomes 0 rather than keeping the earlier value.
                            if (thisEquipment.ContainsKey("level")) int.TryParse(thisEquipment["level"].ToString(), out level);
                            if (thisEquipment.ContainsKey("slot")) int.TryParse(thisEquipment["slot"].ToString(), out slot);
                            if (thisEquipment.ContainsKey("equipment_id")) equipmentID = GHTool.GetEnum<EquipmentID>(thisEquipment["equipment_id"].ToString());
                        }
                        // The four-argument constructor takes (id, uniqueID, level, lookID), so
                        // the server's slot becomes the uniqueID, and the look starts as the item
                        // itself.
                        EquipmentInfo thisInfo = new EquipmentInfo(equipmentID, slot, level, equipmentID);
                        eMod.AddToBackpack(thisInfo);

                        eMod.AddToLookList(equipmentID);

                        // UpdatedBackpack is null when nothing is subscribed.
                        if (eMod.UpdatedBackpack != null)
                        {
                            eMod.UpdatedBackpack(EquipmentAction.Add, thisInfo);
                        }
                        string rarityFormatted = string.Empty;
                        // Rarity 2 gets the rare tag and 3 the legendary tag. Any other rarity
                        // leaves the prefix empty, so the animation text starts with the newline.
                        if (thisInfo.rarity == 2) rarityFormatted = GHTool.Format("<#5F8EED>" + GHTool.Format(LocalizationModel.GetLocalizedString("RARE"), string.Empty) + "</color>");
                        else if (thisInfo.rarity == 3) rarityFormatted = GHTool.Format("<#F9D224>" + GHTool.Format(LocalizationModel.GetLocalizedString("LEGENDARY"), string.Empty) + "</color>");

                        {
                            RewardAnimationInfo rewardAnimationInfo = new RewardAnimationInfo(
                                RewardAnimationType.Equipment,
                                rarityFormatted + "\n" + LocalizationModel.GetLocalizedString(GHTool.GetEnumString(equipmentID)),
                                GHTool.GetEnumString(equipmentID),
                                null,
                                thisInfo.rarity
                                );

                            rewardAnimationList.Add(rewardAnimationInfo);
                        }
                    }

                    // Replaces the locally added progress with the server's total; a missing key
                    // sets it to 0.
                    Singleton<AchievementModel>.instance.SetProgress(AchievementType.EquipmentCollected, result.GetValueOrDefault<int>("total_equipment_collected", 0), false);

                    // Salvage diamonds, their notification and the analytics entry all wait until
                    // the reward animation finishes.
                    Singleton<RewardAnimationController>.instance.DoRewardAnimation(rewardAnimationList, () =>
                    {
                        if (salavagedDiamonds > 0)
                        {
                            Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(salavagedDiamonds, DiamondTransactionType.Server);
                            Singleton<NotificationModel>.instance.ShowNotification(string.Format(LocalizationModel.GetLocalizedString("DIAMONDS_FOR_SELING_EQUIPMENT"), salavagedDiamonds + " <sprite=\"textSprites\" index=0>"), 5.0f);
                            Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, salavagedDiamonds, DiamondSourceType.SellEquipment.GetEnumString(), "Auto");
                        }
                    }, 5);
                }
            }
        }
        else
        {
            // A failed reward puts a drop back, without the rise animation, so the player can
            // retry. DropEquipment does nothing if a drop is still waiting.
            EquipmentDropScript.DropEquipment(false);
            Singleton<NotificationModel>.instance.ShowNotification("<sprite=\"textSprites\" index=7> " + LocalizationModel.GetLocalizedString("NEED_INTERNET_TO_COLLECT_EQUIPMENT"), 5.0f);
        }
    }

    void FeedCallBack(ServerResponse result)
    {
        if (result.IsSuccess)
        {
            // Get updated user info and remove the feeded unit from the backpack.
            int id = result.GetValueOrDefault<int>("equipment_id", -1);
            if (id != -1)
            {
                int index = eMod.GetBackpackIndex(id);
                EquipmentInfo info = eMod.GetBackpackInfo(index);
                info.Feeding(false);

                // The item leaves the queue and its animation stops before it is removed from the
                // backpack. info stays in hand for the diamond log and the Feed event.
                feedingLine.Remove(id);
                scrollList.FeedAnim(info, false);

                eMod.RemoveFromBackpack(index);

                // The diamond amount comes from the server's diamonds_added, not from
                // GetDiamondsForFeeding.
                int diamondCount = result.GetValueOrDefault<int>("diamonds_added", 0);
                Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(diamondCount, DiamondTransactionType.Server);
                Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, diamondCount, DiamondSourceType.SellEquipment.GetEnumString(), info.equipmentID.GetEnumString());

                if (eMod.UpdatedBackpack != null)
                {
                    eMod.UpdatedBackpack(EquipmentAction.Feed, info);
                }
            }
        }
        else
        {
            // The item sent with the request is released, so it can be fed or equipped again.
            EquipmentInfo info = (EquipmentInfo)result.Sender;
            info.Feeding(false);
            feedingLine.Remove(info.uniqueID);
            scrollList.FeedAnim(info, false);

            Singleton<NotificationModel>.instance.ShowNotification("<sprite=\"textSprites\" index=7> " + LocalizationModel.GetLocalizedString("NEED_INTERNET_TO_SALVAGE_EQUIPMENT"), 5.0f);
        }
    }

    public void EquipEquipment(EquipmentInfo iEquipment)
    {
        // Rejects null, items already equipped and items being fed; locked items can still be
        // equipped.
        if (iEquipment == null || !iEquipment.IsEquippable()) return;

        // The item already equipped in the same category is unequipped first, so this path leaves
        // at most one equipped item per category.
        int equippedIndex = eMod.GetEquippedBackpackIndex(iEquipment.category);
        if (equippedIndex != -1)
        {
            EquipmentInfo previousEquipment = eMod.GetBackpackInfo(equippedIndex);
            previousEquipment.Equip(false);
        }

        // The backpack copy found by uniqueID is the one equipped, while the event below still
        // carries iEquipment.
        if (eMod.GetBackpackIndex(iEquipment.uniqueID) != -1)
        {
            EquipmentInfo newEquipement = eMod.GetBackpackInfo(eMod.GetBackpackIndex(iEquipment.uniqueID));
            newEquipement.Equip(true);
        }

        if (eMod.UpdatedBackpack != null)
        {
            eMod.UpdatedBackpack(EquipmentAction.Equip, iEquipment);
        }
    }

    /// <summary>
    /// Unlocking is always allowed. Locking is allowed only while fewer than 5 items are locked; at
    /// 5 nothing changes and no event fires.
    /// </summary>
    public void ToggleLockEquipment(EquipmentInfo iEquipment)
    {
        if (iEquipment.locked)
        {
            iEquipment.ToggleLock();
            if (eMod.UpdatedBackpack != null)
            {
                eMod.UpdatedBackpack(EquipmentAction.Lock, iEquipment);
            }
        }
        else if (eMod.GetNumOfLocked() < 5)
        {
            iEquipment.ToggleLock();
            if (eMod.UpdatedBackpack != null)
            {
                eMod.UpdatedBackpack(EquipmentAction.Lock, iEquipment);
            }
        }
        else
        {
            //lock too full to hold all rares.
        }
    }
}
