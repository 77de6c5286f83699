using System;
using UnityEngine;

/// <summary>
/// Prestige (rebirth): when it is allowed, how often it was done and when last.
/// </summary>
public class PrestigeModel : Singleton<PrestigeModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action prestigeDelegate;

    public bool isPrestiging { get; private set; }
    public DateTime lastPrestigeTime { get; private set; }
    private int prestigeCount;

    /// <summary>
    /// Prestige opens at the sword master level ServerVarsModel.prestigeLevelReq.
    /// </summary>
    public bool CanPrestige()
    {
        return Singleton<PlayerModel>.instance.level >= ServerVarsModel.prestigeLevelReq;
    }

    public int GetPrestigeCount()
    {
        return prestigeCount;
    }

    /// <summary>
    /// Relics a prestige gives now: ((stage - relicFromStageBaseline) / relicFromStageDivider) to
    /// the power relicFromStagePower for the stage reached (none up to the baseline), plus one for
    /// every relicFromHelperLevel hero levels; each part rounded down.
    /// </summary>
    public double GetPrestigeRelics()
    {
        int stage = Singleton<StageLogicController>.instance.currentStage;
        double fromStage = Math.Pow(Math.Max(0, stage - ServerVarsModel.relicFromStageBaseline) / ServerVarsModel.relicFromStageDivider, ServerVarsModel.relicFromStagePower);
        double fromHelpers = Singleton<HelperModel>.instance.GetTotalHelperLevels() / ServerVarsModel.relicFromHelperLevel;
        return Math.Floor(fromStage) + Math.Floor(fromHelpers);
    }

    /// <summary>
    /// Skill points a prestige gives now: one at stage skillPointsPrestigeMin and one more every
    /// skillPointsPrestigeDelta stages after it.
    /// </summary>
    public int GetPrestigeSkillPoints()
    {
        int stage = Singleton<StageLogicController>.instance.currentStage;
        if (stage < ServerVarsModel.skillPointsPrestigeMin)
            return 0;
        return 1 + (stage - ServerVarsModel.skillPointsPrestigeMin) / ServerVarsModel.skillPointsPrestigeDelta;
    }

    /// <summary>
    /// The rebirth: touches are blocked while the sword master plays his prestige, then it is
    /// done (see FinishPrestige).
    /// </summary>
    public void Prestige()
    {
        if (isPrestiging || !CanPrestige())
            return;
        Rebirth();
    }

    private void Rebirth()
    {
        isPrestiging = true;
        int blockerID = ScreenBlocker.Add();
        Singleton<PlayerController>.instance.Prestige(delegate
        {
            FinishPrestige();
            ScreenBlocker.Remove(blockerID);
        });
    }

    /// <summary>
    /// What is in flight lands first, so its gold counts as lost. The handlers of prestigeDelegate
    /// reset their own progress (the sword master's gold and level, the heroes, platforms,
    /// fairies, ...), the stages start again from 1, and the relics and skill points of the stage
    /// reached are given, the relics dropping from the sword master to their counter. Relics,
    /// diamonds, talents, equipment and the highest stage reached stay.
    /// </summary>
    private void FinishPrestige()
    {
        double relicsGained = GetPrestigeRelics();
        int skillPointsGained = GetPrestigeSkillPoints();
        StageLogicController.CollectAll();
        if (prestigeDelegate != null)
            prestigeDelegate();
        Singleton<StageLogicController>.instance.ChangeStage(1);

        prestigeCount++;
        lastPrestigeTime = GHTime.currentTimeUTC;
        Singleton<AchievementModel>.instance.AddProgress(AchievementType.PrestigeCount, 1);
        Singleton<PlayerModel>.instance.AddSkillPoints(skillPointsGained);
        if (relicsGained > 0)
            RelicsQueue.DropInGame(relicsGained);
        Singleton<PlayerModel>.instance.AddRelics(relicsGained);
        isPrestiging = false;
        Singleton<SaveModel>.instance.Save();
    }

    /// <summary>
    /// The prestige that joining a tournament starts, from the server's join reply.
    /// </summary>
    public void TournamentPrestige(ServerResponse result)
    {
        // The server has let the player in: the rebirth runs without the level requirement.
        if (!isPrestiging)
            Rebirth();
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("prestigeCount", prestigeCount);
        saveDict.Add("lastPrestigeTime", lastPrestigeTime);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        prestigeCount = saveDict.GetValueOrDefault("prestigeCount", 0);
        lastPrestigeTime = saveDict.GetValueOrDefault("lastPrestigeTime", DateTime.MinValue);
    }
}
