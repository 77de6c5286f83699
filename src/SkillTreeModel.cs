using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Levels of the skill tree's talents and what each level gives.
/// </summary>
public class SkillTreeModel : Singleton<SkillTreeModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public GameObject skillTreePS;

    private Dictionary<TalentID, int> talentLevels = new Dictionary<TalentID, int>();

    public int GetTalentLevel(TalentID talentID)
    {
        int level;
        talentLevels.TryGetValue(talentID, out level);
        return level;
    }

    public double GetTalentAmount(TalentID talentID, int level)
    {
        throw new NotImplementedException();
    }

    public double GetCurrentTalentAmount(TalentID talentID)
    {
        return GetTalentAmount(talentID, GetTalentLevel(talentID));
    }

    public bool GetStageReqMet(TalentID talentID)
    {
        throw new NotImplementedException();
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("talentLevels", talentLevels);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        talentLevels = saveDict.GetValueOrDefault("talentLevels", new Dictionary<TalentID, int>());
    }
}
