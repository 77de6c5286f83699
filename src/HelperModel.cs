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

    // In the HelperInfo doc's row order, which is the unlock order.
    private List<HelperInfo> helperInfos = new List<HelperInfo>();
    private Dictionary<HelperID, HelperInfo> helperInfoByID = new Dictionary<HelperID, HelperInfo>(GHComparers.HelperIDComparer);
    private Dictionary<int, HelperSkillInfo> helperSkillInfos = new Dictionary<int, HelperSkillInfo>();

    void Awake()
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("HelperInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                HelperID helperID;
                if (doc.TryGetCell<HelperID>(i, "HelperID", out helperID, false) && !helperInfoByID.ContainsKey(helperID))
                {
                    HelperInfo info = new HelperInfo(helperID);
                    helperInfos.Add(info);
                    helperInfoByID.Add(helperID, info);
                }
            }
        }

        doc = InfoDocs.GetInfoDoc("HelperSkillInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                int skillID;
                HelperID owner;
                int requiredLevel;
                if (doc.TryGetCell<int>(i, "SkillID", out skillID, false) && doc.TryGetCell<HelperID>(i, "Owner", out owner, false)
                    && doc.TryGetCell<int>(i, "RequiredLevel", out requiredLevel, false) && helperInfoByID.ContainsKey(owner))
                {
                    HelperSkillInfo skill = new HelperSkillInfo(skillID, owner, requiredLevel);
                    helperSkillInfos[skillID] = skill;
                    helperInfoByID[owner].helperSkills.Add(skill);
                }
            }
        }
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
        throw new NotImplementedException();
    }
    #endregion

    #region Upgrades, skills and stories
    /// <summary>
    /// Buys the next levels (or the evolve) shown on the helper's button; false when it is not
    /// bought.
    /// </summary>
    public bool UpgradeHelper(HelperID helperID)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Buys the skill with gold; false when it is not bought.
    /// </summary>
    public bool UnlockHelperSkill(int skillID)
    {
        throw new NotImplementedException();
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
    #endregion

    #region Weapons
    public void AddHelperWeapon(HelperID helperID)
    {
        HelperInfo info = GetHelperInfo(helperID);
        if (info == null)
            return;
        info.weaponLevel++;
        UpdateWeaponSetCount();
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

    public double GetDamageBonusFromWeaponSetCount()
    {
        throw new NotImplementedException();
    }

    public double GetAdditionalDamageMultiplierFromWeaponLevel(HelperID helperID)
    {
        throw new NotImplementedException();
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
        foreach (HelperSkillInfo skill in helperSkillInfos.Values)
        {
            skill.isUnlocked = unlockedSkills.Contains(skill.skillID);
        }
        helperStoryUnlocked = saveDict.GetValueOrDefault("helperStoryUnlocked", new List<HelperID>());
        UpdateWeaponSetCount();
    }
    #endregion
}
