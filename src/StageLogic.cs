using System;
using UnityEngine;

/// <summary>
/// The fight of one stage type (the main stages or the clan dungeon): takes the damage dealt to
/// its monster. On the main stages each kill drops the monster's gold; after the stage's count of
/// kills the boss comes, to be beaten before its timer runs out for the next stage.
/// </summary>
public class StageLogic
{
    // Seconds a boss gives before the BossTimer bonus.
    public const float BOSS_TIME = 30f;
    // Coins a kill drops; the gold is shared among them.
    const int COINS_PER_MONSTER = 3;
    const int COINS_PER_BOSS = 10;

    private readonly StageType stageType;
    public int kills { get; private set; }
    // Seconds left to beat the boss, and until the next monster comes after a kill.
    public float bossTimeLeft { get; private set; }
    private float nextMonsterTime = -1;

    public StageLogic(StageType stageType)
    {
        this.stageType = stageType;
    }

    /// <summary>
    /// Returns true when the hit landed on a monster. The clan dungeon's monster is fought by the
    /// dungeon itself, so hits sent to its logic land nowhere.
    /// </summary>
    public bool AttackMonster(double damage, DamageType damageType)
    {
        MonsterModel monster = Singleton<MonsterModel>.instance;
        if (stageType != StageType.Main || !monster.IsAlive())
            return false;
        StageLogicController controller = Singleton<StageLogicController>.instance;
        if (controller.DamageDealtToMonsterDelegate != null)
            controller.DamageDealtToMonsterDelegate(damage, damageType);
        if (damageType != DamageType.Helper)
        {
            GHtk2dFont font = damageType == DamageType.Tap ? GHtk2dFont.TitanWhite : damageType == DamageType.TapCrit ? GHtk2dFont.TitanRed : GHtk2dFont.TitanOrange;
            FadingTextQueue.ShowText(damage, monster.transform.position + Vector3.up * 3f, font);
        }
        if (monster.TakeDamage(damage))
            MonsterKilled(monster);
        return true;
    }

    public int GetNextStage()
    {
        return Math.Min(Singleton<StageLogicController>.instance.currentStage + 1, ServerVarsModel.maxStage);
    }

    /// <summary>
    /// Kills a stage needs before its boss: monsterCountBase, plus monsterCountInc for each time
    /// the backgrounds have cycled, up to maxMonsterCount, less the MonsterCountPerStage bonus.
    /// </summary>
    public int GetMonsterCount()
    {
        int count = Math.Min(ServerVarsModel.monsterCountBase + ServerVarsModel.monsterCountInc * Singleton<BackgroundModel>.instance.GetTimesCycled(), ServerVarsModel.maxMonsterCount);
        return Math.Max(1, count - (int)Singleton<BonusModel>.instance.GetBonus(BonusType.MonsterCountPerStage));
    }

    /// <summary>
    /// Starts the current stage from its first monster; once its boss is beaten, the next stage.
    /// </summary>
    public void StartStage()
    {
        if (Singleton<StageLogicController>.instance.bossDefeated)
        {
            Singleton<StageLogicController>.instance.ChangeStage(GetNextStage());
            return;
        }
        kills = 0;
        SpawnNextMonster();
    }

    /// <summary>
    /// Runs the boss timer and brings the next monster once the last one's death has played.
    /// </summary>
    public void Update(float deltaTime)
    {
        MonsterModel monster = Singleton<MonsterModel>.instance;
        if (monster.isBoss && monster.IsAlive())
        {
            bossTimeLeft -= deltaTime;
            if (bossTimeLeft <= 0)
                BossFailed();
        }
        if (nextMonsterTime >= 0)
        {
            nextMonsterTime -= deltaTime;
            if (nextMonsterTime < 0)
            {
                if (Singleton<StageLogicController>.instance.bossDefeated)
                    StartStage();
                else
                    SpawnNextMonster();
            }
        }
    }

    private void SpawnNextMonster()
    {
        bool boss = kills >= GetMonsterCount();
        Singleton<MonsterModel>.instance.SpawnMonster(Singleton<StageLogicController>.instance.currentStage, boss);
        bossTimeLeft = boss ? BOSS_TIME + (float)Singleton<BonusModel>.instance.GetBonus(BonusType.BossTimer) : 0;
    }

    /// <summary>
    /// Drops the monster's gold, a horde's for each of its monsters (ten times as much at the
    /// Goldx10 chance), and counts the kill, a horde's as its count toward the stage. At
    /// the mana monster chance it also sends mana strips: manaMonsterPercentage of the mana cap,
    /// plus the ManaMonsterMana bonus.
    /// </summary>
    private void MonsterKilled(MonsterModel monster)
    {
        double gold = monster.GetMonsterCurrentGold() * monster.count;
        if (UnityEngine.Random.value < Singleton<BonusModel>.instance.Get10xGoldChance())
            gold *= 10;
        CoinsQueue.DropInGame(gold, monster.isBoss || monster.isChesterson ? COINS_PER_BOSS : COINS_PER_MONSTER);
        if (UnityEngine.Random.value < ServerVarsModel.manaMonsterChance)
            Singleton<HUD>.instance.SpawnManaStrips(monster.transform.position, (ServerVarsModel.manaMonsterPercentage + (float)Singleton<BonusModel>.instance.GetBonus(BonusType.ManaMonsterMana)) * Singleton<PlayerModel>.instance.currentManaCap);

        AchievementModel achievements = Singleton<AchievementModel>.instance;
        achievements.AddProgress(AchievementType.MonsterKill, 1);
        if (monster.isChesterson)
            achievements.AddProgress(AchievementType.Chesterson, 1);
        if (monster.isBoss)
        {
            achievements.AddProgress(AchievementType.BossKill, 1);
            Singleton<StageLogicController>.instance.bossDefeated = true;
        }
        else
        {
            kills += monster.count;
        }
        nextMonsterTime = ServerVarsModel.killAnimationTime;
    }

    /// <summary>
    /// A boss that outlives its timer leaves: the stage starts again from its first monster.
    /// </summary>
    private void BossFailed()
    {
        kills = 0;
        SpawnNextMonster();
        Singleton<PanelModel>.instance.CreateBossBattleFailedPanel();
    }
}
