using System;
using System.Collections.Generic;

/// <summary>
/// How a helper attacks; its damage bonus is the BonusType of the same name.
/// </summary>
public enum HelperType { None, Melee, Ranged, Spell }

/// <summary>
/// One helper (hero): its row of the HelperInfo doc, its skills, and the player's progress with
/// it (level, evolve stage, weapons, DPS).
/// </summary>
public class HelperInfo
{
    public HelperID ID { get; private set; }
    public int level;
    public int evolvedLevel;
    internal int weaponLevel;
    public List<HelperSkillInfo> helperSkills = new List<HelperSkillInfo>();

    public double currentDPS;
    /// <summary>
    /// This helper's share of all helpers' DPS, 0 to 1.
    /// </summary>
    public double dpsPercent;

    // Cost, DPS gain and level count of the next purchase, following the upgrade amount option.
    public double upgradeCost;
    public double upgradeDamage;
    public int upgradeLevel;

    // The doc's row: attack type, the gold the first level costs, the damage fraction each weapon
    // level adds, and the row's place (the unlock order).
    internal HelperType type;
    private double baseCost;
    private double weaponBonus;
    private int unlockOrder;

    public HelperInfo(HelperID ID, HelperType type, double baseCost, double weaponBonus, int unlockOrder)
    {
        this.ID = ID;
        this.type = type;
        this.baseCost = baseCost;
        this.weaponBonus = weaponBonus;
        this.unlockOrder = unlockOrder;
    }

    public int GetWeaponLevel()
    {
        return weaponLevel;
    }

    /// <summary>
    /// Skills still locked whose required level the helper has reached.
    /// </summary>
    public List<HelperSkillInfo> GetListOfBuyableSkills()
    {
        List<HelperSkillInfo> buyable = new List<HelperSkillInfo>();
        for (int i = 0; i < helperSkills.Count; i++)
        {
            if (!helperSkills[i].isUnlocked && level >= helperSkills[i].requiredLevel)
                buyable.Add(helperSkills[i]);
        }
        return buyable;
    }

    /// <summary>
    /// The gold that buying the given number of levels costs.
    /// </summary>
    public double GetUpgradeCost(int levels)
    {
        return GetUpgradeCost(level, levels);
    }

    /// <summary>
    /// Going from level L to L + 1 costs the doc's base cost times helperUpgradeBase^L, less the
    /// HelperUpgradeCost bonus (a fraction off); this sums that over the given number of levels.
    /// </summary>
    internal double GetUpgradeCost(int fromLevel, int levels)
    {
        double growth = ServerVarsModel.helperUpgradeBase;
        return baseCost * Math.Pow(growth, fromLevel) * (Math.Pow(growth, levels) - 1) / (growth - 1)
            * (1 - Singleton<BonusModel>.instance.GetBonus(BonusType.HelperUpgradeCost));
    }

    /// <summary>
    /// At an evolve level the next purchase is the evolve: one level at evolveCostMultiplier times
    /// its cost. Otherwise the levels the upgrade amount option buys.
    /// </summary>
    public void RefreshUpgradeUIAmounts()
    {
        upgradeLevel = GetLevelsToBuy();
        upgradeCost = GetUpgradeCost(upgradeLevel) * (IsAtEvolveLevel() ? ServerVarsModel.evolveCostMultiplier : 1);
        upgradeDamage = GetDPS(level + upgradeLevel) - GetDPS(level);
    }

    internal bool IsAtEvolveLevel()
    {
        return level == ServerVarsModel.helperEvolveLevel1 || level == ServerVarsModel.helperEvolveLevel2;
    }

