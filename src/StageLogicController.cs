using System;
using UnityEngine;

/// <summary>
/// Holds the current stage and switches the attacks between the main stage logic and the clan
/// dungeon's.
/// </summary>
public class StageLogicController : Singleton<StageLogicController>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<double, DamageType> DamageDealtToMonsterDelegate;
    public Action<StageType> StageChangedDelegate;

    public int currentStage { get; private set; }
    public bool bossDefeated { get; private set; }

    public StageLogic mainStageLogic { get; private set; }
    public StageLogic currentStageLogic { get; private set; }
    private StageLogic clanDungeonStageLogic;

    void Awake()
    {
        currentStage = 1;
        mainStageLogic = new StageLogic();
        clanDungeonStageLogic = new StageLogic();
        currentStageLogic = mainStageLogic;
    }

    public void SetStageLogic(StageType stageType)
    {
        currentStageLogic = stageType == StageType.ClanDungeon ? clanDungeonStageLogic : mainStageLogic;
    }

    /// <summary>
    /// Lands every relic and equipment drop still in flight, so its reward is in the next save.
    /// </summary>
    public static void CollectAll()
    {
        RelicsQueue.CollectAllItems();
        EquipmentQueue.CollectAllItems();
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("currentStage", currentStage);
        saveDict.Add("bossDefeated", bossDefeated);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        currentStage = saveDict.GetValueOrDefault("currentStage", 1);
        bossDefeated = saveDict.GetValueOrDefault("bossDefeated", false);
    }
}
