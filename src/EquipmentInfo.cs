/*
 * Describes one equipment item, either as a master template or as a backpack instance. The
 * template constructor fills the static stats; the four-argument constructor copies them from the
 * model's template for that ID. GetSaveDict stores only per-instance state (IDs, flags and level).
 * LoadSaveDict restores that state and refills the static stats from the template. The bonus is a
 * category coefficient times (base plus increment times level). Feedability and equippability are
 * derived from the equipped, locked and feeding flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentInfo
{
    public EquipmentCategory category { get; private set; }
    public EquipmentID equipmentID { get; private set; }
    public EquipmentID lookID { get; private set; }
    public int uniqueID { get; private set; }
    public BonusType bonusType { get; private set; }
    /// <summary>
    /// Private, yet the copy and on-demand constructors read another instance's values, which C#
    /// allows within the same class. -1 marks "no stats".
    /// </summary>
    double attributeBase;
    double attributeInc;
    public int rarity { get; private set; }
    public int level { get; private set; }
    public bool locked { get; private set; }
    public bool equipped { get; private set; }
    public bool hidden { get; private set; }
    public bool feeding { get; private set; }
    public bool isNew { get; private set; }

    //The equipment in the backpack are decalres, but let's just have the empty value set as well for future use.
    public EquipmentInfo()
    {
        category = EquipmentCategory.None;
        equipmentID = EquipmentID.None;
        bonusType = BonusType.None;
        attributeBase = -1;
        attributeInc = -1;
        rarity = -1;

        uniqueID = -1;
        level = -1;
        locked = false;
        equipped = false;
        hidden = false;
        feeding = false;
        isNew = true;

        lookID = EquipmentID.None;
    }

    //This is the copy constructor
    public EquipmentInfo(EquipmentInfo iEquipmentInfo)
    {
        category = iEquipmentInfo.category;
        equipmentID = iEquipmentInfo.equipmentID;
        bonusType = iEquipmentInfo.bonusType;
        attributeBase = iEquipmentInfo.attributeBase;
        attributeInc = iEquipmentInfo.attributeInc;
        rarity = iEquipmentInfo.rarity;
        uniqueID = iEquipmentInfo.uniqueID;
        level = iEquipmentInfo.level;
        locked = iEquipmentInfo.locked;
        equipped = iEquipmentInfo.equipped;
        hidden = iEquipmentInfo.hidden;
        feeding = iEquipmentInfo.feeding;
        isNew = iEquipmentInfo.isNew;
        lookID = iEquipmentInfo.lookID;
    }

    //Template Constructor.  Used only intially when creating the master version of the equipment
    public EquipmentInfo(EquipmentCategory iCategory, EquipmentID iEquipmentID, BonusType bonusType, float iAttributeBase, float _attributeInc, int iRarity)
    {
        category = iCategory;
        equipmentID = iEquipmentID;
        this.bonusType = bonusType;
        attributeBase = iAttributeBase;
        attributeInc = _attributeInc;
        rarity = iRarity;

        uniqueID = -1;
        level = -1;
        locked = false;
        equipped = false;
        hidden = false;
        feeding = false;
        isNew = true;

        // A template's look is the item itself.
        lookID = iEquipmentID;
    }

    //Constructor for when you need to create an object on demand.  Receives only the important values and creates the object off the EquipmentInfo lookup
    public EquipmentInfo(EquipmentID iEquipmentID, int iUniqueID, int iLevel, EquipmentID iLookID)
    {
        equipmentID = iEquipmentID;
        uniqueID = iUniqueID;
        level = iLevel;
        lookID = iLookID;
        // An ID with no template leaves category None, rarity -1 and both attributes at -1.
        EquipmentInfo templateInfo = Singleton<EquipmentModel>.instance.GetEquipmentInfo(iEquipmentID);
        if (templateInfo != null)
        {
            category = templateInfo.category;
            bonusType = templateInfo.bonusType;
            attributeBase = templateInfo.attributeBase;
            attributeInc = templateInfo.attributeInc;
            rarity = templateInfo.rarity;
        }
        else
        {
            category = EquipmentCategory.None;
            bonusType = BonusType.None;
            attributeBase = -1;
            attributeInc = -1;
            rarity = -1;
        }
        locked = false;
        equipped = false;
        hidden = false;
        feeding = false;
        isNew = true;
    }

    /// <summary>
    /// feeding, category, bonusType, rarity and the attributes are not saved; LoadSaveDict rebuilds
    /// them.
    /// </summary>
    public Dictionary<string, object> GetSaveDict()
    {
        Dictionary<string, object> saveDict = new Dictionary<string, object>();

        saveDict["equipmentID"] = equipmentID;
        saveDict["lookID"] = lookID;
        saveDict["uniqueID"] = uniqueID;
        saveDict["equipped"] = equipped;
        saveDict["locked"] = locked;
        saveDict["hidden"] = hidden;
        saveDict["level"] = level;
        saveDict["isNew"] = isNew;

        return saveDict;
    }

    public void LoadSaveDict(Dictionary<string, object> saveDict)
    {
        // Each value must be boxed as exactly the type it is unboxed to: a stored long or double
        // would throw InvalidCastException. Missing keys keep the current values.
        if (saveDict.ContainsKey("equipmentID")) equipmentID = (EquipmentID)(int)saveDict["equipmentID"];
        if (saveDict.ContainsKey("lookID")) lookID = (EquipmentID)(int)saveDict["lookID"];
        if (saveDict.ContainsKey("uniqueID")) uniqueID = (int)saveDict["uniqueID"];
        if (saveDict.ContainsKey("equipped")) equipped = (bool)saveDict["equipped"];
        if (saveDict.ContainsKey("locked")) locked = (bool)saveDict["locked"];
        if (saveDict.ContainsKey("hidden")) hidden = (bool)saveDict["hidden"];
        if (saveDict.ContainsKey("level")) level = (int)saveDict["level"];
        if (saveDict.ContainsKey("isNew")) isNew = (bool)saveDict["isNew"];

        // Unlike the four-argument constructor, this line has no fallback, so the loaded
        // equipmentID needs an existing template.
        EquipmentInfo templateInfo = Singleton<EquipmentModel>.instance.GetEquipmentInfo(equipmentID);
        category = templateInfo.category;
        bonusType = templateInfo.bonusType;
        attributeBase = templateInfo.attributeBase;
        attributeInc = templateInfo.attributeInc;
        rarity = templateInfo.rarity;

        // The flag is never saved, so a loaded item never starts as feeding.
        feeding = false;
    }

    /// <summary>
    /// thisLevel -100 means "use this item's level", so other levels can be previewed. Categories
    /// outside the switch keep a coefficient of 1.0. For example, base 2, increment 0.5, level 4
    /// and coefficient 1.5 give 1.5 × (2 + 2) = 6. iRound rounds to 2 decimals.
    /// </summary>
    public double GetBonusAmount(bool iRound = false, int thisLevel = -100)
    {
        double starCoefficient = 1.0;
        switch (category)
        {
            case EquipmentCategory.Aura:
                starCoefficient = Singleton<BonusModel>.instance.GetBonus(BonusType.AuraBoost);
                break;
            case EquipmentCategory.Hat:
                starCoefficient = Singleton<BonusModel>.instance.GetBonus(BonusType.HelmetBoost);
                break;
            case EquipmentCategory.Slash:
                starCoefficient = Singleton<BonusModel>.instance.GetBonus(BonusType.SlashBoost);
                break;
            case EquipmentCategory.Suit:
                starCoefficient = Singleton<BonusModel>.instance.GetBonus(BonusType.ArmorBoost);
                break;
            case EquipmentCategory.Weapon:
                starCoefficient = Singleton<BonusModel>.instance.GetBonus(BonusType.SwordBoost);
                break;
        }

        int lvl = thisLevel;
        if (thisLevel == -100) lvl = level;
        double temp = (starCoefficient * (attributeBase + (attributeInc * lvl)));
        if (iRound)
            return System.Math.Round(temp, 2);
        else
            return temp;
    }

    /// <summary>
    /// Equipped, locked and in-flight items cannot be fed.
    /// </summary>
    public bool IsFeedable()
    {
        if (!equipped && !locked && !feeding)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Locked items stay equippable; only equipped or feeding items are refused.
    /// </summary>
    public bool IsEquippable()
    {
        if (!equipped && !feeding)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ToggleLock()
    {
        locked = !locked;
    }

    public void Equip(bool iEquip)
    {
        // Equipping or unequipping always clears hidden, then passes the item and the same flag to
        // the model's ApplyEquipmentBonus.
        hidden = false;
        equipped = iEquip;

        Singleton<EquipmentModel>.instance.ApplyEquipmentBonus(this, iEquip);
    }

    public void Feeding(bool iFeed)
    {
        feeding = iFeed;
    }

    /// <summary>
    /// The rarity number itself, e.g. 3 for rarity 3; -1 for an item without a template.
    /// </summary>
    public int GetDiamondsForFeeding()
    {
        return rarity;
    }

    public void SetLook(EquipmentID iNewLook)
    {
        lookID = iNewLook;
    }

    public void MarkAsSeen()
    {
        this.isNew = false;
    }
}
