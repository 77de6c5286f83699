// Heroes: hiring and levelling from the hero tab, their DPS on the monster, skills, weapons, the info panel and the
// lore book, through the game's own code; then the rules of cost, DPS and skill levels.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class HelperTests
{
    /// <summary>
    /// These shortcuts read Instance afresh on every access rather than keeping a reference, so the
    /// same shortcut works again after a test restarts the game.
    /// </summary>
    static HelperModel Heroes { get { return HelperModel.Instance; } }
    static PlayerModel Player { get { return PlayerModel.Instance; } }
    static HelperInfo Info(HelperID id) { return Heroes.GetHelperInfo(id); }
    /// <summary>
    /// The hero tab's list row for a hero; the buy button, the list item button and the texts the
    /// tests read all hang off it.
    /// </summary>
    static HelperPanelListItem Item(HelperID id) { return HelperTabScript.Instance.GetHelperListItem(id); }
    /// <summary>
    /// Single throws when the scene holds none or more than one T, so each use also asserts that
    /// exactly one such object exists.
    /// </summary>
    static T Only<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Single(); }
    /// <summary>
    /// Two frames after the simulated click give the game's handlers time to act before the next
    /// line reads any state.
    /// </summary>
    static void Click(tk2dUIItem button) { button.SimulateClick(); Engine.Step(2); }
    /// <summary>
    /// Returns the data folder World.Start reports; tests pass it back after Engine.Quit to reload
    /// the same save.
    /// </summary>
    static string Start(string data = null) { data = World.Start("PlayScene", data); World.OpenTab(Tab.TabHelper); return data; }

    /// <summary>
    /// Switches the hero tab to ten levels per click: the multiplier button opens the choice, three
    /// frames let it appear, then x10 is picked. Callers wait briefly afterwards so the rows
    /// refresh their amounts and costs.
    /// </summary>
    static void ChooseTen()
    {
        Click(HelperTabScript.Instance.multiplierButton);
        Engine.Step(3);
        Click(HelperTabScript.Instance.x10Button);
    }

    // Hires H01 and brings it to level 11 by x10 (past its first skill's level 10).
    static void HireAndLevelTen()
    {
        // Enough gold for the hire and the x10 step that follows it.
        Player.AddGold(1000);
        Click(Item(HelperID.H01).buyButton);
        ChooseTen();
        // Gives the rows time to switch to x10 amounts before the second click.
        Engine.RunSeconds(0.2f);
        Click(Item(HelperID.H01).buyButton);
    }

    [Fact]
    public void BuyButtonsHireAndLevelByTenForTheirCostAndTheHeroesHitTheMonsterEachSecond()
    {
        Start();
        Player.AddGold(1000);
        Click(Item(HelperID.H01).buyButton);
        Assert.Equal(1, Info(HelperID.H01).level);
        // Hiring H01 costs 10 here, so 1000 less the hire leaves 990.
        Assert.Equal(990, Player.gold, 6);
        // After a little play, the DPS label must show the hero's DPS in the short number format.
        Engine.RunSeconds(0.6f);
        Assert.Equal(GHTool.ShowDoubleInShortString(Info(HelperID.H01).currentDPS), StatsDisplayScript.Instance.helperDPSText.text);

        // The monster loses the heroes' total DPS each second, so over three seconds its HP falls
        // by 3 x GetAllHelperDPS().
        double hp = MonsterModel.Instance.GetMonsterCurrentHP();
        Engine.RunSeconds(3f);
        Assert.Equal(hp - 3 * Heroes.GetAllHelperDPS(), MonsterModel.Instance.GetMonsterCurrentHP(), 6);

        ChooseTen();
        Engine.RunSeconds(0.2f);
        // Read after the x10 choice, so upgradeCost is the price of hiring H02 straight to level
        // 10, and the button text must show it.
        double cost = Info(HelperID.H02).upgradeCost;
        Assert.Contains(GHTool.ShowDoubleInShortString(cost), Item(HelperID.H02).costButtonText.text);
        Click(Item(HelperID.H02).buyButton);
        Assert.Equal(10, Info(HelperID.H02).level);
        Assert.Equal(990 - cost, Player.gold, 6);

        // H03 costs more than the gold left, so its click must leave both its level at 0 and the
        // gold unchanged.
        double gold = Player.gold;
        Assert.True(Info(HelperID.H03).upgradeCost > gold);
        Click(Item(HelperID.H03).buyButton);
        Assert.Equal(0, Info(HelperID.H03).level);
        Assert.Equal(gold, Player.gold);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ASkillUnlockedAtItsLevelRaisesTheHerosDpsAndLastsOverARestart()
    {
        string data = Start();
        HireAndLevelTen();
        // At level 11 the row's prompt names skill 1 instead of offering a level-up.
        HelperSkillInfo cleave = Heroes.GetHelperSkillInfo(1);
        double dps = Info(HelperID.H01).currentDPS, gold = Player.gold;
        Assert.Contains(LocalizationModel.GetLocalizedString("HELPERSKILL_NAME_1"), Item(HelperID.H01).buttonPromptText.text);
        // This click buys the skill, not a level: gold drops by the unlock cost and H01's DPS is
        // multiplied by the skill amount, both in the model and on the row.
        Click(Item(HelperID.H01).buyButton);
        Assert.True(cleave.isUnlocked);
        Assert.Equal(gold - cleave.GetUnlockCost(), Player.gold, 6);
        Assert.Equal(dps * cleave.amount, Info(HelperID.H01).currentDPS, 6);
        Assert.Contains(GHTool.ShowDoubleInShortString(dps * cleave.amount, true), Item(HelperID.H01).dpsText.text);

        // Quit, one frame for it to finish, then start from the same data, so the level, the
        // unlock and the boosted DPS must come from the save.
        Engine.Quit();
        Engine.Step();
        Start(data);
        Assert.Equal(11, Info(HelperID.H01).level);
        Assert.True(Heroes.GetHelperSkillInfo(1).isUnlocked);
        Assert.Equal(dps * cleave.amount, Info(HelperID.H01).currentDPS, 6);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ACollectedWeaponShowsInTheWeaponPanelAndRaisesItsHerosDamageAndLastsOverARestart()
    {
        string data = Start();
        Player.AddGold(100);
        Click(Item(HelperID.H01).buyButton);
        double dps = Info(HelperID.H01).currentDPS;
        // Queues a weapon for H01; the HUD counter shows the queue's size before anything is
        // granted.
        HelperWeaponController.Instance.AddHelperToHelperWeaponsToCollect(HelperID.H01);
        Assert.Equal("1", HUD.Instance.helperWeaponCountText.text);
        // The weapons button opens a reward screen, and tapping its dark backdrop dismisses it;
        // afterwards the weapon is at level 1, the queue is empty and the DPS has grown by one
        // plus the level-1 weapon multiplier.
        Click(HUD.Instance.helperWeaponsButton);
        Engine.RunSeconds(1f);
        Click(Only<RewardScreenScript>().darkScreen);
        Engine.RunSeconds(1f);
        Assert.Equal(1, Heroes.GetHelperWeaponLevel(HelperID.H01));
        Assert.Equal(0, HelperWeaponController.Instance.GetWeaponsToCollectCount());
        Assert.Equal(dps * (1 + Info(HelperID.H01).GetAdditionDamageMultiplierFromWeaponLevel(1)), Info(HelperID.H01).currentDPS, 6);

        // In the weapon panel the first slot shows H01's weapon level while the second slot's
        // number is hidden, and H01 is preselected with its +50% bonus text.
        Click(HelperTabScript.Instance.helperWeaponPanelButton);
        HelperWeaponPanelScript panel = Only<HelperWeaponPanelScript>();
        Assert.Equal("1", panel.slots[0].numberText.text);
        Assert.True(panel.slots[0].numberText.enabled && !panel.slots[1].numberText.enabled);
        Assert.Same(Info(HelperID.H01), panel.selectedInfo);
        Assert.Contains("+50%", panel.selectedDesc.text);

        double boosted = Info(HelperID.H01).currentDPS;
        Engine.Quit();
        Engine.Step();
        Start(data);
        Assert.Equal(1, Heroes.GetHelperWeaponLevel(HelperID.H01));
        Assert.Equal(boosted, Info(HelperID.H01).currentDPS, 6);
        // Hiring H01 also unlocked its story, and the saved list holds exactly that one hero.
        Assert.Equal(new[] { HelperID.H01 }, Heroes.helperStoryUnlocked);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AWeaponFromAServerRewardLightsTheNewWeaponMarkUntilTheWeaponPanelOpens()
    {
        Start();
        GameObject mark = HelperTabScript.Instance.newHelperWeaponIcon;
        Assert.False(mark.activeSelf);
        // The server's next daily reward is day 11's, a hero weapon.
        GameServer.Player server = GameServer.PlayerOf(Phone.AndroidId);
        server.RewardDays = 10;
        server.RewardLastCollected = GameServer.Now.AddDays(-1);
        PanelModel.Instance.CreateDailyRewardPanel();
        Engine.RunSeconds(1f);
        Click(Only<DailyRewardPanelScript>().collectButton);
        Engine.RunSeconds(2f);
        Click(Only<RewardScreenScript>().darkScreen);
        Engine.RunSeconds(3f);
        // The reward could go to any hero, so the weapon levels of all heroes together must sum to
        // 1.
        Assert.Equal(1, Heroes.GetAllHelperInfos().Sum(info => info.GetWeaponLevel()));
        Assert.True(mark.activeSelf);
        // Opening the weapon panel both hides the mark and empties the list of newly collected
        // weapons.
        Click(HelperTabScript.Instance.helperWeaponPanelButton);
        Assert.False(mark.activeSelf);
        Assert.Empty(HelperWeaponController.Instance.GetListOfNewlyCollectedWeapons());
    }

    [Fact]
    public void TheInfoPanelAndTheLoreBookShowAHerosStoryOnlyOnceHired()
    {
        Start();
        Player.AddGold(100);
        // H02 is not hired, so its info panel must not include the story.
        Click(Item(HelperID.H02).listItemButton);
        Assert.DoesNotContain(LocalizationModel.GetLocalizedString("HELPERSTORY_H02"), Only<HelperInfoPanel>().description.text);
        Click(Only<HelperInfoPanel>().closeButton);

        Click(Item(HelperID.H01).buyButton);
        Click(Item(HelperID.H01).listItemButton);
        HelperInfoPanel info = Only<HelperInfoPanel>();
        Assert.Equal(LocalizationModel.GetLocalizedString("HELPERSTORY_H01"), info.description.text);
        // A second after the story button, the lore book lists the general snippet first and then
        // H01's story, with H01's button selected; a vertical normalized position below 1 means
        // the list is scrolled down from the top.
        Click(info.storyButton);
        Engine.RunSeconds(1f);
        LoreBookScript book = Only<LoreBookScript>();
        var stories = UnityEngine.Object.FindObjectsOfType<LoreBookItemScript>().Select(s => s.storyText.text).ToList();
        Assert.Equal(new[] { LocalizationModel.GetLocalizedString("STORY_SNIPPET"), LocalizationModel.GetLocalizedString("HELPERSTORY_H01") }, stories);
        Assert.Equal(HelperID.H01, book.selectedButton.helperId);
        Assert.True(book.scrollRect.verticalNormalizedPosition < 1f);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void UpgradeCostGrowsByTheUpgradeBaseLessTheBonusAndStopsForTheEvolveAtItsCostMultiplier()
    {
        Start();
        HelperInfo h = Info(HelperID.H02);
        // H02's first level costs 50 gold, and each later level costs helperUpgradeBase times the
        // one before.
        double b = ServerVarsModel.helperUpgradeBase, first = h.GetUpgradeCost(1);
        Assert.Equal(50, first, 6);
        h.level = 3;
        // From level 3, ten levels cost the geometric sum of levels 4 to 13: first x b^3 x (b^10 -
        // 1) / (b - 1).
        Assert.Equal(first * Math.Pow(b, 3) * (Math.Pow(b, 10) - 1) / (b - 1), h.GetUpgradeCost(10), 6);
        // A 0.2 HelperUpgradeCost bonus cuts each cost by 20%, so one level from level 3 costs 0.8
        // x 50 x b^3.
        BonusModel.Instance.ModifyBonus(BonusType.HelperUpgradeCost, 0.2, "test");
        Assert.Equal(0.8 * first * Math.Pow(b, 3), h.GetUpgradeCost(1), 6);

        // With x100 chosen five levels below the first evolve level, the amount stops at 5. At the
        // evolve level it is 1, and that one step costs the single-level cost times
        // evolveCostMultiplier.
        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.Upgrade100);
        h.level = ServerVarsModel.helperEvolveLevel1 - 5;
        h.RefreshUpgradeUIAmounts();
        Assert.Equal(5, h.upgradeLevel);
        h.level = ServerVarsModel.helperEvolveLevel1;
        h.RefreshUpgradeUIAmounts();
        Assert.Equal(1, h.upgradeLevel);
        Assert.Equal(h.GetUpgradeCost(1) * ServerVarsModel.evolveCostMultiplier, h.upgradeCost, 6);
        // Paying exactly that cost evolves H02: evolvedLevel becomes 1 and the level moves one
        // past the evolve level.
        Player.AddGold(h.upgradeCost);
        Assert.True(Heroes.UpgradeHelper(HelperID.H02));
        Assert.Equal(1, h.evolvedLevel);
        Assert.Equal(ServerVarsModel.helperEvolveLevel1 + 1, h.level);
    }

    [Fact]
    public void DpsIsLevelsTimesImprovementsTimesWeaponAndSetBonuses()
    {
        Start();
        HelperInfo h = Info(HelperID.H02);
        // Two x10 upgrades take H02 from 0 to 20 levels, which also passes the x2 at level 10.
        Player.AddGold(1e6);
        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.Upgrade10);
        Heroes.UpgradeHelper(HelperID.H02);
        Heroes.UpgradeHelper(HelperID.H02);
        // 50 gold scaled by dMGScaleDown, less helperInefficiency for one hero before it at level 20, x2 from level 10.
        double perLevel = 50.0 * ServerVarsModel.dMGScaleDown * (1 - (double)ServerVarsModel.helperInefficiency);
        Assert.Equal(20 * perLevel * 2, h.currentDPS, 6);

        // Two weapon levels on H02 double its DPS, each adding one half; weapons on H02 alone
        // count as no set.
        Heroes.AddHelperWeapon(HelperID.H02);
        Heroes.AddHelperWeapon(HelperID.H02);
        Assert.Equal(0, Heroes.weaponSetCount);
        Assert.Equal(20 * perLevel * 2 * 2, h.currentDPS, 6);

        // With a weapon on each of H01, H02 and H03, one set is counted, worth 9. That adds to the
        // weapon term: 1 + 1 + 9 = 11 times the base.
        Heroes.AddHelperWeapon(HelperID.H01);
        Heroes.AddHelperWeapon(HelperID.H03);
        Assert.Equal(1, Heroes.weaponSetCount);
        Assert.Equal(9, Heroes.GetDamageBonusFromWeaponSetCount());
        Assert.Equal(20 * perLevel * 2 * (1 + 1 + 9), h.currentDPS, 6);
        // Only H02 is hired, so the total DPS equals its own.
        Assert.Equal(h.currentDPS, Heroes.GetAllHelperDPS(), 6);
    }

    [Fact]
    public void ASkillUnlocksOnlyFromItsLevelForItsCostInGold()
    {
        Start();
        HelperInfo h = Info(HelperID.H03);
        HelperSkillInfo skill = Heroes.GetHelperSkillInfo(21);
        Player.AddGold(1e9);
        // Setting the level directly to one below the skill's required level: unlocking fails and
        // no skill is buyable.
        h.level = skill.requiredLevel - 1;
        Assert.False(Heroes.UnlockHelperSkill(21));
        Assert.Empty(h.GetListOfBuyableSkills());

        // At the required level the skill becomes buyable; its price is one level's upgrade cost
        // times passiveSkillCostMultiplier.
        h.level = skill.requiredLevel;
        Assert.Equal(new[] { skill }, h.GetListOfBuyableSkills());
        Assert.Equal(h.GetUpgradeCost(1) * ServerVarsModel.passiveSkillCostMultiplier, skill.GetUnlockCost(), 6);
        double gold = Player.gold;
        // Unlocking takes that gold and adds the skill's amount to the SpellHelperDamage bonus. A
        // second unlock of the same skill is refused.
        Assert.True(Heroes.UnlockHelperSkill(21));
        Assert.Equal(gold - skill.GetUnlockCost(), Player.gold, 6);
        Assert.Equal(skill.amount, BonusModel.Instance.GetBonus(BonusType.SpellHelperDamage), 6);
        Assert.False(Heroes.UnlockHelperSkill(21));
    }
}
