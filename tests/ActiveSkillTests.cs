// Active skills and mana: the HUD's skill buttons and their panel, mana regeneration, the free mana potion.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one at a time, which these need because they share static
/// singletons and the static clock.
/// </summary>
[Collection("engine")]
public class ActiveSkillTests
{
    const ActiveSkillID Burst = ActiveSkillID.BurstDamage, FireSword = ActiveSkillID.TapBoost;
    static PlayerModel Player { get { return PlayerModel.Instance; } }
    static ActiveSkillModel Skills { get { return ActiveSkillModel.Instance; } }
    static ActiveSkillButton Button(ActiveSkillID id) { return HUD.Instance.GetActiveSkillButton(id); }
    /// <summary>
    /// Single throws unless exactly one panel exists, so each lookup also checks that the panel
    /// opened once and no stale one is left.
    /// </summary>
    static ActiveSkillPanelScript Panel() { return Object.FindObjectsOfType<ActiveSkillPanelScript>().Single(); }

    // Learns or levels the skill on its panel, opened from its HUD button, then closes the panel.
    static void LevelUp(ActiveSkillID id)
    {
        // The panel is looked up only after two frames have run, so it exists by then; two more
        // frames follow the close.
        Button(id).upgradeButton.SimulateClick();
        Engine.Step(2);
        Panel().yesButton.SimulateClick();
        Panel().closeButton.SimulateClick();
        Engine.Step(2);
    }

    static void Cast(ActiveSkillID id) { Button(id).castButton.SimulateClick(); Engine.Step(3); }
    static void DrinkPotion() { HUD.Instance.manaPotionButton.SimulateClick(); Engine.Step(); }

    // The sword master bought up to the level, through the player tab's buy button.
    static void SwordMasterTo(int level)
    {
        // Each purchase gets exactly its upgradeCost in gold first, so the gold checked later
        // counts only what skills cost.
        while (Player.level < level) { Player.AddGold(Player.upgradeCost); PlayerTabScript.Instance.playerListItem.buyButton.SimulateClick(); }
    }

    static List<double> Hits(DamageType type)
    {
        var hits = new List<double>();
        StageLogicController.Instance.DamageDealtToMonsterDelegate += (damage, t) => { if (t == type) hits.Add(damage); };
        return hits;
    }

    [Fact]
    public void ManaRegeneratesAtItsRateUpToTheCapOnTheHud()
    {
        World.Start("PlayScene");
        Player.AddGold(10);
        LevelUp(Burst);
        Assert.Equal(0, Player.gold);
        Assert.Equal(ServerVarsModel.manaCapPerSkill, Player.currentManaCap);
        Engine.RunSeconds(75);
        // At the rate the HUD text shows, 2 per minute, 75 s gives 2.5 mana; the text shows 2
        // against a cap of 35.
        Assert.Equal(ServerVarsModel.manaRegenBaseInMinutes * 75 / 60, Player.currentMana, 1);
        Assert.Equal("<#34f5ff>2/35 <#959595>(+2/min)", StatsDisplayScript.Instance.manaText.text);

        // A bonus of 58 brings the rate to 60 per minute, so 40 s would add 40 and overshoot; mana
        // must stop at the cap of 35.
        BonusModel.Instance.ModifyBonus(BonusType.ManaRegen, 58, "test");
        Engine.RunSeconds(40);
        Assert.Equal(35f, Player.currentMana);
        Assert.Equal("<#34f5ff>35/35 <#959595>(+60/min)", StatsDisplayScript.Instance.manaText.text);
    }