    /// <summary>
    /// x10 and x100 stop at the next multiple of 10 or 100 when the round upgrades option is on;
    /// Max buys all the levels the gold pays for (at least one, to show its price). Levelling
    /// stops at each evolve level, where the evolve is bought on its own.
    /// </summary>
    private int GetLevelsToBuy()
    {
        if (IsAtEvolveLevel())
            return 1;
        OptionsController options = Singleton<OptionsController>.instance;
        int levels = 1;
        switch (options.upgradeAmount)
        {
            case UpgradeAmount.Upgrade10:
                levels = options.roundUpgrades ? 10 - level % 10 : 10;
                break;
            case UpgradeAmount.Upgrade100:
                levels = options.roundUpgrades ? 100 - level % 100 : 100;
                break;
            case UpgradeAmount.UpgradeMax:
                double gold = Singleton<PlayerModel>.instance.gold;
                double growth = ServerVarsModel.helperUpgradeBase;
                double firstCost = GetUpgradeCost(level, 1);
                levels = Math.Max(0, (int)Math.Floor(Math.Log(gold * (growth - 1) / firstCost + 1) / Math.Log(growth)));
                while (levels > 0 && GetUpgradeCost(level, levels) > gold)
                    levels--;
                while (GetUpgradeCost(level, levels + 1) <= gold)
                    levels++;
                levels = Math.Max(1, levels);
                break;
        }
        if (level < ServerVarsModel.helperEvolveLevel1)
            levels = Math.Min(levels, ServerVarsModel.helperEvolveLevel1 - level);
        else if (level < ServerVarsModel.helperEvolveLevel2)
            levels = Math.Min(levels, ServerVarsModel.helperEvolveLevel2 - level);
        return levels;
    }

    /// <summary>
    /// The next improvement level (HelperImprovementsInfo); past the doc's last row, that row's.
    /// </summary>
    public int GetHelperImprovementLevelRequirement()
    {
        List<int> levels = Singleton<HelperModel>.instance.improvementLevels;
        int count = GetImprovementCount(level);
        return count < levels.Count ? levels[count] : levels.Count > 0 ? levels[levels.Count - 1] : 0;
    }

    /// <summary>
    /// The last improvement level reached; 0 before the first.
    /// </summary>
    public int GetHelperPreviousImprovementLevelRequirement()
    {
        int count = GetImprovementCount(level);
        return count > 0 ? Singleton<HelperModel>.instance.improvementLevels[count - 1] : 0;
    }

    /// <summary>
    /// The damage fraction the given weapon level adds: the doc's weapon bonus a level.
    /// </summary>
    public double GetAdditionDamageMultiplierFromWeaponLevel(int weaponLevel)
    {
        return weaponLevel * weaponBonus;
    }

    /// <summary>
    /// Improvements (HelperImprovementsInfo rows) earned at or below the level.
    /// </summary>
    internal int GetImprovementCount(int atLevel)
    {
        List<int> levels = Singleton<HelperModel>.instance.improvementLevels;
        int count = 0;
        while (count < levels.Count && levels[count] <= atLevel)
            count++;
        return count;
    }

    /// <summary>
    /// DPS at a level: the base DPS a level, times the improvements earned; times one plus the
    /// weapon and weapon set bonuses; times the all-helper, attack type and all-damage bonuses.
    /// The base DPS is the base cost scaled down by dMGScaleDown, less helperInefficiency for each
    /// helper unlocked before it (counting at most maxHelperFormulaInt of them).
    /// </summary>
    internal double GetDPS(int atLevel)
    {
        HelperModel helperModel = Singleton<HelperModel>.instance;
        BonusModel bonusModel = Singleton<BonusModel>.instance;
        double damage = baseCost * ServerVarsModel.dMGScaleDown
            * (1 - (double)ServerVarsModel.helperInefficiency * Math.Min(unlockOrder, ServerVarsModel.maxHelperFormulaInt)) * atLevel;
        int improvements = GetImprovementCount(atLevel);
        for (int i = 0; i < improvements; i++)
            damage *= helperModel.improvementAmounts[i];
        damage *= 1 + GetAdditionDamageMultiplierFromWeaponLevel(weaponLevel) + helperModel.GetDamageBonusFromWeaponSetCount();
        return damage * bonusModel.GetBonus(BonusType.AllHelperDamage) * bonusModel.GetBonus(GetTypeBonus(type)) * bonusModel.GetBonus(BonusType.AllDamage);
    }

    internal static BonusType GetTypeBonus(HelperType helperType)
    {
        switch (helperType)
        {
            case HelperType.Melee: return BonusType.MeleeHelperDamage;
            case HelperType.Ranged: return BonusType.RangedHelperDamage;
            case HelperType.Spell: return BonusType.SpellHelperDamage;
            default: return BonusType.None;
        }
    }
}
