/*
 * Tapping is tested with simulated screen taps in a started PlayScene: damage, kills, stage
 * progress, boss timeout, gold, critical hits, mana monsters, hordes and gold earned while away.
 * The tap helper hits one fixed screen point. KillToTheBoss raises tap damage under the source
 * "test" and repeats taps until the boss shows. Tests that change static ServerVarsModel values
 * put them back in finally, because those statics outlive the test.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class TapTests
{
    static MonsterModel Monster { get { return MonsterModel.Instance; } }
    static StageLogicController Stages { get { return StageLogicController.Instance; } }
    static PlayerModel Player { get { return PlayerModel.Instance; } }

    // A tap on the monster, spaced as the tap limiter allows.
    static void Tap() { Engine.Tap(540, 1200); Engine.Step(4); }

    // Every tap kills: the stage's monsters, one after the other, until its boss comes.
    static void KillToTheBoss()
    {
        // Adds tap damage under the source "test", the name the boss-timer test removes it by.
        BonusModel.Instance.ModifyBonus(BonusType.TapDamage, 1000, "test");
        // Half a second between kills gives the next monster time to come.
        while (!Monster.isBoss) { Tap(); Engine.RunSeconds(0.5f); }
    }

    [Fact]
    public void TapsKillTheMonstersForGoldAndMoveThroughTheStage()
    {
        World.Start("PlayScene");
        double hp = Monster.GetMonsterCurrentHP();
        Tap();
        // A single tap takes exactly currentDamage off the monster's HP and kills nothing, so
        // progress is still 0/10.
        Assert.Equal(hp - Player.currentDamage, Monster.GetMonsterCurrentHP(), 6);
        Assert.Equal("0/10", Stages.progressText.text);

        KillToTheBoss();
        Assert.Equal(1, Stages.currentStage);
        Tap();
        Engine.RunSeconds(3f);
        // Ten kills bring the boss, and the tap that kills it moves the game to stage 2 within 3
        // s.
        Assert.Equal(2, Stages.currentStage);
        Assert.Equal("Stage 2", Stages.stageText.text);
        // The 11 kills are the 10 monsters and the boss.
        Assert.Equal(11, AchievementModel.Instance.GetAchievmentInfo(AchievementType.MonsterKill).progress);
        Assert.True(Player.gold > 1);
        // The HUD shows the floor of the gold in short form.
        Assert.Equal(GHTool.ShowDoubleInShortString(Math.Floor(Player.gold)), HUD.Instance.coinText.text);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ACycleRowWithoutItsThemeEndKeepsItsDefaultSoTheNextStageComes()
    {
        GameServer.Reset();
        string data = World.NewFolder();
        Directory.CreateDirectory(Path.Combine(data, "gamedata"));
        // One cycle row for level 1 with an empty ThemeEnd column.
        File.WriteAllText(Path.Combine(data, "gamedata", "BackgroundCycleInfo.csv"), "Level,ThemeEnd,MonsterDiversity,Scale\n1,,2,1\n");
        World.Start("PlayScene", data);
        KillToTheBoss();
        Tap();
        Engine.RunSeconds(3f);
        Assert.Equal("Stage 2", Stages.stageText.text);
        // Stage 2 still comes and gets the background type of level 1's row.
        Assert.Equal(BackgroundModel.Instance.GetLevelInfo(1).backgroundType, BackgroundModel.Instance.GetBackgroundThemeByLevel(2));
    }

    [Fact]
    public void WaitingAndTappingTheHudDealNoDamage()
    {
        World.Start("PlayScene");
        double hp = Monster.GetMonsterCurrentHP();
        Engine.RunSeconds(5f);
        // A tap near the top of the screen lands on the HUD. It must not hurt the monster or count
        // as a tap.
        Engine.Tap(540, 200);
        Engine.Step(4);
        Assert.Equal(hp, Monster.GetMonsterCurrentHP());
        Assert.Equal(0, AchievementModel.Instance.GetAchievmentInfo(AchievementType.TapCount).progress);
    }

    [Fact]
    public void CriticalTapsComeAtTheCritChanceAndDealBetweenTheMultipliers()
    {
        World.Start("PlayScene");
        Assert.Equal(ServerVarsModel.playerCritChance, Player.critChance, 6);
        for (int i = 0; i < 100; i++)
        {
            double damage = Player.GetCriticalDamage();
            // Each critical hit falls between currentDamage times the minimum and the maximum crit
            // multiplier.
            Assert.InRange(damage, Player.currentDamage * ServerVarsModel.playerCritMinMult, Player.currentDamage * ServerVarsModel.playerCritMaxMult);
        }
        BonusModel.Instance.ModifyBonus(BonusType.CritChance, 5, "test");
        // Adding 5 to the crit chance pushes it to the cap, maxCritChance.
        Assert.Equal(ServerVarsModel.maxCritChance, Player.critChance, 6);
        for (int i = 0; i < 20; i++) Tap();
        // The test accepts any count from 4 to 16 critical hits out of 20 taps at the capped
        // chance.
        Assert.InRange(AchievementModel.Instance.GetAchievmentInfo(AchievementType.CriticalCount).progress, 4, 16);
    }

    [Fact]
    public void ABossThatOutlivesItsTimerSendsTheStageBackToItsFirstMonster()
    {
        World.Start("PlayScene");
        BonusModel.Instance.ModifyBonus(BonusType.BossTimer, 10, "longer boss");
        KillToTheBoss();
        // Removing the "test" damage lets the boss live; the boss-timer bonus, under another name,
        // stays.
        BonusModel.Instance.RemoveBonus("test");
        Engine.RunSeconds(StageLogic.BOSS_TIME + 9);
        Assert.True(Monster.isBoss);
        Engine.RunSeconds(2f);
        // The boss is still there 9 s past BOSS_TIME and gone 2 s later, which puts the extended
        // timeout between those two points.
        Assert.False(Monster.isBoss);
        Assert.Equal(1, Stages.currentStage);
        Assert.Equal("0/10", Stages.progressText.text);
        // A failed boss fight shows the BossBattleFailedPanel clone.
        Assert.Contains(Engine.AllObjects, g => g.name == "BossBattleFailedPanel(Clone)");
    }

    [Fact]
    public void GoldGrowsWithTheStageAndAKillPaysTheMonstersGold()
    {
        World.Start("PlayScene");
        Assert.True(Monster.GetMonsterHP(2) > Monster.GetMonsterHP(1) && Monster.GetMonsterGold(2) > Monster.GetMonsterGold(1));
        // Boss HP on stage 1 is monster HP times the first theme multiplier.
        Assert.Equal(Monster.GetMonsterHP(1) * ServerVarsModel.themeMultiplierSequence[0], Monster.GetBossHP(1), 6);
        // Boss gold adds the slope once per stage above 1. On stage 3 that is monster gold times
        // (bossGoldMultiplier + 2 × slope).
        Assert.Equal(Monster.GetMonsterGold(3) * (ServerVarsModel.bossGoldMultiplier + 2 * ServerVarsModel.bossGoldMultiplierSlope), Monster.GetBossGold(3), 6);
        double gold = Monster.GetMonsterGold(1);
        BonusModel.Instance.ModifyBonus(BonusType.GoldAll, 2, "more gold");
        // A GoldAll bonus of 2 doubles the monster's gold.
        Assert.Equal(2 * gold, Monster.GetMonsterGold(1), 6);

        BonusModel.Instance.ModifyBonus(BonusType.TapDamage, 1000, "test");
        double drop = Monster.GetMonsterCurrentGold();
        Tap();
        Engine.RunSeconds(3f);
        // The gold shown on the monster before the kill is all the gold the game then has.
        Assert.Equal(drop, Player.gold, 6);
    }

    [Fact]
    public void AManaMonsterSendsStripsThatGiveItsShareOfTheManaCapRaisedByItsBonus()
    {
        World.Start("PlayScene");
        // The cap bonus of 40 is the base for every mana amount checked below.
        BonusModel.Instance.ModifyBonus(BonusType.ManaPoolCap, 40, "cap");
        BonusModel.Instance.ModifyBonus(BonusType.TapDamage, 1000, "test");
        float chance = ServerVarsModel.manaMonsterChance;
        try
        {
            ServerVarsModel.manaMonsterChance = 0f;
            Tap();
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<ManaStripDroppedItem>());
            Engine.RunSeconds(1f);
            // With the chance at 0, no strips drop and mana stays near zero.
            Assert.InRange(Player.currentMana, 0, 0.1);

            // The mana regenerates meanwhile, a few hundredths.
            ServerVarsModel.manaMonsterChance = 1f;
            float mana = Player.currentMana;
            Tap();
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<ManaStripDroppedItem>());
            Engine.RunSeconds(1f);
            // A mana monster's strips give manaMonsterPercentage × 40, with 0.1 allowed for
            // regeneration. Example: a percentage of 0.1 gives 4 to 4.1.
            Assert.InRange(Player.currentMana - mana, ServerVarsModel.manaMonsterPercentage * 40, ServerVarsModel.manaMonsterPercentage * 40 + 0.1);

            BonusModel.Instance.ModifyBonus(BonusType.ManaMonsterMana, 0.25, "more mana");
            // Mana is emptied first, so the next gain is read from zero.
            Player.SpendMana(Player.currentMana);
            Tap();
            Engine.RunSeconds(1f);
            // The 0.25 bonus adds to the percentage: (percentage + 0.25) × 40.
            Assert.InRange(Player.currentMana, (ServerVarsModel.manaMonsterPercentage + 0.25) * 40, (ServerVarsModel.manaMonsterPercentage + 0.25) * 40 + 0.1);
        }
        finally
        {
            ServerVarsModel.manaMonsterChance = chance;
        }
    }

    [Fact]
    public void WithMonsterHordeBoughtSomeMonstersAreHordesWhoseKillCountsAndPaysForEachOfThem()
    {
        World.Start("PlayScene");
        float chance = ServerVarsModel.multiMonsterBaseChance;
        try
        {
            // A base chance of 0.49 with the talent is expected to give both hordes and single
            // monsters within one stage.
            ServerVarsModel.multiMonsterBaseChance = 0.49f;
            Player.AddSkillPoints(1);
            Assert.True(SkillTreeModel.Instance.UpgradeTalent(TalentID.MultiMonsters));
            BonusModel.Instance.ModifyBonus(BonusType.TapDamage, 1000, "test");
            var counted = new System.Collections.Generic.List<int>();
            while (!Monster.isBoss)
            {
                int kills = Stages.mainStageLogic.kills;
                double gold = Player.gold, oneMonster = Monster.GetMonsterCurrentGold();
                Tap();
                Engine.RunSeconds(3f);
                counted.Add(Stages.mainStageLogic.kills - kills);
                // Each tap pays one monster's gold per kill it counted, and the progress text
                // follows the kill count.
                Assert.Equal(counted[counted.Count - 1] * oneMonster, Player.gold - gold, 6);
                if (!Monster.isBoss)
                    Assert.Equal(Stages.mainStageLogic.kills + "/10", Stages.progressText.text);
            }
            Assert.Contains(MonsterModel.HORDE_COUNT, counted);
            Assert.Contains(1, counted);
            // The three asserts require both a horde kill of HORDE_COUNT and a single kill, and a
            // boss that is a lone monster.
            Assert.Equal(1, Monster.count);
        }
        finally
        {
            ServerVarsModel.multiMonsterBaseChance = chance;
        }
    }

    [Fact]
    public void CoinsInFlightLandAtQuitAndTimeAwayPaysWhatTheHeroesEarn()
    {
        string data = World.Start("PlayScene");
        Player.AddGold(100);
        Assert.True(HelperModel.Instance.UpgradeHelper(HelperID.H01));
        BonusModel.Instance.ModifyBonus(BonusType.TapDamage, 1000, "test");
        // The expected gold includes the kill's gold, whose coins are still in flight when the
        // game quits.
        double gold = Player.gold + Monster.GetMonsterCurrentGold();
        Tap();
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        // The coins in flight were added at quit and come back after the reload.
        Assert.Equal(gold, Player.gold, 6);
        GHTime.Instance.InactiveElapsedTime(3600);
        // One hour away offers the gold the heroes would have earned, as computed by
        // CalculateStageAdvance.
        double offered = (double)InactiveGameplayModel.Instance.CalculateStageAdvance(3600)["goldAccumulated"];
        Assert.True(offered > 0);
        Assert.True(HUD.Instance.inactiveGoldButton.GetComponent<UILocationInfo>().isIn);
        HUD.Instance.inactiveGoldButton.SimulateClick();
        Engine.RunSeconds(3f);
        // Collecting from the inactive-gold button adds exactly the offered amount, checked to 3
        // decimal places.
        Assert.Equal(gold + offered, Player.gold, 3);
    }
}