    [Fact]
    public void ACastSpendsItsManaHitsRunsItsDurationThenCoolsDown()
    {
        World.Start("PlayScene");
        Player.AddGold(10);
        LevelUp(Burst);
        DrinkPotion();
        var strikes = Hits(DamageType.ActiveSkillHeavenlyStrike);
        double strike = Skills.GetSkillAmount(Burst, 1) * Player.GetPlayerDamageWithAverageCrit();
        Cast(Burst);
        // The potion filled mana to 35 and one cast costs 25, leaving 10.
        Assert.Equal(35 - 25, Player.currentMana, 1);
        Assert.Equal(new[] { strike }, strikes);
        Assert.Equal("Heavenly Strike\nActive 1s", Button(Burst).statusText.text);

        Engine.RunSeconds(1);
        Assert.False(Skills.IsSkillActive(Burst));
        Assert.Equal("Heavenly Strike\nReady in 60s", Button(Burst).statusText.text);
        // With regen this high, mana cannot be what blocks the next cast, so its failing shows
        // that the 60 s cooldown does.
        BonusModel.Instance.ModifyBonus(BonusType.ManaRegen, 600, "test");
        Cast(Burst);
        Assert.Single(strikes);
        Engine.RunSeconds(60);
        Assert.Equal("Heavenly Strike Lv. 1\n25 mana", Button(Burst).statusText.text);
        Cast(Burst);
        Assert.Equal(2, strikes.Count);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheFreeManaPotionFillsTheManaThenWaitsItsTimeEvenOverARestart()
    {
        string data = World.Start("PlayScene");
        UILocationInfo potion = HUD.Instance.manaPotionButton.GetComponent<UILocationInfo>();
        Assert.True(potion.isIn);
        Player.AddGold(10);
        LevelUp(Burst);
        DrinkPotion();
        Assert.Equal(35f, Player.currentMana);
        Assert.False(potion.isIn);
        Cast(Burst);
        // A second drink while the potion waits must leave the 10 mana that the cast left.
        DrinkPotion();
        Assert.Equal(10f, Player.currentMana, 1);
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        Assert.False(HUD.Instance.manaPotionButton.GetComponent<UILocationInfo>().isIn);
        Assert.Equal(1, Skills.GetSkillLevel(Burst));
        // The cooldown started by the cast is expected to survive the restart; the 59 to 61 s
        // window allows for the frames run in between.
        Assert.InRange(Skills.GetSkillInfo(Burst).cooldownTimer, 59f, 61f);
    }

    [Fact]
    public void LearningNeedsTheSwordMasterLevelAndTheGoldAndEachLevelCostsMoreAndRaisesTheCap()
    {
        World.Start("PlayScene");
        Player.AddGold(1000);
        // Below sword master level 5 the panel refuses, so even with ample gold the skill stays
        // unlearned.
        LevelUp(FireSword);
        Assert.Equal(0, Skills.GetSkillLevel(FireSword));
        Button(FireSword).upgradeButton.SimulateClick();
        Engine.Step(2);
        Assert.Equal("Needs sword master Lv. 5", Panel().yesButtonText.text);
        Panel().closeButton.SimulateClick();
        Engine.Step(2);

        SwordMasterTo(5);
        LevelUp(FireSword);
        LevelUp(FireSword);
        Assert.Equal(2, Skills.GetSkillLevel(FireSword));
        // The first level costs 40 and the second 40 times activeSkillCostMult; the sword master's
        // gold was granted for it and cancels out.
        Assert.Equal(1000 - 40 - 40 * ServerVarsModel.activeSkillCostMult, Player.gold, 6);
        Assert.Equal(2 * ServerVarsModel.manaCapPerSkill, Player.currentManaCap);
        LevelUp(FireSword);
        Assert.Equal(2, Skills.GetSkillLevel(FireSword));
    }

    [Fact]
    public void TooLittleManaDoesNotCastAndTheManaBonusLowersTheCost()
    {
        World.Start("PlayScene");
        Player.AddGold(10);
        LevelUp(Burst);
        var strikes = Hits(DamageType.ActiveSkillHeavenlyStrike);
        // No potion was drunk, so mana is far below the 25 a cast costs and the cast must do
        // nothing.
        Cast(Burst);
        Assert.False(Skills.IsSkillActive(Burst));
        Assert.Empty(strikes);

        // A bonus of 20 takes the cost from 25 down to 5, as the last assertion expects.
        BonusModel.Instance.ModifyBonus(BonusType.BurstDamageSkillMana, 20, "test");
        BonusModel.Instance.ModifyBonus(BonusType.ManaRegen, 600, "test regen");
        Engine.RunSeconds(1);
        // Regen of 602 per minute gives about 10 mana in the second; removing it first keeps the
        // cast's three frames from adding more than about 0.002.
        BonusModel.Instance.RemoveBonus("test regen");
        float mana = Player.currentMana;
        Cast(Burst);
        Assert.Single(strikes);
        Assert.Equal(mana - 5, Player.currentMana, 2);
    }

    [Fact]
    public void TheFireSwordRaisesTapDamageForItsDurationWithItsBonus()
    {
        World.Start("PlayScene");
        SwordMasterTo(5);
        Player.AddGold(40);
        LevelUp(FireSword);
        DrinkPotion();
        // With this duration bonus the boost is expected to outlast 39 s and be over by 40.5 s.
        BonusModel.Instance.ModifyBonus(BonusType.TapBoostSkillDuration, 10, "test");
        var taps = Hits(DamageType.Tap);
        double boost = Skills.GetSkillAmount(FireSword, 1) * Player.GetPlayerDamageWithAverageCrit();
        Cast(FireSword);
        Engine.RunSeconds(39);
        Engine.Tap(540, 1200);
        Engine.Step(4);
        // A boosted tap adds the boost, worked out before the cast, to the player's current
        // damage.
        Assert.Equal(Player.currentDamage + boost, taps.Last(), 6);
        Engine.RunSeconds(1.5f);
        Assert.False(Skills.IsSkillActive(FireSword));
        Engine.Tap(540, 1200);
        Engine.Step(4);
        Assert.Equal(Player.currentDamage, taps.Last(), 6);
    }

    [Fact]
    public void TheWarCryMultipliesTheHeroesDpsWhileItRuns()
    {
        World.Start("PlayScene");
        SwordMasterTo(25);
        Player.AddGold(4020);
        LevelUp(Burst);
        LevelUp(ActiveSkillID.HelperBoost);
        DrinkPotion();
        HelperTabScript.Instance.GetHelperListItem(HelperID.H01).buyButton.SimulateClick();
        double dps = HelperModel.Instance.GetAllHelperDPS();
        Cast(ActiveSkillID.HelperBoost);
        Assert.Equal(dps * Skills.GetSkillAmount(ActiveSkillID.HelperBoost, 1), HelperModel.Instance.GetAllHelperDPS(), 6);
        Engine.RunSeconds(30);
        Assert.Equal(dps, HelperModel.Instance.GetAllHelperDPS(), 6);
    }

    [Fact]
    public void TimeAwayRunsTheCooldownsAndRegeneratesMana()
    {
        World.Start("PlayScene");
        Player.AddGold(10);
        LevelUp(Burst);
        DrinkPotion();
        Cast(Burst);
        Engine.RunSeconds(2);
        // A minute away on top of the two seconds run must clear the 60 s cooldown.
        GHTime.Instance.InactiveElapsedTime(60);
        Assert.Equal(0f, Skills.GetSkillInfo(Burst).cooldownTimer);
        // From the 10 left after the cast, about 62 s at 2 per minute gives roughly 12.07.
        Assert.InRange(Player.currentMana, 12f, 12.2f);
    }
}
