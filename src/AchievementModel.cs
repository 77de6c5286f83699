using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the progress of every achievement type and tells listeners when one changes. Each type
/// has goals (AchievementInfo doc); a goal reached is collected, one at a time in rising order,
/// for a local diamond reward.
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
        foreach (AchievementType type in goals.Keys)
        {
            if (IsCollectable(type))
            {
                count++;
            }
        }
        return count;
    }

    public void CreateAchievementPanel()
    {
        GameObject panel = Singleton<PanelModel>.instance.CreatePanel(Resources.Load("Prefabs/AchievementPanelPrefab") as GameObject, Vector2.zero, "ACHIEVEMENTS");
        panel.GetComponent<AchievementPanelScript>().Init(new List<AchievementType>(goals.Keys));
    }

    /// <summary>
    /// The next goal to collect, or -1 when every goal of the type is collected.
    /// </summary>
    public double GetNextGoal(AchievementType type)
    {
        List<double> typeGoals;
        int collected = GetCollectedCount(type);
        return goals.TryGetValue(type, out typeGoals) && collected < typeGoals.Count ? typeGoals[collected] : -1;
    }

    /// <summary>
    /// Diamonds for the next goal: localDiamondRewardBase, and localDiamondRewardInc more for each
    /// goal of the type collected before.
    /// </summary>
    public int GetNextReward(AchievementType type)
    {
        return ServerVarsModel.localDiamondRewardBase + ServerVarsModel.localDiamondRewardInc * GetCollectedCount(type);
    }

    public bool IsCollectable(AchievementType type)
    {
        double goal = GetNextGoal(type);
        return goal >= 0 && GetAchievmentInfo(type).progress >= goal;
    }

    /// <summary>
    /// Collects the next goal of the type when it is reached: its diamonds are given.
    /// </summary>
    public void Collect(AchievementType type)
    {
        if (!IsCollectable(type))
            return;
        int reward = GetNextReward(type);
        collectedGoals[type] = GetCollectedCount(type) + 1;
        Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(reward, DiamondTransactionType.Local);
        ProgressUpdated(type);
    }

    private int GetCollectedCount(AchievementType type)
    {
        int collected;
        collectedGoals.TryGetValue(type, out collected);
        return collected;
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
