/*
 * Keeps the client's copy of the daily shop and applies purchases. Refresh asks the server for the
 * shop list, stores three chest ids and an expiry time, and has ParseList turn six numbered slots
 * of the response into ShopItemInfo entries with localized display text. ParseList raises
 * ShopItemRefreshedDelegate for each filled slot, and Refresh then raises ShopNewItemsDelegate.
 * BuyItem takes the diamonds locally and asks the server to buy; on success ProcessRewards
 * re-reads the shop list from the same response, grants each reward to the other models and plays
 * the reward animations, and on failure the diamonds are added back. Chest display data is read
 * from the ShopDisplayInfo doc on game load and served by index through GetChestInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopModel : Singleton<ShopModel>
{
    public bool isNewDay = false;

    /// <summary>
    /// Raised after a successful Refresh, once ParseList has rebuilt shopItemInfoList, so listeners
    /// can redraw the whole shop; ProcessRewards reparses the list without raising it.
    /// </summary>
    public System.Action ShopNewItemsDelegate;
    /// <summary>
    /// Raised once for each parsed slot whose type is not None, both in Refresh and after a
    /// purchase; receivers tell slots apart by itemShopSlot.
    /// </summary>
    public System.Action<ShopItemInfo> ShopItemRefreshedDelegate;

    /// <summary>
    /// Chest ids for the three chest slots, in order. Each successful Refresh fills them, using
    /// fallback ids when the response lacks them, and GetChestInfo uses them as keys into
    /// allShopChestInfo.
    /// </summary>
    public string[] chestIDs = new string[3] ;
    /// <summary>
    /// UTC time after which the shop list counts as out of date; NeedToSync compares it with
    /// GHTime.currentTimeUTC.
    /// </summary>
    public System.DateTime shopExpireTime { get; private set; }
    /// <summary>
    /// True until a Refresh succeeds and set back to true on every game load, so NeedToSync reports
    /// that a sync is needed.
    /// </summary>
    private bool firstSync = true;

    /// <summary>
    /// One entry per shop slot, with the list index equal to itemShopSlot; ParseList clears and
    /// rebuilds it, and slot views read it by slot to get the latest stock.
    /// </summary>
    public List<ShopItemInfo> shopItemInfoList { get; private set; }
    /// <summary>
    /// Chest display rows keyed by chestID; null until the first game load calls LoadShopChestInfo.
    /// </summary>
    public Dictionary<string, ShopChestInfo> allShopChestInfo { get; private set; }

    /// <summary>
    /// Buffer that ProcessRewards reuses to collect the animations for one purchase; it is cleared
    /// before each purchase is processed.
    /// </summary>
    private List<RewardAnimationInfo> rewardAnimationInfoList = new List<RewardAnimationInfo>();

    /// <summary>
    /// Subscribes to the game load event, so GameController.instance must already exist when this
    /// runs; the list is created here so NeedToSync and the slot views can read Count before any
    /// refresh.
    /// </summary>
    private void Awake()
    {
        GameController.instance.GameLoadedDelegate += GameLoadedHandler;
        shopItemInfoList = new List<ShopItemInfo>();
    }

    private void GameLoadedHandler()
    {
        // Makes NeedToSync return true after every load, whatever the stored expiry time.
        firstSync = true;
        // Unregistered players get no server refresh here, but the chest rows are still loaded.
        if (AccountModel.instance.IsPlayerRegistered)
        {
            Refresh();
        }

        LoadShopChestInfo();
    }

    /// <summary>
    /// Rebuilds allShopChestInfo from the ShopDisplayInfo doc on each game load, replacing the
    /// previous dictionary.
    /// </summary>
    private void LoadShopChestInfo()
    {
        allShopChestInfo = new Dictionary<string, ShopChestInfo>();

        InfoDoc shopDisplayInfo = InfoDocs.GetInfoDoc("ShopDisplayInfo");
        if (shopDisplayInfo != null)
        {
            // A missing ShopDisplayInfo doc leaves the dictionary empty, so GetChestInfo then
            // returns null for every index.
            for (int i = 0; i < shopDisplayInfo.GetRowCount(); i++)
            {
                string cID = string.Empty;
                // Rows without a chestID cell are skipped; any other missing cell becomes 0.
                if (!shopDisplayInfo.TryGetCell(i, "chestID", out cID)) continue;
                ShopChestInfo sChestInfo = new ShopChestInfo(string.Empty,
                    cID,
                    shopDisplayInfo.TryGetCellOrDefault(i, "chestType", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "cost", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "totalItems", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "equipmentLegendary", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "skillPoints", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "petsLvl5", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "weapons", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "equipmentRare", 0),
                    shopDisplayInfo.TryGetCellOrDefault(i, "petsLvl1", 0)
                    );
                // Indexer assignment, so a repeated chestID keeps the later row instead of
                // throwing.
                allShopChestInfo[cID] = sChestInfo;
            }
        }
    }

    /// <summary>
    /// Tells the caller whether to call Refresh. It returns false only when a sync has already
    /// succeeded since load, the expiry time is still ahead and the list holds entries. For
    /// example, with the expiry at 12:00, the time now 11:30 and six entries it returns false; at
    /// 12:00 or later, or with an empty list, it returns true.
    /// </summary>
    public bool NeedToSync()
    {
        if (firstSync) return true;
        if (GHTime.currentTimeUTC < this.shopExpireTime)
        {
            if (shopItemInfoList.Count > 0)
            {
                GHDebug.LogError("Don't Sync yet. Current TIme:" + GHTime.currentTimeUTC + "   expireTime:" + shopExpireTime);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Fetches the shop list from the server asynchronously. callBack receives IsSuccess and runs
    /// whether or not the request succeeded, while the state changes and ShopNewItemsDelegate
    /// happen only on success.
    /// </summary>
    public void Refresh(System.Action<bool> callBack = null)
    {
        ServerAPI.ShopGetList(delegate (ServerResponse result)
        {
            if (result.IsSuccess)
            {
                this.firstSync = false;
                ServerResponse shopListResponse = result.GetServerResponse("list");
                // Each chest slot falls back to a fixed id when the response lacks its key.
                this.chestIDs[0] = shopListResponse.GetValueOrDefault("chest_id_1", "Bronze1");
                this.chestIDs[1] = shopListResponse.GetValueOrDefault("chest_id_2", "Silver1");
                this.chestIDs[2] = shopListResponse.GetValueOrDefault("chest_id_3", "Gold1");
                // The shop has six slots, so ParseList reads keys suffixed :0 through :5.
                int itemCount = 6;
                this.ParseList(shopListResponse, itemCount);
                // Without an expiry key the expiry becomes the current time, so the next
                // NeedToSync call returns true.
                this.shopExpireTime = shopListResponse.GetValueOrDefault("shop_expire_time", GHTime.currentTimeUTC);

                // Raised after ParseList, so the per-slot ShopItemRefreshedDelegate calls all come
                // first.
                if (ShopNewItemsDelegate != null)
                {
                    ShopNewItemsDelegate();
                }
            }
            if (callBack != null)
            {
                callBack(result.IsSuccess);
            }
        }
        );
    }

    /// <summary>
    /// Rebuilds shopItemInfoList from the keys item:i, item_level:i, shop_cost:i, shop_count_left:i
    /// and item_type:i for i from 0 to itemCount-1, then fills the localized texts and icon id
    /// according to the type. Missing keys give an empty name, level 0, cost 0 and zero items left,
    /// and an unknown or missing type gives ShopItemID.None. For example, shop_count_left:2 = 0
    /// yields a slot-2 entry with itemsLeft 0, which the slot view shows as sold out.
    /// </summary>
    private void ParseList(ServerResponse response, int itemCount)
    {
        // Entries are replaced, not updated, so holders of earlier ShopItemInfo objects keep old
        // copies until ItemRefreshedHandler swaps in the new one.
        shopItemInfoList.Clear();
        for (int i = 0; i < itemCount; i++)
        {
            ShopItemInfo shopItemInfo = new ShopItemInfo();
            shopItemInfo.itemServerName = response.GetValueOrDefault("item:" + i, string.Empty);
            shopItemInfo.level = response.GetValueOrDefault<double>("item_level:" + i, 0);
            shopItemInfo.cost = response.GetValueOrDefault<int>("shop_cost:" + i, 0);
            shopItemInfo.itemsLeft = response.GetValueOrDefault<int>("shop_count_left:" + i, 0);
            // The slot number is the loop index, which keeps the list index and itemShopSlot
            // equal.
            shopItemInfo.itemShopSlot = i;
            shopItemInfo.shopItemID = ConvertServerToShopItem(response.GetString("item_type:" + i, string.Empty));

            switch (shopItemInfo.shopItemID)
            {
                case ShopItemID.Chests:
                    break;
                case ShopItemID.Egg:
                    break;
                case ShopItemID.Equipment:
                    // For equipment, the item name is parsed as an EquipmentID, and the rarity and
                    // bonus come from EquipmentModel.
                    EquipmentID equipID = GHTool.GetEnum<EquipmentID>(shopItemInfo.itemServerName);
                    EquipmentInfo ei = Singleton<EquipmentModel>.instance.GetEquipmentInfo(equipID);
                    string appendRarity = string.Empty;
                    // Rarity 1 appends a single space, rarities 2 and 3 append a localized label
                    // inside a TextMeshPro color tag, and any other value appends nothing.
                    switch(ei.rarity)
                    {
                        case 1:
                            appendRarity = " ";
                            break;
                        case 2:
                            appendRarity = " (" + "<#5f8eed>" + LocalizationModel.GetLocalizedString("RARE") + "</color>" + ")";
                            break;
                        case 3:
                            appendRarity = " (" + "<#f9d224>" + LocalizationModel.GetLocalizedString("LEGENDARY") + "</color>" + ")";
                            break;
                    }
                    shopItemInfo.itemNameText = LocalizationModel.GetLocalizedString(ei.equipmentID.ToString()) + appendRarity;
                    // The integer part of the item level is passed to GetBonusAmount.
                    shopItemInfo.itemStatsText = Singleton<BonusModel>.instance.GetBonusDisplayString(ei.GetBonusAmount(false, (int)shopItemInfo.level), ei.bonusType);
                    shopItemInfo.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_EQUIPMENT_" + ei.category);
                    shopItemInfo.cost = response.GetValueOrDefault<int>("shop_cost:" + i, 0);
                    shopItemInfo.itemIconStringID = equipID + string.Empty;
                    break;
                case ShopItemID.HelperWeapon:
                    break;
                case ShopItemID.HelperWeaponUpgrade:
                    shopItemInfo.itemNameText = LocalizationModel.GetLocalizedString("PREMIUM_WEAPON_UPGRADE");
                    shopItemInfo.itemStatsText = LocalizationModel.GetLocalizedString("SHOP_STATS_WEAPON_UPGRADE");
                    shopItemInfo.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_WEAPON_UPGRADE");
                    shopItemInfo.itemIconStringID = "helperWeaponUpgradeIconTab";
                    break;
                case ShopItemID.Perk:
                    break;
                case ShopItemID.Pet:
                    // For pets, the id is read again from item:i as a PetID, and the offered level
                    // is added on top of the pet's current level.
                    PetID petID = response.GetValueOrDefault<PetID>("item:" + i, PetID.None);
                    PetInfo petInfo = PetModel.instance.GetPetInfo(petID);
                    int originalLevel = PetModel.instance.GetPetInfo(petID).level;
                    shopItemInfo.itemNameText = LocalizationModel.GetLocalizedString("PET_NAME_" + petID);
                    // The stats text shows the current level and the next one by filling the {0}
                    // slot of the LEVEL string twice; for a pet at level 4 the two halves read
                    // level 4 and level 5.
                    shopItemInfo.itemStatsText = LocalizationModel.GetLocalizedString("LEVEL").Replace("{0}", originalLevel.ToString())
                    + "<sprite=\"textSprites\" index=17>" + LocalizationModel.GetLocalizedString("LEVEL").Replace("{0}"
                    , (originalLevel + 1).ToString());
                    // Damage and bonus are compared at the current level plus the offered level
                    // and at one level above that; a pet at level 4 with item level 2 compares
                    // level 6 with level 7.
                    string damageStringOld = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetActiveDamage(petInfo.level + (int)shopItemInfo.level), BonusType.PetDamage);
                    string damageStringNew = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetActiveDamage(petInfo.level + (int)shopItemInfo.level + 1), BonusType.PetDamage);
                    string bonusStringOld = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetActiveBonus(petInfo.level + (int)shopItemInfo.level),petInfo.bonusType);
                    string bonusStringNew = Singleton<BonusModel>.instance.GetBonusDisplayString(petInfo.GetActiveBonus(petInfo.level + (int)shopItemInfo.level + 1),petInfo.bonusType);
                    shopItemInfo.itemDescText = damageStringOld + "<sprite=\"textSprites\" index=17>" + damageStringNew + "\n" + bonusStringOld +
                    "<sprite=\"textSprites\" index=17>" + bonusStringNew;
                    shopItemInfo.itemIconStringID = GHTool.GetEnumString(petID);
                    break;
                case ShopItemID.Relics:
                    shopItemInfo.itemNameText = LocalizationModel.GetLocalizedString("RELICS");
                    // For relics and skill points the level field carries the amount, which
                    // ShowDoubleInShortString formats after a plus sign.
                    shopItemInfo.itemStatsText = "+"+ GHTool.ShowDoubleInShortString(shopItemInfo.level, true) + " " + LocalizationModel.GetLocalizedString("RELICS");
                    shopItemInfo.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_RELICS");
                    shopItemInfo.itemIconStringID = "ShopRelic";
                    break;
                case ShopItemID.SkillPoint:
                    shopItemInfo.itemNameText = LocalizationModel.GetLocalizedString("SKILL_POINT");
                    shopItemInfo.itemStatsText = "+"+ GHTool.ShowDoubleInShortString(shopItemInfo.level, true) + " " + LocalizationModel.GetLocalizedString("SKILL_POINT");
                    shopItemInfo.itemDescText = LocalizationModel.GetLocalizedString("SHOP_DESC_SKILL_POINTS");
                    shopItemInfo.itemIconStringID = "ShopSkillPoint";
                    break;
                default:
                    break;
            }
            // Slots of type None are still added, so the list keeps six entries in slot order, but
            // no refresh event is raised for them.
            shopItemInfoList.Add(shopItemInfo);
            if (shopItemInfo.shopItemID != ShopItemID.None)
            {
                if (ShopItemRefreshedDelegate != null)
                {
                    ShopItemRefreshedDelegate(shopItemInfo);
                }
            }
        }
    }

    /// <summary>
    /// Spends diamondCost locally, then asks the server to buy serverNameItemID. If the player
    /// lacks the diamonds, nothing is sent and neither callback runs. On a confirmed purchase the
    /// rewards are applied through ProcessRewards, either directly or through callbackBeforeReward;
    /// that callback receives the reward step as an action and must invoke it for the rewards to be
    /// granted. Any other answer adds the cost back.
    /// </summary>
    public void BuyItem(string serverNameItemID, int diamondCost, System.Action<System.Action> callbackBeforeReward = null, System.Action<bool> callBack = null)
    {
        // The diamonds leave the balance here, before the server answers, which is why the failure
        // branch adds them back.
        bool enoughDiamonds = PlayerModel.instance.CheckEnoughDiamondsThenSpend(diamondCost, DiamondTransactionType.Server, PurchaseType.BearShop, serverNameItemID, true);
        if (enoughDiamonds)
        {
            // The screen blocker stays until the server replies, and its id is removed in the
            // reply handler on both branches.
            int blockID = ScreenBlocker.Add();
            // EquipmentModel's removable-equipment list is sent with the purchase; ProcessRewards
            // later shows diamonds_received as diamonds for selling equipment.
            List<int> removeableEquipmentIDList = EquipmentModel.instance.GetRemoveAbleList(10);
            ServerAPI.ShopPurchaseItem(serverNameItemID, diamondCost, removeableEquipmentIDList, delegate (ServerResponse result)
            {
                ScreenBlocker.Remove(blockID);
                // A successful request counts as a purchase only when did_purchase is true; any
                // other answer refunds diamondCost.
                if (result.IsSuccess && result.GetValueOrDefault<bool>("did_purchase", false))
                {
                    if (callbackBeforeReward != null)
                    {
                        callbackBeforeReward(delegate()
                        {
                            ProcessRewards(result);
                        });
                    }
                    else
                    {
                        ProcessRewards(result);
                    }
                }
                else
                {
                    PlayerModel.instance.AddDiamonds(diamondCost, DiamondTransactionType.Server);
                    HandlerBuyFail(result);
                }
                // callBack gets true after either branch, once the server has answered.
                if (callBack != null)
                {
                    callBack(true);
                }
            });
        }
    }

    /// <summary>
    /// Applies a completed purchase. It reparses the shop list returned with the purchase, grants
    /// each entry of rewards to its model and collects a RewardAnimationInfo for each one that has
    /// a display. It then plays the animations and afterwards adds any diamonds_received, with a
    /// notification and an analytics entry. Chest and egg rewards, None types and unmatched perks
    /// add nothing to the animation list.
    /// </summary>
    private void ProcessRewards(ServerResponse response, System.Action callback = null)
    {
        GHDebug.LogError("ProcessRewards");
        ServerResponse shopListResponse = response.GetServerResponse("list");
        int itemCount = 6;
        // Rebuilding the list here raises ShopItemRefreshedDelegate for each slot, so slot views
        // pick up new stock counts such as a sold-out item.
        this.ParseList(shopListResponse, itemCount);

        List<ServerResponse> rewardsResponse = response.GetServerResponseList("rewards");
        // Diamonds the server reports for the purchase; the value is 0 when the key is absent,
        // which skips the payout.
        int salvagedDiamonds = response.GetValueOrDefault("diamonds_received", 0);
        rewardAnimationInfoList.Clear();
        for (int i = 0; i < rewardsResponse.Count; i++)
        {
            // Each reward has an item_type string and a data object, and most cases read their
            // fields from data.
            ShopItemID shopItemType = ConvertServerToShopItem(rewardsResponse[i].GetString("item_type", string.Empty));
            ServerResponse reward = rewardsResponse[i].GetServerResponse("data");
            RewardAnimationInfo info = null;
            string name = string.Empty;
            switch (shopItemType)
            {
                case ShopItemID.Chests:
                    break;
                case ShopItemID.Egg:
                    GHDebug.LogError("Eggs should not be rewarded");
                    break;
                case ShopItemID.Equipment:
                    info = RewardEquipment(reward);
                    break;
                case ShopItemID.HelperWeapon:
                    // For helper weapons the data value itself is read as the HelperID, rather
                    // than a field inside it.
                    HelperID helperID = rewardsResponse[i].GetValueOrEmpty<HelperID>("data");
                    Singleton<HelperModel>.instance.AddHelperWeapon(helperID);
                    name = LocalizationModel.GetLocalizedString("HELPERNAME_" + helperID);
                    info = new RewardAnimationInfo(RewardAnimationType.HelperWeapon, name, helperID.ToString());
                    break;
                case ShopItemID.Pet:
                    // AddPetLevel receives the rewarded level, which also appears in the name as a
                    // short level label.
                    PetID petID = reward.GetValueOrEmpty<PetID>("id");
                    int petLevel = reward.GetValueOrEmpty<int>("level");
                    Singleton<PetModel>.instance.AddPetLevel(petID, petLevel);
                    name = LocalizationModel.GetLocalizedString("PET_NAME_" + petID);
                    name = name + " (" + GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", petLevel.ToString()) + ")";
                    info = new RewardAnimationInfo(RewardAnimationType.Pet, name, petID.ToString());
                    break;
                case ShopItemID.Relics:
                    int relicCount = reward.GetValueOrEmpty<int>("count");
                    Singleton<PlayerModel>.instance.AddRelics(relicCount);
                    info = new RewardAnimationInfo(RewardAnimationType.Relic, relicCount + " " + LocalizationModel.GetLocalizedString("RELICS"), null, null);
                    break;
                case ShopItemID.SkillPoint:
                    int skillPointsCount = reward.GetValueOrEmpty<int>("count");
                    Singleton<PlayerModel>.instance.AddSkillPoints(skillPointsCount);
                    info = new RewardAnimationInfo(RewardAnimationType.SkillPoint, LocalizationModel.GetLocalizedString("SKILL_POINT").Replace("{0}",skillPointsCount.ToString()), null, null);
                    break;
                case ShopItemID.Perk:
                    // The perk type is the item_type inside data, and each perk reward grants one
                    // credit.
                    PerkID perkId = ConvertServerToPerkID(reward.GetString("item_type", string.Empty));
                    Singleton<PerkModel>.instance.AddPerkCredit(perkId, 1);
                    switch (perkId)
                    {
                        case PerkID.ClanMakeItRain:
                            name = 1 + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_ClanMakeItRain");
                            info = new RewardAnimationInfo(RewardAnimationType.Perk, name, "ClanMakeItRain", null);
                            break;
                        case PerkID.Doom:
                            name = 1 + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_Doom");
                            info = new RewardAnimationInfo(RewardAnimationType.Perk, name, "Doom", null);
                            break;
                        case PerkID.DoubleDamage:
                            name = 1 + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_DoubleDamage");
                            info = new RewardAnimationInfo(RewardAnimationType.Perk, name, "DoubleDamage", null);
                            break;
                        case PerkID.MakeItRain:
                            name = 1 + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_MakeItRain");
                            info = new RewardAnimationInfo(RewardAnimationType.Perk, name, "MakeItRain", null);
                            break;
                        case PerkID.ManaPotion:
                            name = 1 + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_ManaPotion");
                            info = new RewardAnimationInfo(RewardAnimationType.Perk, name, "ManaPotion", null);
                            break;
                        case PerkID.PowerOfSwipe:
                            name = 1 + " " + LocalizationModel.GetLocalizedString("PERK_TITLE_PowerOfSwipe");
                            info = new RewardAnimationInfo(RewardAnimationType.Perk, name, "PowerOfSwipe", null);
                            break;
                    }
                    break;
                case ShopItemID.None:
                    GHDebug.LogError("Shop Item reward should not be none");
                    break;
            }
            // Rewards with no animation entry, such as an unmatched perk or equipment with id
            // None, are left out here without error.
            if (info != null)
            {
                rewardAnimationInfoList.Add(info);
            }
        }

        // The completion delegate runs after the animations, so the diamond payout and its
        // notification come after them.
        Singleton<RewardAnimationController>.instance.DoRewardAnimation(rewardAnimationInfoList, delegate
        {
            if (salvagedDiamonds > 0)
            {
                Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(salvagedDiamonds, DiamondTransactionType.Server);
                Singleton<NotificationModel>.instance.ShowNotification(string.Format(LocalizationModel.GetLocalizedString("DIAMONDS_FOR_SELING_EQUIPMENT"), salvagedDiamonds + " <sprite=\"textSprites\" index=0>"), 5f); //salvaged equipment {0} diamonds
                Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, salvagedDiamonds, GHTool.GetEnumString(DiamondSourceType.SellEquipment), "AutoShop");
            }
        }, 5);

        rewardAnimationInfoList.Clear();
    }

    /// <summary>
    /// Adds one rewarded equipment piece to the backpack and builds its animation entry; it returns
    /// null and grants nothing when the id in the response is None. Before adding, it takes one
    /// item from EquipmentModel's removable list out of the backpack when that list is not empty.
    /// Rarities 2 and 3 put a colored localized label on the line above the name; other rarities
    /// leave that line empty.
    /// </summary>
    private RewardAnimationInfo RewardEquipment(ServerResponse equipmentResponse)
    {
        EquipmentID equipmentID = equipmentResponse.GetValueOrEmpty<EquipmentID>("id");
        int slotNumber = equipmentResponse.GetValueOrEmpty<int>("slot");
        RewardAnimationInfo info = null;
        if (equipmentID != EquipmentID.None)
        {
            List<int> removeAbleEquipmentList = EquipmentModel.instance.GetRemoveAbleList(1);
            if (removeAbleEquipmentList != null && removeAbleEquipmentList.Count > 0)
            {
                EquipmentModel.instance.RemoveFromBackpack(removeAbleEquipmentList);
            }
            EquipmentInfo equipmentInfo = new EquipmentInfo(equipmentID, slotNumber, 0, equipmentID);
            EquipmentModel.instance.AddToBackpack(equipmentInfo);
            AchievementModel.instance.AddProgress(AchievementType.EquipmentCollected, 1);
            // Backpack listeners are notified with EquipmentAction.Add after the item has been
            // added.
            if (EquipmentModel.instance.UpdatedBackpack != null)
            {
                EquipmentModel.instance.UpdatedBackpack(EquipmentAction.Add, equipmentInfo);
            }
            int rarity = (equipmentInfo != null) ? equipmentInfo.rarity : 2;
            string rarityString = string.Empty;
            if (rarity == 2)
            {
                rarityString = GHTool.Format("<#5F8EED>" + GHTool.Format(LocalizationModel.GetLocalizedString("RARE"), string.Empty) + "</color>");
            }
            else if (rarity == 3)
            {
                rarityString = GHTool.Format("<#F9D224>" + GHTool.Format(LocalizationModel.GetLocalizedString("LEGENDARY"), string.Empty) + "</color>");
            }
            string name = rarityString + "\n" + LocalizationModel.GetLocalizedString(GHTool.GetEnumString(equipmentInfo.equipmentID));
            info = new RewardAnimationInfo(RewardAnimationType.Equipment, name, GHTool.GetEnumString(equipmentInfo.equipmentID), null, rarity);
        }
        else
        {
            GHDebug.LogError("Reward Reponse was null, equipment not rewarded");
        }

        return info;
    }

    /// <summary>
    /// Maps the server's item_type strings to ShopItemID. crate1, crate2 and crate3 all map to
    /// Chests, and any other string, including an empty one, gives None.
    /// </summary>
    private ShopItemID ConvertServerToShopItem(string val)
    {
        if (val == "pet")
        {
            return ShopItemID.Pet;
        }
        else if (val == "relics")
        {
            return ShopItemID.Relics;
        }
        else if (val == "equipment")
        {
            return ShopItemID.Equipment;
        }
        else if (val == "weapon")
        {
            return ShopItemID.HelperWeapon;
        }
        else if (val == "premium_weapon")
        {
            return ShopItemID.HelperWeaponUpgrade;
        }
        else if (val == "item")
        {
            return ShopItemID.Perk;
        }
        else if (val == "skill_point")
        {
            return ShopItemID.SkillPoint;
        }
        else if (val == "crate1")
        {
            return ShopItemID.Chests;
        }
        else if (val == "crate2")
        {
            return ShopItemID.Chests;
        }
        else if (val == "crate3")
        {
            return ShopItemID.Chests;
        }
        return ShopItemID.None;
    }

    /// <summary>
    /// Maps the server's perk type strings to PerkID. An unknown string gives PerkID.None, which
    /// ProcessRewards still passes to AddPerkCredit but does not animate.
    /// </summary>
    private PerkID ConvertServerToPerkID(string val)
    {
        if (val == "make_it_rain")
        {
            return PerkID.MakeItRain;
        }
        else if (val == "make_it_rain_clan")
        {
            return PerkID.ClanMakeItRain;
        }
        else if (val == "doom")
        {
            return PerkID.Doom;
        }
        else if (val == "mana_potion")
        {
            return PerkID.ManaPotion;
        }
        else if (val == "power_of_swiping")
        {
            return PerkID.PowerOfSwipe;
        }
        else if (val == "double_damage")
        {
            return PerkID.DoubleDamage;
        }
        return PerkID.None;
    }

    void UpdateShopItemInfo(ShopItemInfo itemInfo)
    {
    }

    private void HandlerBuyFail(ServerResponse response)
    {
        if (!response.IsSuccess)
        {
            return;
        }

        if (!response.GetValueOrDefault<bool>("did_purchase", false))
        {
        }
    }

    /// <summary>
    /// Index must be 0 to 2; returns null when the chest id has no display row, the rows have not
    /// been loaded or no shop list has set the id yet.
    /// </summary>
    public ShopChestInfo GetChestInfo(int index)
    {
        ShopChestInfo chestInfo = null;
        if (chestIDs[index] != null && allShopChestInfo.ContainsKey(chestIDs[index]))
        {
            chestInfo = allShopChestInfo[chestIDs[index]];
        }
        return chestInfo;
    }
}

/// <summary>
/// A single shop slot as parsed from the server, with its localized display strings;
/// ShopPanelItemScript keeps one per slot and replaces it when a refresh for the same itemShopSlot
/// arrives.
/// </summary>
public class ShopItemInfo
{
    public ShopItemID shopItemID;
    /// <summary>
    /// -1 lies outside the 0 to 5 range that ParseList assigns.
    /// </summary>
    public int itemShopSlot = -1;
    public string itemServerName = string.Empty;
    public string itemIconStringID = string.Empty;
    public string itemNameText = string.Empty;
    public string itemStatsText = string.Empty;
    public string itemDescText = string.Empty;
    public double level = -1;
    public int cost = 99999;
    public int itemsLeft = -1;

    public ShopItemInfo() { }

    /// <summary>
    /// Sets every field except itemIconStringID, which keeps its current value.
    /// </summary>
    public void Init(int slotNumber, ShopItemID shopItemType, string itemServerName, string itemName, string statsText, string descText, double level, int cost, int itemsLeft)
    {
        this.shopItemID = shopItemType;
        this.itemShopSlot = slotNumber;
        this.itemServerName = itemServerName;
        this.itemNameText = itemName;
        this.itemStatsText = statsText;
        this.itemDescText = descText;
        this.level = level;
        this.cost = cost;
        this.itemsLeft = itemsLeft;
    }

    /// <summary>
    /// Prints type, cost and stock, for example [Pet: 250,1].
    /// </summary>
    public override string ToString()
    {
        return string.Format("[{0}: {1},{2}]", shopItemID, cost, itemsLeft);
    }
}


/// <summary>
/// Display data for one chest, built from a ShopDisplayInfo row. The constructor keeps only the
/// content kinds with a positive count, in a fixed order, as two parallel lists that share length
/// and index.
/// </summary>
[System.Serializable]
public class ShopChestInfo
{
    public string itemID;
    public string chestID;
    public int chestType;    
    public int cost;
    public int totalItems;

    public List<ShopChestContentType> topChestContentTypes = new List<ShopChestContentType>();
    public List<int> topChestContentCounts = new List<int>();

    /// <summary>
    /// The order is equipmentLegendary, skillPoints, petsLvl5, weapons, equipmentRare, petsLvl1.
    /// For example, counts 0, 5, 0, 0, 2, 0 give the types skillPoints and equipmentRare with
    /// counts 5 and 2, and a row with no positive count gives two empty lists.
    /// </summary>
    public ShopChestInfo(string _itemID, string _chestID, int _chestType, int _cost, int _totalItems, int _equipmentLegendary, int _skillPoints, int _petsLvl5, int _weapons, int _equipmentRare, int _petsLvl1)
    {
        itemID = _itemID;
        chestID = _chestID;
        chestType = _chestType;
        cost = _cost;
        totalItems = _totalItems;
        if (_equipmentLegendary > 0)
        {
            topChestContentTypes.Add(ShopChestContentType.equipmentLegendary);
            topChestContentCounts.Add(_equipmentLegendary);
        } 
        if (_skillPoints > 0)
        {
            topChestContentTypes.Add(ShopChestContentType.skillPoints);
            topChestContentCounts.Add(_skillPoints);
        }
        if (_petsLvl5 > 0)
        {
            topChestContentTypes.Add(ShopChestContentType.petsLvl5);
            topChestContentCounts.Add(_petsLvl5);
        }
        if (_weapons > 0)
        {
            topChestContentTypes.Add(ShopChestContentType.weapons);
            topChestContentCounts.Add(_weapons);
        }
        if (_equipmentRare > 0)
        {
            topChestContentTypes.Add(ShopChestContentType.equipmentRare);
            topChestContentCounts.Add(_equipmentRare);
        }
        if (_petsLvl1 > 0)
        {
            topChestContentTypes.Add(ShopChestContentType.petsLvl1);
            topChestContentCounts.Add(_petsLvl1);
        }
    }
}
