using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the progress of every achievement type and tells listeners when one changes.
/// </summary>
public class AchievementModel : Singleton<AchievementModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<AchievementType> UpdatedAchievementDelegate;

    private Dictionary<AchievementType, AchievementInfo> achievementInfos = new Dictionary<AchievementType, AchievementInfo>();
    // Each achievement's goals in rising order (AchievementInfo doc), and how many of their rewards
    // the player has collected.
    private Dictionary<AchievementType, List<double>> goals = new Dictionary<AchievementType, List<double>>();
    private Dictionary<AchievementType, int> collectedGoals = new Dictionary<AchievementType, int>();

    void Awake()
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("AchievementInfo");
        if (doc == null)
        {
            return;
        }
        for (int i = 0; i < doc.GetRowCount(); i++)
        {
            AchievementType type;
            double goal;
            if (doc.TryGetCell<AchievementType>(i, "AchievementType", out type) && doc.TryGetCell<double>(i, "Goal", out goal))
            {
                if (!goals.ContainsKey(type))
                {
                    goals[type] = new List<double>();
                }
                goals[type].Add(goal);
            }
        }
        foreach (List<double> list in goals.Values)
        {
            list.Sort();
        }
    }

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

    /// <summary>
    /// Achievements whose next uncollected goal is reached.
    /// </summary>
    public int GetCollectableCount()
    {
        int count = 0;
        foreach (KeyValuePair<AchievementType, List<double>> pair in goals)
        {
            int collected;
            collectedGoals.TryGetValue(pair.Key, out collected);
            if (collected < pair.Value.Count && GetAchievmentInfo(pair.Key).progress >= pair.Value[collected])
            {
                count++;
            }
        }
        return count;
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
        foreach (KeyValuePair<AchievementType, int> pair in collectedGoals)
        {
            saveDict.Add("achievementCollected" + pair.Key, pair.Value);
        }
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        achievementInfos.Clear();
        foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
        {
            GetAchievmentInfo(type).progress = saveDict.GetValueOrDefault("achievementProgress" + type, 0.0);
            collectedGoals[type] = saveDict.GetValueOrDefault("achievementCollected" + type, 0);
        }
    }
}
