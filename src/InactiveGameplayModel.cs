using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress made while the game was not running: the heroes go on fighting, so they advance
/// stages (as many as the InactiveAdvance bonus allows, each boss beaten in its time) and kill the
/// monsters of the stage reached. The gold they earned is offered on the HUD's inactive gold
/// button until it is clicked.
/// </summary>
public class InactiveGameplayModel : Singleton<InactiveGameplayModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    // Coins the collected gold flies to the counter in.
    const int COIN_COUNT = 10;

    private double inactiveGold;

    void Awake()
    {
        Singleton<GameController>.instance.GameResumeDelegate += GameResumeHandler;
    }

    /// <summary>
    /// A clock set back (GHTime's penalty time) earns nothing and shows the cheater button instead.
    /// </summary>
    void GameResumeHandler(float secondsAway)
    {
        if (GHTime.GetPenaltyTime() > TimeSpan.Zero)
        {
            Singleton<HUD>.instance.ShowCheaterGoldButton(true);
            return;
        }
        Dictionary<string, object> advance = CalculateStageAdvance((int)secondsAway);
        int stagesAdvanced = (int)advance["stagesAdvanced"];
        if (stagesAdvanced > 0)
        {
            StageLogicController stages = Singleton<StageLogicController>.instance;
            stages.ChangeStage(stages.currentStage + stagesAdvanced);
        }
        inactiveGold += (double)advance["goldAccumulated"];
        if (inactiveGold > 0)
            Singleton<HUD>.instance.ShowInactiveGoldButton(true);
    }

    /// <summary>
    /// The outcome of the given seconds away (at most offlineCapInSeconds) at the heroes' DPS, each
    /// kill taking offlineKillAnimationTime more and at most inactiveGoldMonsterCap kills:
    /// "goldAccumulated" (double), "stagesAdvanced" and "monstersKilled" (int).
    /// </summary>
    public Dictionary<string, object> CalculateStageAdvance(int seconds)
    {
        MonsterModel monsters = Singleton<MonsterModel>.instance;
        double dps = Singleton<HelperModel>.instance.GetAllHelperDPS();
        double timeLeft = Math.Min(seconds, ServerVarsModel.offlineCapInSeconds);
        float killTime = ServerVarsModel.offlineKillAnimationTime;
        int stage = Singleton<StageLogicController>.instance.currentStage;
        int kills = 0, stagesAdvanced = 0;
        double gold = 0;

        if (dps > 0)
        {
            int stagesAllowed = (int)Singleton<BonusModel>.instance.GetBonus(BonusType.InactiveAdvance);
            double bossTime = StageLogic.BOSS_TIME + Singleton<BonusModel>.instance.GetBonus(BonusType.BossTimer);
            int monsterCount = Singleton<StageLogicController>.instance.mainStageLogic.GetMonsterCount();
            while (stagesAdvanced < stagesAllowed && stage < ServerVarsModel.maxStage && monsters.GetBossHP(stage) / dps <= bossTime)
            {
                double stageTime = monsterCount * (monsters.GetMonsterHP(stage) / dps + killTime) + monsters.GetBossHP(stage) / dps + killTime;
                if (stageTime > timeLeft || kills + monsterCount + 1 > ServerVarsModel.inactiveGoldMonsterCap)
                    break;
                timeLeft -= stageTime;
                kills += monsterCount + 1;
                gold += monsterCount * monsters.GetMonsterGold(stage) + monsters.GetBossGold(stage);
                stage++;
                stagesAdvanced++;
            }
            double more = Math.Min(Math.Floor(timeLeft / (monsters.GetMonsterHP(stage) / dps + killTime)), ServerVarsModel.inactiveGoldMonsterCap - kills);
            kills += (int)more;
            gold += more * monsters.GetMonsterGold(stage);
        }

        Dictionary<string, object> result = new Dictionary<string, object>();
        result["goldAccumulated"] = gold;
        result["stagesAdvanced"] = stagesAdvanced;
        result["monstersKilled"] = kills;
        return result;
    }

    /// <summary>
    /// The offered gold flies from the button to the coin counter and the button leaves.
    /// </summary>
    public void CollectInactiveGold()
    {
        if (inactiveGold <= 0)
            return;
        CoinsQueue.FlyInGame(inactiveGold, Singleton<HUD>.instance.inactiveGoldButton.transform.position, COIN_COUNT);
        inactiveGold = 0;
        Singleton<HUD>.instance.ShowInactiveGoldButton(false);
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("inactiveGold", inactiveGold);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        inactiveGold = saveDict.GetValueOrDefault("inactiveGold", 0d);
    }
}
