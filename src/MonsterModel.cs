using System;
using UnityEngine;

/// <summary>
/// Hit points and gold of the current stage's monsters, and the monster being fought (it stands
/// at this object's position).
/// </summary>
public class MonsterModel : Singleton<MonsterModel>
{
    // The kind on screen (a BackgroundInfo monster or boss), its hit points left and in all.
    public Tuple<MonsterType, int> currentMonster { get; private set; }
    public bool isBoss { get; private set; }
    public bool isChesterson { get; private set; }
    // Monsters that came together (a horde, at the multi monster chance): their kill counts as
    // that many, with their gold.
    public const int HORDE_COUNT = 3;
    public int count { get; private set; }
    public double maxHP { get; private set; }
    private double currentHP;

    public bool IsAlive()
    {
        return currentMonster != null && currentHP > 0;
    }

    public double GetMonsterCurrentHP()
    {
        return currentHP;
    }

    /// <summary>
    /// Gold of a regular monster of the current stage.
    /// </summary>
    public double GetMonsterBaseGold()
    {
        return GetMonsterGold(Singleton<StageLogicController>.instance.currentStage);
    }

    /// <summary>
    /// Gold the monster being fought drops.
    /// </summary>
    public double GetMonsterCurrentGold()
    {
        if (isBoss)
            return GetBossGold(Singleton<StageLogicController>.instance.currentStage);
        return isChesterson ? GetChestersonGold() : GetMonsterBaseGold();
    }

    public double GetChestersonGold()
    {
        return GetMonsterBaseGold() * Singleton<BonusModel>.instance.GetChestersonMultiplier();
    }

    #region Stage formulas
    /// <summary>
    /// monsterHPMultiplier * monsterHPBase1^stage up to monsterHPLevelOff, then monsterHPBase2 for
    /// each stage past it; the MonsterHP bonus scales it.
    /// </summary>
    public double GetMonsterHP(int stage)
    {
        return GetUnscaledHP(stage) * Singleton<BonusModel>.instance.GetBonus(BonusType.MonsterHP);
    }

    /// <summary>
    /// A regular monster's hit points times the theme multiplier of the stage's place in its world.
    /// </summary>
    public double GetBossHP(int stage)
    {
        return GetMonsterHP(stage) * ServerVarsModel.themeMultiplierSequence[(stage - 1) % ServerVarsModel.themeMultiplierSequence.Length];
    }

    /// <summary>
    /// A share of the unscaled hit points that grows by monsterGoldSlope a stage until
    /// noMoreMonsterGoldSlope, times the GoldAll bonus.
    /// </summary>
    public double GetMonsterGold(int stage)
    {
        double share = ServerVarsModel.monsterGoldMultiplier + ServerVarsModel.monsterGoldSlope * Math.Min(stage, ServerVarsModel.noMoreMonsterGoldSlope);
        return GetUnscaledHP(stage) * share * Singleton<BonusModel>.instance.GetBonus(BonusType.GoldAll);
    }

    /// <summary>
    /// bossGoldMultiplier, plus bossGoldMultiplierSlope for each stage before it in its world, up
    /// to maxBossGoldMultiplier, times a regular monster's gold.
    /// </summary>
    public double GetBossGold(int stage)
    {
        float multiplier = ServerVarsModel.bossGoldMultiplier + ServerVarsModel.bossGoldMultiplierSlope * ((stage - 1) % GHConst.STAGES_PER_WORLD);
        return GetMonsterGold(stage) * Mathf.Min(multiplier, ServerVarsModel.maxBossGoldMultiplier);
    }

    private double GetUnscaledHP(int stage)
    {
        float levelOff = ServerVarsModel.monsterHPLevelOff;
        return ServerVarsModel.monsterHPMultiplier * Math.Pow(ServerVarsModel.monsterHPBase1, Math.Min(stage, levelOff))
            * Math.Pow(ServerVarsModel.monsterHPBase2, Math.Max(stage - levelOff, 0));
    }
    #endregion

    #region The monster being fought
    /// <summary>
    /// Brings out the stage's boss, or one of its monsters (of the first kinds the background cycle
    /// allows), which is a Chesterson at the Chesterson chance and a horde at the multi monster
    /// chance.
    /// </summary>
    public void SpawnMonster(int stage, bool boss)
    {
        BackgroundModel backgroundModel = Singleton<BackgroundModel>.instance;
        isBoss = boss;
        isChesterson = !boss && UnityEngine.Random.value < Singleton<BonusModel>.instance.GetChestersonChance();
        count = !boss && UnityEngine.Random.value < Singleton<BonusModel>.instance.GetMultiMonsterChance() ? HORDE_COUNT : 1;
        if (boss)
        {
            currentMonster = backgroundModel.GetBossByLevel(stage);
        }
        else
        {
            var monsters = backgroundModel.GetMonsterListByLevel(stage);
            int kinds = Mathf.Clamp(backgroundModel.GetCurrentBackgroundCycleInfo(stage).numberOfMonsters, 1, monsters.Count);
            currentMonster = monsters[UnityEngine.Random.Range(0, kinds)];
        }
        maxHP = boss ? GetBossHP(stage) : GetMonsterHP(stage);
        currentHP = maxHP;
        transform.position = new Vector3(0, backgroundModel.GetGroundPos().y, GHConst.MONSTER_Z);
    }

    /// <summary>
    /// Takes the damage off the hit points; true when it kills the monster.
    /// </summary>
    public bool TakeDamage(double damage)
    {
        currentHP = Math.Max(0, currentHP - damage);
        return currentHP <= 0;
    }
    #endregion
}
