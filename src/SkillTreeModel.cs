using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Levels of the skill tree's talents and what each level gives. The SkillTreeInfo doc has a row
/// a talent level: its skill point cost and amount; the talent's prerequisite (a talent that must
/// be at level 1 or more) and stage requirement (the highest stage reached) are on its rows too.
/// Skill points come from reaching stage skillPointsStageMin and every skillPointsStageDelta
/// stages after it, once each, as well as from prestiges, the shop and rewards.
/// </summary>
public class SkillTreeModel : Singleton<SkillTreeModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public GameObject skillTreePS;

    private class TalentInfo
    {
        public TalentID prerequisite = TalentID.None;
        public int stageRequirement;
        // By level, from 1.
        public Dictionary<int, int> costs = new Dictionary<int, int>();
        public Dictionary<int, double> amounts = new Dictionary<int, double>();
    }

    private Dictionary<TalentID, TalentInfo> talentInfos = new Dictionary<TalentID, TalentInfo>();
    private Dictionary<TalentID, int> talentLevels = new Dictionary<TalentID, int>();
    // Stage skill points already given.
    private int stageSkillPointsGiven;

    void Awake()
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("SkillTreeInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                TalentID talentID;
                int level;
                if (!doc.TryGetCell<TalentID>(i, "TalentID", out talentID, false) || !doc.TryGetCell<int>(i, "Level", out level, false))
                    continue;
                TalentInfo info;
                if (!talentInfos.TryGetValue(talentID, out info))
                    talentInfos[talentID] = info = new TalentInfo();
                info.costs[level] = doc.TryGetCellOrDefault(i, "Cost", 0);
                info.amounts[level] = doc.TryGetCellOrDefault(i, "Amount", 0d);
                TalentID prerequisite;
                if (doc.TryGetCell<TalentID>(i, "Prerequisite", out prerequisite, false))
                    info.prerequisite = prerequisite;
                int stageRequirement;
                if (doc.TryGetCell<int>(i, "StageRequirement", out stageRequirement, false))
                    info.stageRequirement = stageRequirement;
            }
        }
        Singleton<GameController>.instance.GameLoadedDelegate += GiveStageSkillPoints;
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;
    }

    public int GetTalentLevel(TalentID talentID)
    {
        int level;
        talentLevels.TryGetValue(talentID, out level);
        return level;
    }

    public int GetMaxLevel(TalentID talentID)
    {
        TalentInfo info;
        return talentInfos.TryGetValue(talentID, out info) ? info.amounts.Count : 0;
    }

    /// <summary>
    /// The doc's amount for the level; 0 at level 0 and for a talent the doc does not list.
    /// </summary>
    public double GetTalentAmount(TalentID talentID, int level)
    {
        TalentInfo info;
        if (level <= 0 || !talentInfos.TryGetValue(talentID, out info))
            return 0;
        return info.amounts[Math.Min(level, info.amounts.Count)];
    }

    public double GetCurrentTalentAmount(TalentID talentID)
    {
        return GetTalentAmount(talentID, GetTalentLevel(talentID));
    }

    /// <summary>
    /// Skill points the next level costs; 0 at the top level.
    /// </summary>
    public int GetUpgradeCost(TalentID talentID)
    {
        int level = GetTalentLevel(talentID);
        return level < GetMaxLevel(talentID) ? talentInfos[talentID].costs[level + 1] : 0;
    }

    public TalentID GetPrerequisite(TalentID talentID)
    {
        TalentInfo info;
        return talentInfos.TryGetValue(talentID, out info) ? info.prerequisite : TalentID.None;
    }

    public bool GetPrereqMet(TalentID talentID)
    {
        TalentID prerequisite = GetPrerequisite(talentID);
        return prerequisite == TalentID.None || GetTalentLevel(prerequisite) > 0;
    }

    public int GetStageRequirement(TalentID talentID)
    {
        TalentInfo info;
        return talentInfos.TryGetValue(talentID, out info) ? info.stageRequirement : 0;
    }

    public bool GetStageReqMet(TalentID talentID)
    {
        return Singleton<PlayerModel>.instance.GetMaxStageReached() >= GetStageRequirement(talentID);
    }

    public bool CanUpgradeTalent(TalentID talentID)
    {
        return GetTalentLevel(talentID) < GetMaxLevel(talentID) && GetPrereqMet(talentID) && GetStageReqMet(talentID)
            && Singleton<PlayerModel>.instance.skillPoints >= GetUpgradeCost(talentID);
    }

    /// <summary>
    /// Spends the next level's skill points on it; false when the talent cannot be upgraded.
    /// </summary>
    public bool UpgradeTalent(TalentID talentID)
    {
        if (!CanUpgradeTalent(talentID))
            return false;
        Singleton<PlayerModel>.instance.AddSkillPoints(-GetUpgradeCost(talentID));
        talentLevels[talentID] = GetTalentLevel(talentID) + 1;
        return true;
    }

    private void StageChangedHandler(StageType stageType)
    {
        GiveStageSkillPoints();
    }

    private void GiveStageSkillPoints()
    {
        int maxStage = Singleton<PlayerModel>.instance.GetMaxStageReached();
        int earned = maxStage < ServerVarsModel.skillPointsStageMin ? 0 : 1 + (maxStage - ServerVarsModel.skillPointsStageMin) / ServerVarsModel.skillPointsStageDelta;
        if (earned > stageSkillPointsGiven)
        {
            Singleton<PlayerModel>.instance.AddSkillPoints(earned - stageSkillPointsGiven);
            stageSkillPointsGiven = earned;
        }
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("talentLevels", talentLevels);
        saveDict.Add("stageSkillPointsGiven", stageSkillPointsGiven);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        talentLevels = saveDict.GetValueOrDefault("talentLevels", new Dictionary<TalentID, int>());
        stageSkillPointsGiven = saveDict.GetValueOrDefault("stageSkillPointsGiven", 0);
    }
}
