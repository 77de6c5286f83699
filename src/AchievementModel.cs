using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the progress of every achievement type and tells listeners when one changes.
/// </summary>
public class AchievementModel : Singleton<AchievementModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<AchievementType> UpdatedAchievementDelegate;

    private Dictionary<AchievementType, AchievementInfo> achievementInfos = new Dictionary<AchievementType, AchievementInfo>();

    public AchievementInfo GetAchievmentInfo(AchievementType type)
    {
        AchievementInfo info;
        if (!achievementInfos.TryGetValue(type, out info))
        {
            info = new AchievementInfo();
            achievementInfos[type] = info;
        }
        return info;
    }

    public void AddProgress(AchievementType type, double amount)
    {
        GetAchievmentInfo(type).progress += amount;
        ProgressUpdated(type);
    }

    /// <summary>
    /// By default progress only goes up (a stage reached stays reached); onlyIfHigher false takes
    /// the value as it is, as for the server's totals.
    /// </summary>
    public void SetProgress(AchievementType type, double value, bool onlyIfHigher = true)
    {
        AchievementInfo info = GetAchievmentInfo(type);
        if (onlyIfHigher && value <= info.progress)
        {
            return;
        }
        info.progress = value;
        ProgressUpdated(type);
    }

    public int GetCollectableCount()
    {
        throw new NotImplementedException();
    }

    public void CreateAchievementPanel()
    {
        throw new NotImplementedException();
    }

    private void ProgressUpdated(AchievementType type)
    {
        if (UpdatedAchievementDelegate != null)
        {
            UpdatedAchievementDelegate(type);
        }
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        foreach (KeyValuePair<AchievementType, AchievementInfo> pair in achievementInfos)
        {
            saveDict.Add("achievementProgress" + pair.Key, pair.Value.progress);
        }
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        achievementInfos.Clear();
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
        {
            GetAchievmentInfo(type).progress = saveDict.GetValueOrDefault("achievementProgress" + type, 0.0);
        }
    }
}
