using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The active skills: their levels, infos and whether each one is running.
/// </summary>
public class ActiveSkillModel : Singleton<ActiveSkillModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<ActiveSkillID, SkillStatus> skillStatusChangedDelegate;

    private Dictionary<ActiveSkillID, ActiveSkillInfo> skillInfos = new Dictionary<ActiveSkillID, ActiveSkillInfo>(GHComparers.ActiveSkillIDComparer);
    private Dictionary<ActiveSkillID, int> skillLevels = new Dictionary<ActiveSkillID, int>(GHComparers.ActiveSkillIDComparer);

    void Awake()
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("ActiveSkillInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                ActiveSkillID skillID;
                float duration;
                if (doc.TryGetCell<ActiveSkillID>(i, "ActiveSkillID", out skillID, false) && doc.TryGetCell<float>(i, "Duration", out duration, false))
                {
                    skillInfos[skillID] = new ActiveSkillInfo(skillID, duration);
                }
            }
        }
    }

    /// <summary>
    /// Null for a skill the doc does not list.
    /// </summary>
    public ActiveSkillInfo GetSkillInfo(ActiveSkillID skillID)
    {
        ActiveSkillInfo info;
        skillInfos.TryGetValue(skillID, out info);
        return info;
    }

    public ActiveSkillInfo GetSkillParsedInfo(ActiveSkillID skillID)
    {
        return GetSkillInfo(skillID);
    }

    public bool IsSkillActive(ActiveSkillID skillID)
    {
        ActiveSkillInfo info = GetSkillInfo(skillID);
        return info != null && info.activeTimer > 0;
    }

    public int GetSkillLevel(ActiveSkillID skillID)
    {
        int level;
        skillLevels.TryGetValue(skillID, out level);
        return level;
    }

    public double GetSkillAmount(ActiveSkillID skillID, int level)
    {
        throw new NotImplementedException();
    }

    public double GetCurrentSkillAmount(ActiveSkillID skillID)
    {
        return GetSkillAmount(skillID, GetSkillLevel(skillID));
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("skillLevels", skillLevels);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        skillLevels = saveDict.GetValueOrDefault("skillLevels", new Dictionary<ActiveSkillID, int>(GHComparers.ActiveSkillIDComparer));
    }
}
