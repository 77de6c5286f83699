using System;
using System.Collections.Generic;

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

    public HelperInfo(HelperID ID)
    {
        this.ID = ID;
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
        throw new NotImplementedException();
    }

    public void RefreshUpgradeUIAmounts()
    {
        throw new NotImplementedException();
    }

    public int GetHelperImprovementLevelRequirement()
    {
        throw new NotImplementedException();
    }

    public int GetHelperPreviousImprovementLevelRequirement()
    {
        throw new NotImplementedException();
    }

    public double GetAdditionDamageMultiplierFromWeaponLevel(int weaponLevel)
    {
        throw new NotImplementedException();
    }
}
