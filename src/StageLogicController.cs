using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Holds the current stage and switches the attacks between the main stage logic and the clan
/// dungeon's; shows the stage, the monster's hit points and the kills or the boss's time left.
/// </summary>
public class StageLogicController : Singleton<StageLogicController>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<double, DamageType> DamageDealtToMonsterDelegate;
    public Action<StageType> StageChangedDelegate;

    public TextMeshPro stageText;
    public TextMeshPro monsterText;
    public TextMeshPro progressText;

    public int currentStage { get; private set; }
    // The current stage's boss is beaten and the next stage not yet begun.
    public bool bossDefeated { get; internal set; }

    public StageLogic mainStageLogic { get; private set; }
    public StageLogic currentStageLogic { get; private set; }
    private StageLogic clanDungeonStageLogic;

    void Awake()
    {
        currentStage = 1;
        mainStageLogic = new StageLogic(StageType.Main);
        clanDungeonStageLogic = new StageLogic(StageType.ClanDungeon);
        currentStageLogic = mainStageLogic;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
    }

    void GameLoadedHandler()
    {
        OnStageReached();
        mainStageLogic.StartStage();
    }

    void Update()
    {
        if (!GameController.isGameLoaded)
            return;
        if (currentStageLogic == mainStageLogic)
            mainStageLogic.Update(Time.deltaTime);

        MonsterModel monster = Singleton<MonsterModel>.instance;
        stageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("STAGE_NUMBER"), currentStage);
        monsterText.text = monster.currentMonster == null ? string.Empty : monster.currentMonster.Item1.ToString() + monster.currentMonster.Item2 + " "
            + GHTool.ShowDoubleInShortString(monster.GetMonsterCurrentHP()) + "/" + GHTool.ShowDoubleInShortString(monster.maxHP);
        progressText.text = monster.isBoss ? GHTool.Format(LocalizationModel.GetLocalizedString("BOSS_TIMER"), Mathf.CeilToInt(mainStageLogic.bossTimeLeft))
            : mainStageLogic.kills + "/" + mainStageLogic.GetMonsterCount();
    }

    public void SetStageLogic(StageType stageType)
    {
        currentStageLogic = stageType == StageType.ClanDungeon ? clanDungeonStageLogic : mainStageLogic;
    }

    /// <summary>
    /// Moves to the stage: it is reached, its background shows, the listeners hear of it and its
    /// fight starts from the first monster.
    /// </summary>
    public void ChangeStage(int stage)
    {
        currentStage = stage;
        bossDefeated = false;
        OnStageReached();
        if (StageChangedDelegate != null)
            StageChangedDelegate(StageType.Main);
        mainStageLogic.StartStage();
    }

    void OnStageReached()
    {
        Singleton<PlayerModel>.instance.SetMaxStageReached(currentStage);
        Singleton<AchievementModel>.instance.SetProgress(AchievementType.ReachStage, currentStage);
        Singleton<TournamentModel>.instance.UpdateProgress(currentStage);
        Singleton<BackgroundController>.instance.LoadCreateBackgroundByStageLevel(currentStage);
        // Equipment waits to be collected from each drop stage passed since the last collection.
        if (Singleton<EquipmentModel>.instance.GetUncollectedEquipments() > 0)
            EquipmentDropScript.DropEquipment();
    }

    /// <summary>
    /// Lands every coin, relic and equipment drop still in flight, so its reward is in the next
    /// save.
    /// </summary>
    public static void CollectAll()
    {
        CoinsQueue.CollectAllItems();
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
