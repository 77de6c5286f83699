/*
 * Keeps a running total for each BonusType built from named contributions. Each identifier holds
 * one BonusContainer, whose amount is summed into or multiplied into its type's total depending on
 * IsBonusTypeAdditive. Setting an identifier again first undoes its old contribution, so each
 * total matches the containers currently held. Readers get totals through GetBonus, and listeners
 * are notified through bonusUpdatedDelegate once the game has loaded. The rest builds display
 * strings and combines server base values with bonuses for specific features.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BonusModel : Singleton<BonusModel>
{
    /// <summary>
    /// Called with the type and its GetBonus value after a change, but only when GameController
    /// reports the game loaded and the caller asked to broadcast.
    /// </summary>
    public System.Action<BonusType, double> bonusUpdatedDelegate;

    /// <summary>
    /// Holds a sum for additive types starting at 0, and a product for the others starting at 1.
    /// </summary>
    private Dictionary<BonusType, double> allBonuses = new Dictionary<BonusType, double>(GHComparers.BonusTypeComparer);    
    /// <summary>
    /// Maps each identifier to its current contribution. One identifier belongs to one type at a
    /// time.
    /// </summary>
    private Dictionary<string, BonusContainer> allBonusContainers = new Dictionary<string, BonusContainer>();
    /// <summary>
    /// A reverse index from type to identifiers, which ResetBonus uses to drop all of a type's
    /// containers.
    /// </summary>
    private Dictionary<BonusType, HashSet<string>> allBonusContainersPerType = new Dictionary<BonusType, HashSet<string>>(GHComparers.BonusTypeComparer);

    void Awake()
    {
        // Resetting at Awake creates a key for every BonusType in both dictionaries before any
        // lookup indexes them.
        ResetAllBonuses();
    }

    public double GetBonus(BonusType bonusType)
    {
        // ArtifactDamage is the only additive type that IsBonusTypePercentage reports true, so
        // only it gets 1 added. Contributions of 0.5 and 0.25 total 0.75, which returns 1.75.
        // Other additive types return the raw sum, and multiplicative types the raw product.
        if(IsBonusTypePercentage(bonusType) && IsBonusTypeAdditive(bonusType))
        {
            return 1 + allBonuses[bonusType];
        }
        return allBonuses[bonusType];
    }

    /// <summary>
    /// Returns the bonus stored under identifier, or the neutral value of defaultType if there is none.
    /// </summary>
    /// <returns>The bonus.</returns>
    /// <param name="identifier">Container identifier.</param>
    public double GetBonus(string identifier, BonusType defaultType = default(BonusType))
    {        
        if (allBonusContainers.ContainsKey(identifier))
        {
            // This returns the single container's own amount, not the total for its type.
            BonusContainer bonusContainer = allBonusContainers[identifier];
            if(IsBonusTypePercentage(bonusContainer.type) && IsBonusTypeAdditive(bonusContainer.type))
            {
                return 1 + bonusContainer.amount;
            }
            return bonusContainer.amount;
        }
        else
        {
            // With no container, the default is 1 for percentage and multiplicative types and 0
            // for the other additive ones, matching the neutral value GetBonus(BonusType) would return.
            if(IsBonusTypePercentage(defaultType) || !IsBonusTypeAdditive(defaultType))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    public HashSet<string> GetAllBonusIDs(BonusType bonusType)
    {
        // The stored set itself is returned, so it changes as bonuses are added or removed.
        return allBonusContainersPerType[bonusType];
    }

    public void ModifyOrRemoveBonus(BonusType bonusType, double value, string identifier, bool broadcastDelegate = true)
    {
        // A zero or negative value removes the identifier instead, so callers clear a bonus by
        // passing 0.
        if(value <= 0)
        {
            RemoveBonus(identifier, broadcastDelegate);
        }
        else
        {
            ModifyBonus(bonusType, value, identifier, broadcastDelegate);
        }
    }

    public void ModifyBonus(BonusType bonusType, double value, string identifier, bool broadcastDelegate = true)
    {
        // Non-positive values are refused because removal undoes a multiplicative factor by
        // dividing, and a zero factor could not be divided back out. In test mode an alert is
        // shown, and otherwise the call does nothing.
        if (value <= 0)
        {
            if (GameModel.isTestMode)
            {
                PanelModel.instance.CreateAlertPanel("ERROR", identifier + ": Bonus value must be greater than 0", null, null);
            }
            return;
        }
        
        // The old contribution is undone first, so repeating an identifier replaces its value
        // instead of stacking it. With additive 0.2 then 0.3, the total goes 0.2, 0, 0.3. If the
        // identifier moves to a new type, the old type gets no broadcast.
        RemoveBonus(identifier, false);

        if (IsBonusTypeAdditive(bonusType))
        {
            allBonuses[bonusType] += value;
        }
        else
        {
            // Factors 2 and 1.5 give a total of 3, and removing the 2 later divides it back to
            // 1.5.
            allBonuses[bonusType] *= value;
        }
        allBonusContainers[identifier] = new BonusContainer(value, bonusType);
        allBonusContainersPerType[bonusType].Add(identifier);

        if(bonusUpdatedDelegate != null && GameController.isGameLoaded && broadcastDelegate)
        {
            bonusUpdatedDelegate(bonusType, GetBonus(bonusType));
        }
    }

    public void RemoveBonus(string identifier, bool broadcastDelegate = true)
    {
        if (allBonusContainers.ContainsKey(identifier))
        {
            BonusContainer bonusContainer = allBonusContainers[identifier];
            if (IsBonusTypeAdditive(bonusContainer.type))
            {
                // Subtracting or dividing by the stored amount exactly reverses what ModifyBonus
                // applied for the same type.
                allBonuses[bonusContainer.type] -= bonusContainer.amount;
            }
            else
            {
                allBonuses[bonusContainer.type] /= bonusContainer.amount;
            }
            allBonusContainers.Remove(identifier);
            allBonusContainersPerType[bonusContainer.type].Remove(identifier);

            if (bonusUpdatedDelegate != null && GameController.isGameLoaded && broadcastDelegate)
            {
                bonusUpdatedDelegate(bonusContainer.type, GetBonus(bonusContainer.type));
            }
        }
    }

    public void ResetBonus(BonusType bonusType, bool broadcastDelegate = true)
    {
        // The first reset of a type creates its identifier set. Later resets remove that type's
        // containers from the identifier map.
        if (allBonusContainersPerType.ContainsKey(bonusType))
        {
            foreach (var key in allBonusContainersPerType[bonusType])
            {
                allBonusContainers.Remove(key);
            }
            allBonusContainersPerType[bonusType].Clear();
        }
        else
        {
            allBonusContainersPerType[bonusType] = new HashSet<string>();
        }

        // The total is set straight to its neutral value rather than undoing each container.
        if(IsBonusTypeAdditive(bonusType))
        {
            allBonuses[bonusType] = 0;
        }
        else
        {
            allBonuses[bonusType] = 1;
        }

        if (bonusUpdatedDelegate != null && GameController.isGameLoaded && broadcastDelegate)
        {
            bonusUpdatedDelegate(bonusType, GetBonus(bonusType));
        }
    }

    public void ResetAllBonuses(bool broadcastDelegate = true)
    {
        // Walks every enum value, which is what guarantees each type has a key.
        foreach(BonusType bonusType in Enum.GetValues(typeof(BonusType)))
        {
            ResetBonus(bonusType, broadcastDelegate);
        }
    }

    /// <summary>
    /// Listed types sum their contributions, and every other type multiplies them.
    /// </summary>
    public bool IsBonusTypeAdditive(BonusType type)
    {
        switch (type)
        {
            case BonusType.ArtifactDamage:
            case BonusType.BossTimer:
            case BonusType.BurstDamageSkillMana:
            case BonusType.ChestChance:
            case BonusType.CritBoostSkillDuration:
            case BonusType.CritBoostSkillMana:
            case BonusType.CritChance:
            case BonusType.DoubleFairyChance:
            case BonusType.Goldx10Chance:
            case BonusType.HandOfMidasSkillDuration:
            case BonusType.HandOfMidasSkillMana:
            case BonusType.HelperBoostSkillDuration:
            case BonusType.HelperBoostSkillMana:
            case BonusType.HelperUpgradeCost:
            case BonusType.HelperQTECount:
            case BonusType.InactiveAdvance:
            case BonusType.ManaPoolCap:
            case BonusType.ManaRegen:
            case BonusType.ManaMonsterMana:
            case BonusType.ManaTapRegen:
            case BonusType.Memory:
            case BonusType.MonsterCountPerStage:
            case BonusType.PetDamage:
            case BonusType.PetBossCount:
			case BonusType.PetQTEGold:
			case BonusType.PetOfflineDamage:
            case BonusType.ShadowCloneSkillDuration:
            case BonusType.ShadowCloneSkillMana:
            case BonusType.SplashDamage:
            case BonusType.TapBoostSkillDuration:
            case BonusType.TapBoostSkillMana:
            case BonusType.TapDamageFromHelpers:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// This returns false for the listed types and true for every other type. The result matters
    /// only in the two GetBonus methods.
    /// </summary>
    public bool IsBonusTypePercentage(BonusType type)
    {
        switch (type)
        {
            case BonusType.BossTimer:
            case BonusType.BurstDamageSkillMana:
            case BonusType.ChestChance:
            case BonusType.CritBoostSkillDuration:
            case BonusType.CritBoostSkillMana:
            case BonusType.CritChance:
			case BonusType.DoubleFairyChance:
            case BonusType.Goldx10Chance:
            case BonusType.HandOfMidasSkillDuration:
            case BonusType.HandOfMidasSkillMana:
            case BonusType.HelperBoostSkillDuration:
            case BonusType.HelperBoostSkillMana:
            case BonusType.HelperUpgradeCost:
            case BonusType.HelperQTECount:
            case BonusType.InactiveAdvance:
            case BonusType.ManaPoolCap:
            case BonusType.ManaRegen:
            case BonusType.ManaMonsterMana:
            case BonusType.ManaTapRegen:
            case BonusType.Memory:
            case BonusType.MonsterCountPerStage:
            case BonusType.MonsterHP:
            case BonusType.PetDamage:
            case BonusType.PetBossCount:
            case BonusType.PetQTEGold:
            case BonusType.PetOfflineDamage:
            case BonusType.ShadowCloneSkillDuration:
            case BonusType.ShadowCloneSkillMana:
            case BonusType.SplashDamage:
            case BonusType.TapBoostSkillDuration:
            case BonusType.TapBoostSkillMana:
			case BonusType.TapDamageFromHelpers:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Bonus amount, eg +90
    /// </summary>
    /// <returns>The formatted bonus amount.</returns>
    /// <param name="type">Type.</param>
    public string GetBonusDisplayStringPrefix(double amount, BonusType type, string prefixColourString = null)
    {
        var builder = new StringBuilder();

        // Percent types display the amount times 100 with a "%" sign, so 0.25 shows as 25%.
        var isPercent = false;
        switch (type)
        {
            case BonusType.Memory:
            case BonusType.PetDamage:
			case BonusType.CritChance:
			case BonusType.DoubleFairyChance:
            case BonusType.ArtifactDamage:
            case BonusType.ChestChance:
            case BonusType.Goldx10Chance:
            case BonusType.HelperUpgradeCost:
			case BonusType.PetOfflineDamage:
			case BonusType.TapDamageFromHelpers:

                isPercent = true;
                break;
        }

        // Time types get an "s" suffix, and all other types show the bare short number.
        var isTime = false;
        switch (type)
        {
            case BonusType.BossTimer:
            case BonusType.CritBoostSkillDuration:
            case BonusType.HandOfMidasSkillDuration:
            case BonusType.HelperBoostSkillDuration:
            case BonusType.ShadowCloneSkillDuration:
            case BonusType.TapBoostSkillDuration:

                isTime = true;
                break;            
        }

        if (!string.IsNullOrEmpty(prefixColourString))
        {
            // The colour tag is opened here and closed at the end only when a prefix string is
            // given.
            builder.Append(prefixColourString);
        }
        
        if(IsBonusTypeAdditive(type))
        {
            // These additive types show "-", other additive types show "+", and multiplicative
            // types show "x". So ArtifactDamage 0.25 shows "+" with 25%, and BossTimer 5 shows "-"
            // with 5s.
            if (type == BonusType.BossTimer || type == BonusType.MonsterCountPerStage || type == BonusType.HelperUpgradeCost
                || type ==  BonusType.BurstDamageSkillMana || type == BonusType.TapBoostSkillMana || type == BonusType.ShadowCloneSkillMana
                || type == BonusType.HelperBoostSkillMana || type == BonusType.HandOfMidasSkillMana || type == BonusType.CritBoostSkillMana)
            {
                builder.Append("-");
            }
            else
            {
                builder.Append("+");
            }
        }
        else
        {
            builder.Append("x");
        }

        if (isPercent)
        {
            builder.Append(GHTool.ShowDoubleInShortString(amount * 100f, true) + "%");
        }
        else if(isTime)
        {
            builder.Append(GHTool.ShowDoubleInShortString(amount, true) + "s");
        }
        else
        {
            builder.Append(GHTool.ShowDoubleInShortString(amount, true));
        }

        if (!string.IsNullOrEmpty(prefixColourString))
        {
            builder.Append("</color>");
        }

        return builder.ToString();
    }

    public string GetBonusDisplayString(double amount, BonusType type, string prefixColourString = null)
    {
        // The localization key is BONUS_ followed by the type's enum string.
        return GetBonusDisplayStringPrefix(amount, type, prefixColourString) + " " + LocalizationModel.GetLocalizedString("BONUS_" + GHTool.GetEnumString(type));
    }

    public string DebugGetAllBonuses()
    {
        string bonusesString = "Bonuses:";
        // Lists every container with its type, identifier and amount. Types with empty sets add no
        // lines.
        foreach(BonusType bonusType in allBonusContainersPerType.Keys)
        {
            foreach (string key in allBonusContainersPerType[bonusType])
            {
                bonusesString += "\n" + GHTool.GetEnumString(bonusType) + " : " + key + " : " + allBonusContainers[key].amount;
            }
        }
        return bonusesString;
    }

    public float Get10xGoldChance()
    {
        // Goldx10Chance is additive and not a percentage type, so its raw sum is added to the
        // server base chance.
        return ServerVarsModel.goldx10Chance + (float)BonusModel.instance.GetBonus(BonusType.Goldx10Chance);
    }

    public float GetChestersonChance()
    {
        return ServerVarsModel.chestersonChance + (float)BonusModel.instance.GetBonus(BonusType.ChestChance);
    }

    public double GetChestersonMultiplier()
    {
        // ChestAmount is multiplicative, so with no contributions the factor is 1 and the server
        // value passes through unchanged.
        return ServerVarsModel.treasureGold * BonusModel.instance.GetBonus(BonusType.ChestAmount);
    }

    public float GetMultiMonsterChance()
    {
        // This chance comes from the skill tree talent, not from any stored bonus.
        var chance = (float)(ServerVarsModel.multiMonsterBaseChance + SkillTreeModel.instance.GetCurrentTalentAmount(TalentID.MultiMonsters));
        return chance;
    }

    public double GetActiveSkillBonus(ActiveSkillID skillID)
    {
        // Skills without a mapped type keep the neutral factor 1. The mapped *SkillAmount types
        // are multiplicative, so they also return 1 with no contributions.
        double activeSkillBonus = 1d;

        switch (skillID)
        {
            case ActiveSkillID.BurstDamage: activeSkillBonus = GetBonus(BonusType.BurstDamageSkillAmount); break;
            case ActiveSkillID.CritBoost: activeSkillBonus = GetBonus(BonusType.CritBoostSkillAmount); break;
            case ActiveSkillID.TapBoost: activeSkillBonus = GetBonus(BonusType.TapBoostSkillAmount); break;
            case ActiveSkillID.HandOfMidas: activeSkillBonus = GetBonus(BonusType.HandOfMidasSkillAmount); break;
            case ActiveSkillID.HelperBoost: activeSkillBonus = GetBonus(BonusType.HelperBoostSkillAmount); break;
            case ActiveSkillID.ShadowClone: activeSkillBonus = GetBonus(BonusType.ShadowCloneSkillAmount); break;
            default: break;
        }

        return activeSkillBonus;
    }
}

/// <summary>
/// Holds one contribution's amount and the type it was applied to. RemoveBonus needs both to
/// reverse it.
/// </summary>
public class BonusContainer
{
    public double amount;
    public BonusType type;

    public BonusContainer(double amount, BonusType type)
    {
        this.amount = amount;
        this.type = type;
    }
}
