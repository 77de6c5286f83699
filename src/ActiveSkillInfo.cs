using System;
using UnityEngine;

/// <summary>
/// One active skill as a row of the ActiveSkillInfo doc gives it: the sword master level it can
/// be learnt at, its top level, the gold of its first level, its mana cost, duration, cooldown and
/// amount (at level 1, and added each level after). Also its timers: the seconds it still runs,
/// and the seconds of cooldown that follow once it stops.
/// </summary>
public class ActiveSkillInfo
{
    public ActiveSkillID skillID;
    public int unlockLevel;
    public int maxLevel;
    public double cost;
    public float mana;
    public float duration;
    public float cooldown;
    public double amount;
    public double amountPerLevel;
    /// <summary>
    /// Seconds the skill still runs; 0 or less when it is not active.
    /// </summary>
    public float activeTimer;
    /// <summary>
    /// Seconds of cooldown left; they run down once the skill has stopped running.
    /// </summary>
    public float cooldownTimer;

    public ActiveSkillInfo(ActiveSkillID skillID, InfoDoc doc, int row)
    {
        this.skillID = skillID;
        unlockLevel = doc.TryGetCellOrDefault(row, "UnlockLevel", 1);
        maxLevel = doc.TryGetCellOrDefault(row, "MaxLevel", 1);
        cost = doc.TryGetCellOrDefault(row, "Cost", 0d);
        mana = doc.TryGetCellOrDefault(row, "Mana", 0f);
        duration = doc.TryGetCellOrDefault(row, "Duration", 0f);
        cooldown = doc.TryGetCellOrDefault(row, "Cooldown", 0f);
        amount = doc.TryGetCellOrDefault(row, "Amount", 0d);
        amountPerLevel = doc.TryGetCellOrDefault(row, "AmountPerLevel", 0d);
    }

    /// <summary>
    /// With false, the base duration of the doc; with true, plus the skill's SkillDuration bonus.
    /// </summary>
    public float GetDuration(bool withBonus)
    {
        if (!withBonus)
            return duration;
        return duration + (float)GetBonus("SkillDuration");
    }

    /// <summary>
    /// The doc's mana cost less the skill's SkillMana bonus, never below 0.
    /// </summary>
    public float GetManaCost()
    {
        return Mathf.Max(0f, mana - (float)GetBonus("SkillMana"));
    }

    /// <summary>
    /// Gold to go from the level to the next: the doc's cost, times activeSkillCostMult for each
    /// level already had.
    /// </summary>
    public double GetUpgradeCost(int level)
    {
        return cost * Math.Pow(ServerVarsModel.activeSkillCostMult, level);
    }

    /// <summary>
    /// The amount at a level (0 before the skill is learnt), times the skill's SkillAmount bonus.
    /// </summary>
    public double GetAmount(int level)
    {
        if (level <= 0)
            return 0;
        return (amount + amountPerLevel * (level - 1)) * Singleton<BonusModel>.instance.GetActiveSkillBonus(skillID);
    }

    // The skill's own bonus of a kind (BurstDamageSkillMana, TapBoostSkillDuration, ...); 0 for a
    // kind the skill has none of.
    private double GetBonus(string kind)
    {
        BonusType bonusType;
        if (!Enum.TryParse(skillID + kind, out bonusType))
            return 0;
        return Singleton<BonusModel>.instance.GetBonus(bonusType);
    }
}
