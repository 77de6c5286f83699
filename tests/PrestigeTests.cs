// Prestige (rebirth, relics) and the skill tree (talents, skill points), through the game's own code.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Part of the "engine" collection, so these tests run one after another with the other
/// engine-driven tests.
/// </summary>
[Collection("engine")]
public class PrestigeTests
{
    static PlayerModel Player { get { return PlayerModel.Instance; } }
    static SkillTreeModel Tree { get { return SkillTreeModel.Instance; } }
    /// <summary>
    /// Single throws unless exactly one prestige list item exists.
    /// </summary>
    static PrestigeListItem Item { get { return UnityEngine.Object.FindObjectsOfType<PrestigeListItem>().Single(); } }
    static T Panel<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Single(); }

    static double RelicsAt(int stage)
    {
        // Relics are floor(pow(max(0, stage − relicFromStageBaseline) / relicFromStageDivider,
        // relicFromStagePower)); stages at or below the baseline give 0 through the Max.
        return Math.Floor(Math.Pow(Math.Max(0, stage - ServerVarsModel.relicFromStageBaseline) / ServerVarsModel.relicFromStageDivider, ServerVarsModel.relicFromStagePower));
    }

    // The sword master bought up to the prestige level with the Max amount, at the given stage.
    static void ReadyToPrestige(int stage)
    {
        Player.AddGold(1e18);
        PlayerTabScript.Instance.multiplierButton.SimulateClick();
        Engine.Step(3);
        PlayerTabScript.Instance.maxButton.SimulateClick();
        Engine.RunSeconds(0.2f);
        PlayerTabScript.Instance.playerListItem.buyButton.SimulateClick();
        // The stage is changed after the level-up, so that the level and the stage are both set
        // before a prestige is asked for.
        StageLogicController.Instance.ChangeStage(stage);
        Engine.Step();
    }

    [Fact]
    public void ListItemOpensPrestigeAtItsLevelAndThePrestigeGivesRelicsResetsTheRunAndLasts()
    {
        string data = World.Start("PlayScene");
        Assert.Equal("Unlocks at Lvl " + ServerVarsModel.prestigeLevelReq, Item.buttonPromptText.text);
        Item.buyButton.SimulateClick();
        Engine.Step(2);
        // Below the required level, the click opens no prestige panel.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PrestigePanelScript>());

        ReadyToPrestige(100);
        Assert.Equal("Prestige", Item.buttonPromptText.text);
        // The gold held just before prestige is kept and compared with goldLostToPrestige
        // afterwards.
        double gold = Player.gold;
        Item.buyButton.SimulateClick();
        Engine.Step(2);
        Assert.Contains(RelicsAt(100) + " relics and 2 skill points", Panel<PrestigePanelScript>().description.text);
        Panel<PrestigePanelScript>().yesButton.SimulateClick();
        // The six seconds let the prestige's effects finish before the reset is checked.
        Engine.RunSeconds(6);

        Assert.Equal(RelicsAt(100), Player.relics);
        Assert.Equal(RelicsAt(100).ToString(), HUD.Instance.relicText.text);
        Assert.Equal(1, StageLogicController.Instance.currentStage);
        Assert.Equal(1, Player.level);
        Assert.Equal("Lv. <#52B8F0>1</color>", PlayerTabScript.Instance.playerListItem.levelText.text);
        Assert.Equal(0, Player.gold);
        Assert.Equal(gold, Player.goldLostToPrestige);
        Assert.Equal(1, PrestigeModel.Instance.GetPrestigeCount());
        // After the reset to level 1, the button goes back to showing the level requirement.
        Assert.Equal("Unlocks at Lvl " + ServerVarsModel.prestigeLevelReq, Item.buttonPromptText.text);
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        Assert.Equal(RelicsAt(100).ToString(), HUD.Instance.relicText.text);
        Assert.Equal(1, PrestigeModel.Instance.GetPrestigeCount());
        // After the restart, the last prestige time read from the save is less than a minute old.
        Assert.True((GHTime.currentTimeUTC - PrestigeModel.Instance.lastPrestigeTime).TotalMinutes < 1);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void SkillTreeUpgradesAMetTalentWithPointsAndRefusesOneWhosePrerequisiteIsLocked()
    {
        World.Start("PlayScene");
        Player.AddSkillPoints(3);
        PlayerTabScript.Instance.skillTreeButton.SimulateClick();
        Engine.Step(2);
        SkillTreePanelScript panel = Panel<SkillTreePanelScript>();
        // The first talent shown is at level 0, so its description shows 0%.
        Assert.Equal("0% more chance of several monsters", panel.description.text);
        panel.yesButton.SimulateClick();
        Engine.Step(2);
        // One upgrade raises MultiMonsters to level 1 and costs one point, leaving 2.
        Assert.Equal(1, Tree.GetTalentLevel(TalentID.MultiMonsters));
        Assert.Equal(2, Player.skillPoints);
        Assert.Equal("1% more chance of several monsters", panel.description.text);
        Assert.Equal("Skill Points: 2", panel.skillPointsText.text);
        // The multi-monster chance is the base chance plus the talent's 0.01, compared to 5
        // decimal places.
        Assert.Equal(ServerVarsModel.multiMonsterBaseChance + 0.01f, BonusModel.Instance.GetMultiMonsterChance(), 5);

        TalentItemScript storm = panel.talentItems[2];
        storm.GetComponent<tk2dUIItem>().SimulateClick();
        Engine.Step(2);
        Assert.Equal("Requires Heavenly Fury", panel.requirementText.text);
        Assert.False(storm.upgradeIcon.activeSelf);
        // Because the prerequisite is locked, this click upgrades nothing and spends no points.
        panel.yesButton.SimulateClick();
        Engine.Step(2);
        Assert.Equal(0, Tree.GetTalentLevel(TalentID.CritSkillBoost));
        Assert.Equal(2, Player.skillPoints);
        // The talent at index 1 does show its upgrade icon.
        Assert.True(panel.talentItems[1].upgradeIcon.activeSelf);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void RelicsComeFromTheStageReachedPastTheBaseline()
    {
        World.Start("PlayScene");
        foreach (int stage in new[] { 1, 75, 100, 200 })
        {
            StageLogicController.Instance.ChangeStage(stage);
            // The game's own relic count matches the formula in RelicsAt at every stage tried.
            Assert.Equal(RelicsAt(stage), PrestigeModel.Instance.GetPrestigeRelics());
        }
        // Stage 75 lies within the baseline, so it gives 0; stage 100 gives 2 and stage 200 gives
        // 41.
        Assert.Equal(0, RelicsAt(75));
        Assert.Equal(2, RelicsAt(100));
        Assert.Equal(41, RelicsAt(200));
    }

    [Fact]
    public void RelicsAreTheSameOnAPhoneThatWritesDecimalsWithAComma()
    {
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo before = CultureInfo.CurrentCulture;
        // CultureInfo.CurrentCulture is restored in the finally block, so later tests in the
        // collection run under the culture they started with.
        CultureInfo.CurrentCulture = comma;
        try
        {
            World.Start("PlayScene");
            StageLogicController.Instance.ChangeStage(200);
            // Even with a comma as the decimal separator, stage 200 gives the same 41 relics as
            // under the invariant culture.
            Assert.Equal(41, PrestigeModel.Instance.GetPrestigeRelics());
        }
        finally { CultureInfo.CurrentCulture = before; }
    }

    [Fact]
    public void RebirthKeepsDiamondsRelicsTalentsAndTheHighestStageAndGivesSkillPointsForTheStage()
    {
        World.Start("PlayScene");
        Player.AddDiamonds(30, DiamondTransactionType.Server);
        Player.AddRelics(5);
        Player.AddSkillPoints(1);
        // The single skill point is spent on MultiMonsters, leaving none before the prestige.
        Assert.True(Tree.UpgradeTalent(TalentID.MultiMonsters));
        ReadyToPrestige(150);
        Assert.Equal(1, Player.skillPoints); // stage 51 gave its point once
        PrestigeModel.Instance.Prestige();
        Engine.RunSeconds(6);

        Assert.Equal(30, Player.Diamonds);
        Assert.Equal(5 + RelicsAt(150), Player.relics);
        Assert.Equal(1, Tree.GetTalentLevel(TalentID.MultiMonsters));
        // The highest stage reached, 150, is kept through the rebirth.
        Assert.Equal(150, Player.GetMaxStageReached());
        Assert.Equal(1 + 3, Player.skillPoints); // one at stage 50, then one every 50 stages
        // The rebirth counts once toward the PrestigeCount achievement.
        Assert.Equal(1, AchievementModel.Instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress);
        StageLogicController.Instance.ChangeStage(51);
        // Reaching stage 51 again brings no further point, so the total stays 4.
        Assert.Equal(4, Player.skillPoints);
    }

    [Fact]
    public void TalentsCostTheirLevelsPointsNeedTheirStageAndStopAtTheTop()
    {
        World.Start("PlayScene");
        Player.AddSkillPoints(20);
        Assert.True(Tree.UpgradeTalent(TalentID.MultiMonsters));
        Assert.True(Tree.UpgradeTalent(TalentID.MultiMonsters));
        Assert.True(Tree.UpgradeTalent(TalentID.MultiMonsters));
        // Each level costs as many points as the level it reaches: 1, then 2, then 3.
        Assert.Equal(20 - 1 - 2 - 3, Player.skillPoints);
        // MultiMonsters stops at level 3, so a fourth upgrade is refused.
        Assert.False(Tree.UpgradeTalent(TalentID.MultiMonsters));
        // Three levels give 0.01 each, 0.03 in all.
        Assert.Equal(0.03, Tree.GetCurrentTalentAmount(TalentID.MultiMonsters), 6);

        Assert.True(Tree.UpgradeTalent(TalentID.MidasSkillBoost));
        Assert.False(Tree.GetStageReqMet(TalentID.HelperDmgSkillBoost));
        Assert.False(Tree.UpgradeTalent(TalentID.HelperDmgSkillBoost));
        StageLogicController.Instance.ChangeStage(50);
        // Once stage 50 is reached, the stage requirement is met and the upgrade goes through.
        Assert.True(Tree.UpgradeTalent(TalentID.HelperDmgSkillBoost));
        Assert.Equal(14 - 1 - 2, Player.skillPoints);

        Player.AddSkillPoints(-Player.skillPoints);
        // With no skill points left, any upgrade is refused.
        Assert.False(Tree.UpgradeTalent(TalentID.BurstSkillBoost));
    }
}
