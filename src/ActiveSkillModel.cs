using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The active skills: learnt and levelled for gold, cast for their mana cost, active for their
/// duration, then on cooldown. skillStatusChangedDelegate tells when a skill starts (Active) and
/// when it stops (OnCooldown); the time away from the game counts down the timers too.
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
                if (doc.TryGetCell<ActiveSkillID>(i, "ActiveSkillID", out skillID, false))
                {
                    skillInfos[skillID] = new ActiveSkillInfo(skillID, doc, i);
                }
            }
        }
        Singleton<GameController>.instance.GameResumeDelegate += RunTimers;
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
    }

    void Update()
    {
        RunTimers(Time.deltaTime);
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

    /// <summary>
    /// All the levels learnt, over every skill.
    /// </summary>
    public int GetTotalSkillLevels()
    {
        int total = 0;
        foreach (int level in skillLevels.Values)
            total += level;
        return total;
    }

    public double GetSkillAmount(ActiveSkillID skillID, int level)
    {
        ActiveSkillInfo info = GetSkillInfo(skillID);
        return info == null ? 0 : info.GetAmount(level);
    }

    public double GetCurrentSkillAmount(ActiveSkillID skillID)
    {
        return GetSkillAmount(skillID, GetSkillLevel(skillID));
    }

    /// <summary>
    /// Learns the skill or raises its level, for its upgrade cost in gold, once the sword master
    /// has reached its unlock level; not past its top level. Each level adds to the mana cap.
    /// </summary>
    public bool LevelUpSkill(ActiveSkillID skillID)
    {
        ActiveSkillInfo info = GetSkillInfo(skillID);
        PlayerModel player = Singleton<PlayerModel>.instance;
        int level = GetSkillLevel(skillID);
        if (info == null || level >= info.maxLevel || player.level < info.unlockLevel || player.gold < info.GetUpgradeCost(level))
            return false;
        player.AddGold(-info.GetUpgradeCost(level));
        skillLevels[skillID] = level + 1;
        player.RefreshMana();
        return true;
    }

    /// <summary>
    /// Casts a learnt skill that is neither running nor cooling down, if the mana for it is there:
    /// it runs for its duration, then cools down for its cooldown.
    /// </summary>
    public bool CastSkill(ActiveSkillID skillID)
    {
        ActiveSkillInfo info = GetSkillInfo(skillID);
        if (info == null || GetSkillLevel(skillID) <= 0 || info.activeTimer > 0 || info.cooldownTimer > 0
            || !Singleton<PlayerModel>.instance.SpendMana(info.GetManaCost()))
            return false;
        info.cooldownTimer = info.cooldown;
        ActivateSkill(skillID);
        return true;
    }

    /// <summary>
    /// Runs the skill for its duration with no mana and no new cooldown (a reward's free cast);
    /// nothing if it is running already.
    /// </summary>
    public void ActivateSkill(ActiveSkillID skillID)
    {
        ActiveSkillInfo info = GetSkillInfo(skillID);
        if (info == null || info.activeTimer > 0)
            return;
        info.activeTimer = info.GetDuration(true);
        SetStatus(info, SkillStatus.Active);
    }

    // A running skill counts down its duration, and the time left past its end counts down its
    // cooldown.
    private void RunTimers(float seconds)
    {
        foreach (ActiveSkillInfo info in skillInfos.Values)
        {
            float left = seconds;
            if (info.activeTimer > 0)
            {
                info.activeTimer -= left;
                if (info.activeTimer > 0)
                    continue;
                left = -info.activeTimer;
                info.activeTimer = 0;
                SetStatus(info, SkillStatus.OnCooldown);
            }
            info.cooldownTimer = Mathf.Max(0f, info.cooldownTimer - left);
        }
    }

    // The hero boost raises the heroes' damage (the AllHelperDamage bonus) while it runs; the other
    // skills' effects are PlayerController's.
    private void SetStatus(ActiveSkillInfo info, SkillStatus status)
    {
        if (info.skillID == ActiveSkillID.HelperBoost)
        {
            string bonusID = Singleton<PlayerController>.instance.GetActiveSkillBonusString(info.skillID);
            if (status == SkillStatus.Active)
                Singleton<BonusModel>.instance.ModifyOrRemoveBonus(BonusType.AllHelperDamage, GetCurrentSkillAmount(info.skillID), bonusID);
            else
                Singleton<BonusModel>.instance.RemoveBonus(bonusID);
        }
        if (skillStatusChangedDelegate != null)
            skillStatusChangedDelegate(info.skillID, status);
    }

    /// <summary>
    /// A prestige takes the skills back to unlearnt: running ones stop and cooldowns end.
    /// </summary>
    private void PrestigeHandler()
    {
        foreach (ActiveSkillInfo info in skillInfos.Values)
        {
            info.cooldownTimer = 0;
            if (info.activeTimer > 0)
            {
                info.activeTimer = 0;
                SetStatus(info, SkillStatus.OnCooldown);
            }
        }
        skillLevels.Clear();
        Singleton<PlayerModel>.instance.RefreshMana();
    }

    /// <summary>
    /// A running skill's effect ends with the game: it is saved as cooling down for the rest of its
    /// duration and its cooldown.
    /// </summary>
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        Dictionary<ActiveSkillID, float> cooldowns = new Dictionary<ActiveSkillID, float>(GHComparers.ActiveSkillIDComparer);
        foreach (ActiveSkillInfo info in skillInfos.Values)
            cooldowns[info.skillID] = Mathf.Max(0f, info.activeTimer) + info.cooldownTimer;
        saveDict.Add("skillLevels", skillLevels);
        saveDict.Add("skillCooldowns", cooldowns);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        skillLevels = saveDict.GetValueOrDefault("skillLevels", new Dictionary<ActiveSkillID, int>(GHComparers.ActiveSkillIDComparer));
        Dictionary<ActiveSkillID, float> cooldowns = saveDict.GetValueOrDefault("skillCooldowns", new Dictionary<ActiveSkillID, float>());
        foreach (ActiveSkillInfo info in skillInfos.Values)
        {
            float cooldown;
            cooldowns.TryGetValue(info.skillID, out cooldown);
            info.activeTimer = 0;
            info.cooldownTimer = cooldown;
        }
    }
}
