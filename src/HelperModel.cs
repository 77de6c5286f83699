using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The helpers (heroes) in unlock order, their skills, weapons and stories, and their DPS.
/// </summary>
public class HelperModel : Singleton<HelperModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    #region Delegates
    public Action<HelperInfo> HelperUpgradeDelegate;
    public Action<HelperInfo> AllHelperDPSChangedDelegate;
    public Action<HelperInfo, double> HelperDPSChangedDelegate;
    public Action<HelperInfo, double> HelperDPSPercentageChangedDelegate;
    public Action<HelperID, double> HelperImprovementChangedDelegate;
    public Action<HelperSkillInfo> HelperSkillUpdatedDelegate;
    public Action<HelperID> HelperWeaponLevelChangedDelegate;
    public Action UpdateNewIconStoryDelegate;
    #endregion

    /// <summary>
    /// Helpers whose story the player has unlocked, in unlock order.
    /// </summary>
    public List<HelperID> helperStoryUnlocked = new List<HelperID>();
    /// <summary>
    /// Full weapon sets: the lowest weapon level over all helpers.
    /// </summary>
    public int weaponSetCount { get; private set; }

    // Each full weapon set multiplies the helpers' damage by this much more (x10, x20, ...), as the
    // weapon panel says.
    private const int WEAPON_SET_MULTIPLIER = 10;
    // The helpers' DPS is dealt to the monster once a second.
    private const float ATTACK_INTERVAL = 1f;
    private float attackTimer;

    // In the HelperInfo doc's row order, which is the unlock order.
    private List<HelperInfo> helperInfos = new List<HelperInfo>();
    private Dictionary<HelperID, HelperInfo> helperInfoByID = new Dictionary<HelperID, HelperInfo>(GHComparers.HelperIDComparer);
    private Dictionary<int, HelperSkillInfo> helperSkillInfos = new Dictionary<int, HelperSkillInfo>();
    // DPS multipliers by the helper level that earns them: the HelperImprovementsInfo doc's rows.
    internal List<int> improvementLevels = new List<int>();
    internal List<double> improvementAmounts = new List<double>();

    void Awake()
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("HelperInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                HelperID helperID;
                HelperType type;
                double baseCost, weaponBonus;
                if (doc.TryGetCell<HelperID>(i, "HelperID", out helperID, false) && !helperInfoByID.ContainsKey(helperID)
                    && doc.TryGetCell<HelperType>(i, "HelperType", out type) && doc.TryGetCell<double>(i, "BaseCost", out baseCost)
                    && doc.TryGetCell<double>(i, "WeaponBonus", out weaponBonus))
                {
                    HelperInfo info = new HelperInfo(helperID, type, baseCost, weaponBonus, helperInfos.Count);
                    helperInfos.Add(info);
                    helperInfoByID.Add(helperID, info);
                }
            }
        }

        InfoDocs.LoadImprovements("HelperImprovementsInfo", improvementLevels, improvementAmounts);

        doc = InfoDocs.GetInfoDoc("HelperSkillInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                int skillID;
                HelperID owner;
                int requiredLevel;
                BonusType bonusType;
                double amount;
                if (doc.TryGetCell<int>(i, "SkillID", out skillID, false) && doc.TryGetCell<HelperID>(i, "Owner", out owner, false)
                    && doc.TryGetCell<int>(i, "RequiredLevel", out requiredLevel, false) && helperInfoByID.ContainsKey(owner)
                    && doc.TryGetCell<BonusType>(i, "BonusType", out bonusType) && doc.TryGetCell<double>(i, "Amount", out amount))
                {
                    HelperSkillInfo skill = new HelperSkillInfo(skillID, owner, requiredLevel, bonusType, amount);
                    helperSkillInfos[skillID] = skill;
                    helperInfoByID[owner].helperSkills.Add(skill);
                }
            }
        }

        Singleton<GameController>.instance.BonusModelLoadedDelegate += RefreshDPS;
        Singleton<BonusModel>.instance.bonusUpdatedDelegate += BonusUpdatedHandler;
        Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
    }

    /// <summary>
    /// Deals the helpers' DPS to the monster each second once the game has loaded.
    /// </summary>
    void Update()
    {
        if (!GameController.isGameLoaded)
            return;
        attackTimer += Time.deltaTime;
        if (attackTimer < ATTACK_INTERVAL)
            return;
        attackTimer -= ATTACK_INTERVAL;
        double dps = GetAllHelperDPS();
        if (dps > 0)
            Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(dps * ATTACK_INTERVAL, DamageType.Helper);
    }

    #region Infos
    public HelperInfo GetHelperInfo(HelperID helperID)
    {
        HelperInfo info;
        helperInfoByID.TryGetValue(helperID, out info);
        return info;
    }

    public HelperSkillInfo GetHelperSkillInfo(int skillID)
    {
        HelperSkillInfo info;
        helperSkillInfos.TryGetValue(skillID, out info);
        return info;
    }

    public List<HelperInfo> GetAllHelperInfos()
    {
        return new List<HelperInfo>(helperInfos);
    }

    /// <summary>
    /// All helpers in unlock order.
    /// </summary>
    public List<HelperInfo> GetAllHelperInfosSorted()
    {
        return new List<HelperInfo>(helperInfos);
    }

    public HelperID GetHelperIDFromUnlockOrder(int unlockOrder)
    {
        return helperInfos[unlockOrder].ID;
    }

    /// <summary>
    /// Helpers hired at least once (level above 0).
    /// </summary>
    public List<HelperInfo> GetUnlockedHelpers()
    {
        return helperInfos.FindAll(info => info.level > 0);
    }

    public int GetTotalHelperLevels()
    {
        int total = 0;
        for (int i = 0; i < helperInfos.Count; i++)
            total += helperInfos[i].level;
        return total;
    }

    public double GetAllHelperDPS()
    {
        double total = 0;
        for (int i = 0; i < helperInfos.Count; i++)
            total += helperInfos[i].currentDPS;
        return total;
    }

    /// <summary>
    /// The text sprite of the helper's attack type (melee, ranged or spell).
    /// </summary>
    public string getHelperTypeIcon(HelperInfo info)
    {
        switch (info.type)
        {
            case HelperType.Melee: return GHConst.TEXT_SPRITE_MELEE;
            case HelperType.Ranged: return GHConst.TEXT_SPRITE_RANGED;
            case HelperType.Spell: return GHConst.TEXT_SPRITE_SPELL;
            default: return string.Empty;
        }
    }
    #endregion

    #region Upgrades, skills and stories
    /// <summary>
    /// Buys the next levels (or the evolve) shown on the helper's button; false when it is not
    /// bought. Crossing improvement levels tells HelperImprovementChangedDelegate their combined
    /// multiplier.
    /// </summary>
    public bool UpgradeHelper(HelperID helperID)
    {
        HelperInfo info = GetHelperInfo(helperID);
        if (info == null)
            return false;
        info.RefreshUpgradeUIAmounts();
        double cost = info.upgradeCost;
        if (Singleton<PlayerModel>.instance.gold < cost)
            return false;
        int improvementsBefore = info.GetImprovementCount(info.level);
        if (info.IsAtEvolveLevel())
            info.evolvedLevel++;
        info.level += info.upgradeLevel;
        Singleton<PlayerModel>.instance.AddGold(-cost);
        RefreshDPS(info);
        if (HelperUpgradeDelegate != null)
            HelperUpgradeDelegate(info);
        double improvement = 1;
        for (int i = improvementsBefore; i < info.GetImprovementCount(info.level); i++)
            improvement *= improvementAmounts[i];
        if (improvement > 1 && HelperImprovementChangedDelegate != null)
            HelperImprovementChangedDelegate(helperID, improvement);
        return true;
    }

    /// <summary>
    /// Buys the skill with gold once its owner has reached its level; false when it is not
    /// bought. The skill's bonus then goes to BonusModel.
    /// </summary>
    public bool UnlockHelperSkill(int skillID)
    {
        HelperSkillInfo skill = GetHelperSkillInfo(skillID);
        if (skill == null || skill.isUnlocked || GetHelperInfo(skill.owner).level < skill.requiredLevel)
            return false;
        double cost = skill.GetUnlockCost();
        if (Singleton<PlayerModel>.instance.gold < cost)
            return false;
        skill.isUnlocked = true;
        Singleton<PlayerModel>.instance.AddGold(-cost);
        ApplySkillBonus(skill);
        RefreshDPS(GetHelperInfo(skill.owner));
        if (HelperSkillUpdatedDelegate != null)
            HelperSkillUpdatedDelegate(skill);
        return true;
    }

    /// <summary>
    /// True when the story was locked and is now unlocked.
    /// </summary>
    public bool UnlockHelperStory(HelperID helperID)
    {
        if (helperStoryUnlocked.Contains(helperID))
            return false;
        helperStoryUnlocked.Add(helperID);
        return true;
    }

    private void ApplySkillBonus(HelperSkillInfo skill)
    {
        string identifier = "HelperSkill." + skill.skillID;
        if (skill.isUnlocked)
            Singleton<BonusModel>.instance.ModifyBonus(skill.bonusType, skill.amount, identifier);
        else
            Singleton<BonusModel>.instance.RemoveBonus(identifier);
    }
    #endregion

    #region DPS
    private void RefreshDPS()
    {
        RefreshDPS(null);
    }

    /// <summary>
    /// Works out every helper's DPS, share and next purchase again, then tells the listeners:
    /// changed (null when a bonus changed) and every helper whose DPS or share moved.
    /// </summary>
    private void RefreshDPS(HelperInfo changed)
    {
        double[] oldDPS = new double[helperInfos.Count];
        double[] oldPercent = new double[helperInfos.Count];
        for (int i = 0; i < helperInfos.Count; i++)
        {
            oldDPS[i] = helperInfos[i].currentDPS;
            oldPercent[i] = helperInfos[i].dpsPercent;
            helperInfos[i].currentDPS = helperInfos[i].GetDPS(helperInfos[i].level);
        }
        double total = GetAllHelperDPS();
        for (int i = 0; i < helperInfos.Count; i++)
        {
            helperInfos[i].dpsPercent = total > 0 ? helperInfos[i].currentDPS / total : 0;
            helperInfos[i].RefreshUpgradeUIAmounts();
        }
        for (int i = 0; i < helperInfos.Count; i++)
        {
            if (HelperDPSChangedDelegate != null && (helperInfos[i] == changed || helperInfos[i].currentDPS != oldDPS[i]))
                HelperDPSChangedDelegate(helperInfos[i], helperInfos[i].currentDPS);
            if (HelperDPSPercentageChangedDelegate != null && helperInfos[i].dpsPercent != oldPercent[i])
                HelperDPSPercentageChangedDelegate(helperInfos[i], helperInfos[i].dpsPercent);
        }
        if (AllHelperDPSChangedDelegate != null)
            AllHelperDPSChangedDelegate(changed);
    }

    private void BonusUpdatedHandler(BonusType bonusType, double amount)
    {
        switch (bonusType)
        {
            case BonusType.AllHelperDamage:
            case BonusType.MeleeHelperDamage:
            case BonusType.RangedHelperDamage:
            case BonusType.SpellHelperDamage:
            case BonusType.AllDamage:
            case BonusType.HelperUpgradeCost:
                RefreshDPS(null);
                break;
        }
    }

    /// <summary>
    /// Max buys what the gold pays for, so the next purchases follow the gold.
    /// </summary>
    private void GoldChangedHandler(double gold)
    {
        for (int i = 0; i < helperInfos.Count; i++)
            helperInfos[i].RefreshUpgradeUIAmounts();
    }

    /// <summary>
    /// A prestige starts the helpers over: no levels, evolves or skills. Weapons and stories stay.
    /// </summary>
    private void PrestigeHandler()
    {
        for (int i = 0; i < helperInfos.Count; i++)
        {
            helperInfos[i].level = 0;
            helperInfos[i].evolvedLevel = 0;
        }
        foreach (HelperSkillInfo skill in helperSkillInfos.Values)
        {
            skill.isUnlocked = false;
            ApplySkillBonus(skill);
        }
        RefreshDPS(null);
    }
    #endregion

    #region Weapons
    public void AddHelperWeapon(HelperID helperID)
    {
        HelperInfo info = GetHelperInfo(helperID);
        if (info == null)
            return;
        info.weaponLevel++;
        Singleton<HelperWeaponController>.instance.AddWeaponToNewlyCollectedWeapons(helperID);
        UpdateWeaponSetCount();
        RefreshDPS(info);
        if (HelperWeaponLevelChangedDelegate != null)
            HelperWeaponLevelChangedDelegate(helperID);
    }

    public int GetHelperWeaponLevel(HelperID helperID)
    {
        HelperInfo info = GetHelperInfo(helperID);
        return info == null ? 0 : info.GetWeaponLevel();
    }

    /// <summary>
    /// Helpers already holding more weapons than the full sets: the progress to the next set.
    /// </summary>
    public int GetWeaponSetProgress()
    {
        return helperInfos.FindAll(info => info.GetWeaponLevel() > weaponSetCount).Count;
    }

    /// <summary>
    /// The damage fraction the full sets add to every helper: n sets make x(10 n).
    /// </summary>
    public double GetDamageBonusFromWeaponSetCount()
    {
        return Math.Max(0, WEAPON_SET_MULTIPLIER * weaponSetCount - 1);
    }

    public double GetAdditionalDamageMultiplierFromWeaponLevel(HelperID helperID)
    {
        HelperInfo info = GetHelperInfo(helperID);
        return info == null ? 0 : info.GetAdditionDamageMultiplierFromWeaponLevel(info.weaponLevel);
    }

    private void UpdateWeaponSetCount()
    {
        int lowest = helperInfos.Count > 0 ? int.MaxValue : 0;
        for (int i = 0; i < helperInfos.Count; i++)
            lowest = Math.Min(lowest, helperInfos[i].GetWeaponLevel());
        weaponSetCount = lowest;
    }
    #endregion

    #region ISavable implementation
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        Dictionary<HelperID, int> levels = new Dictionary<HelperID, int>();
        Dictionary<HelperID, int> evolvedLevels = new Dictionary<HelperID, int>();
        Dictionary<HelperID, int> weaponLevels = new Dictionary<HelperID, int>();
        List<int> unlockedSkills = new List<int>();
        for (int i = 0; i < helperInfos.Count; i++)
        {
            HelperInfo info = helperInfos[i];
            levels[info.ID] = info.level;
            evolvedLevels[info.ID] = info.evolvedLevel;
            weaponLevels[info.ID] = info.weaponLevel;
        }
        foreach (HelperSkillInfo skill in helperSkillInfos.Values)
        {
            if (skill.isUnlocked)
                unlockedSkills.Add(skill.skillID);
        }
        saveDict.Add("helperLevels", levels);
        saveDict.Add("helperEvolvedLevels", evolvedLevels);
        saveDict.Add("helperWeaponLevels", weaponLevels);
        saveDict.Add("unlockedHelperSkills", unlockedSkills);
        saveDict.Add("helperStoryUnlocked", helperStoryUnlocked);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        Dictionary<HelperID, int> levels = saveDict.GetValueOrDefault("helperLevels", new Dictionary<HelperID, int>());
        Dictionary<HelperID, int> evolvedLevels = saveDict.GetValueOrDefault("helperEvolvedLevels", new Dictionary<HelperID, int>());
        Dictionary<HelperID, int> weaponLevels = saveDict.GetValueOrDefault("helperWeaponLevels", new Dictionary<HelperID, int>());
        List<int> unlockedSkills = saveDict.GetValueOrDefault("unlockedHelperSkills", new List<int>());
        for (int i = 0; i < helperInfos.Count; i++)
        {
            HelperInfo info = helperInfos[i];
            levels.TryGetValue(info.ID, out info.level);
            evolvedLevels.TryGetValue(info.ID, out info.evolvedLevel);
            weaponLevels.TryGetValue(info.ID, out info.weaponLevel);
        }
        // The skills' bonuses are not saved: unlocked skills give theirs again.
        foreach (HelperSkillInfo skill in helperSkillInfos.Values)
        {
            skill.isUnlocked = unlockedSkills.Contains(skill.skillID);
            ApplySkillBonus(skill);
        }
        helperStoryUnlocked = saveDict.GetValueOrDefault("helperStoryUnlocked", new List<HelperID>());
        UpdateWeaponSetCount();
    }
    #endregion
}
