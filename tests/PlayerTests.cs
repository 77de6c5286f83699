// The sword master (level-ups, improvements), the player panel (name, avatar), the stats panel and diamond spending, through the game's own code.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs in the "engine" collection with the other engine-driven tests, one after another.
/// </summary>
[Collection("engine")]
public class PlayerTests
{
    static PlayerModel Player { get { return PlayerModel.Instance; } }
    /// <summary>
    /// Read through PlayerTabScript.Instance on each use, so it follows the tab of whichever game
    /// is currently running.
    /// </summary>
    static SwordMasterListItemScript Item { get { return PlayerTabScript.Instance.playerListItem; } }

    static void ChooseAmount(tk2dUIItem amountButton)
    {
        // Opening the multiplier menu and then clicking an amount sets how many levels one buy
        // click buys; the 0.2 s wait lets the menu's choice take effect before the next click.
        PlayerTabScript.Instance.multiplierButton.SimulateClick();
        Engine.Step(3);
        amountButton.SimulateClick();
        Engine.RunSeconds(0.2f);
    }

    /// <summary>
    /// Single throws unless exactly one object of the type exists, so a call also checks that one
    /// panel is open.
    /// </summary>
    static T Panel<T>() where T : Object { return Object.FindObjectsOfType<T>().Single(); }

    [Fact]
    public void BuyButtonLevelsUpByTheChosenAmountForTheCostShown()
    {
        World.Start("PlayScene");
        Player.AddGold(100);
        double damage = Player.currentDamage, cost = Player.upgradeCost;
        // The default amount buys one level.
        Item.buyButton.SimulateClick();
        Assert.Equal(2, Player.level);
        Assert.Equal(100 - cost, Player.gold, 6);
        Assert.True(Player.currentDamage > damage);

        ChooseAmount(PlayerTabScript.Instance.x10Button);
        cost = Player.upgradeCost;
        Assert.Contains(GHTool.ShowDoubleInShortString(cost, true), Item.buttonCostText.text);
        Item.buyButton.SimulateClick();
        Assert.Equal(12, Player.level);
        // Together with the check above, this shows the first level cost 5, and then 10 more
        // levels were bought for the new cost.
        Assert.Equal(100 - 5 - cost, Player.gold, 6);
        Assert.Equal("DMG: 18", Item.damageText.text);

        double gold = Player.gold;
        // The gold left cannot pay for 10 more levels, so the click changes neither the level nor
        // the gold.
        Item.buyButton.SimulateClick();
        Assert.Equal(12, Player.level);
        Assert.Equal(gold, Player.gold);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void PlayerPanelSavesANameAndAnUnlockedAvatarThatLastAndRefusesAnEmptyName()
    {
        string data = World.Start("PlayScene");
        Player.AddGold(1000);
        ChooseAmount(PlayerTabScript.Instance.x10Button);
        Item.buyButton.SimulateClick();
        // Reaching level 11 with the x10 buy unlocks Avatar2.
        Assert.Contains(AvatarID.Avatar2, AvatarModel.Instance.GetAllUnlockedAvatarIDsList());

        Item.listItemButton.SimulateClick();
        Engine.Step(2);
        PlayerPanelScript panel = Panel<PlayerPanelScript>();
        Assert.Equal(4, panel.GetComponentsInChildren<AvatarSelectRowScript>().Length);
        panel.displayNameInputField.Text = "Ayla";
        // avatarButton2 on the first avatar row picks Avatar2, the avatar unlocked above.
        panel.GetComponentsInChildren<AvatarSelectRowScript>()[0].avatarButton2.SimulateClick();
        panel.saveButton.SimulateClick();
        Engine.Step(3);
        Assert.Equal("Ayla", Item.nameText.text);
        // Single also checks that the game server holds exactly one player record, so the name was
        // saved on that account.
        Assert.Equal("Ayla", GameServer.Players.Values.Single().DisplayName);
        Assert.Equal("Avatar2", GameServer.Players.Values.Single().CurrentAvatar);
        // The game is quit and stepped once before starting again on the same data, and the name
        // and avatar checked below are read back from that save.
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        Assert.Equal("Ayla", Item.nameText.text);
        Assert.Equal(AvatarID.Avatar2, AvatarModel.Instance.currentAvatar);
        Item.listItemButton.SimulateClick();
        Engine.Step(2);
        // A single space is refused like an empty name: an alert is shown and the saved name stays
        // "Ayla".
        Panel<PlayerPanelScript>().displayNameInputField.Text = " ";
        Panel<PlayerPanelScript>().saveButton.SimulateClick();
        Engine.Step(3);
        Assert.Equal("A name must be 2 to 16 characters.", Panel<AlertPanelScript>().description.text);
        Assert.Equal("Ayla", AccountModel.Instance.displayName);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void StatsPanelShowsTheFiguresOfTheGame()
    {
        World.Start("PlayScene");
        // Each tap is followed by four steps, spaced as the tap limiter allows, so all five taps
        // are counted.
        for (int i = 0; i < 5; i++) { Engine.Tap(540, 1200); Engine.Step(4); }
        World.OpenTab(Tab.TabHelper);
        HelperTabScript.Instance.statsButton.SimulateClick();
        Engine.Step(2);
        var rows = Panel<StatsPanelScript>().GetComponentsInChildren<StatsListItemScript>();
        // Looks up a stat's value by its row title; First throws if no row has that title.
        System.Func<string, string> row = title => rows.First(r => r.titleText.text == title).valueText.text;
        Assert.Equal("5", row("Taps:"));
        Assert.Equal("1", row("Highest Stage:"));
        Assert.Equal("0", row("Total Hero Levels:"));
        // No prestige has happened yet, so no time can be shown.
        Assert.Equal("N/A", row("Time Since Last Prestige:"));
        Assert.Equal("0", row("Fairies Tapped:"));
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void SpendingMissingDiamondsShowsTheFundingPanelAndSpendsNothing()
    {
        World.Start("PlayScene");
        Player.AddDiamonds(30, DiamondTransactionType.Server);
        // The request for 50 is more than the 30 held; since showPanel is true, the funding panel
        // opens and nothing is spent.
        Assert.False(Player.CheckEnoughDiamondsThenSpend(50, DiamondTransactionType.Server, PurchaseType.BearShop, "Egg", true));
        // One step lets the funding panel appear before it is searched for.
        Engine.Step();
        Assert.Equal(30, Player.Diamonds);
        Assert.Single(Object.FindObjectsOfType<FundingPanelScript>());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void UpgradeCostsGrowPerLevelAndRoundingAndMaxPickTheLevelCount()
    {
        World.Start("PlayScene");
        double single = 0;
        for (int l = 1; l <= 10; l++)
            single += ServerVarsModel.playerUpgradeCostBase * System.Math.Pow(ServerVarsModel.playerUpgradeCostGrowth, l - 1);
        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.Upgrade10);
        Assert.Equal(single, Player.upgradeCost, 6);
        // Exactly enough gold is given for ten levels, which takes the player from level 1 to 11.
        Player.AddGold(Player.upgradeCost);
        Player.Upgrade();
        Assert.Equal(11, Player.level);

        OptionsController.Instance.ToggleRoundUpgrades();
        // With rounding on, the amount stops at the next round level: from level 11, Upgrade10
        // buys up to 20, which is 9 levels.
        Assert.Equal(9, Player.upgradeLevel);
        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.Upgrade100);
        // In the same way, Upgrade100 buys up to level 100, which is 89 levels from 11.
        Assert.Equal(89, Player.upgradeLevel);

        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.UpgradeMax);
        // With no gold, Max still shows one level.
        Assert.Equal(1, Player.upgradeLevel);
        Player.AddGold(500);
        int max = Player.upgradeLevel;
        // With 500 gold, Max picks the number of levels whose total cost fits the gold held.
        Assert.True(Player.upgradeCost <= Player.gold);
        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.Upgrade1);
        Player.AddGold(-Player.gold);
        Assert.False(Player.gold >= Player.upgradeCost);
        // With the gold cleared, the upgrade is refused and the level stays 11.
        Player.Upgrade();
        Assert.Equal(11, Player.level);
        Assert.True(max > 1);
    }

    [Fact]
    public void ImprovementLevelsMultiplyTapDamageFromTheDocThenEveryAutoLevel()
    {
        World.Start("PlayScene");
        double improvement = 0;
        Player.ImprovementChangedDelegate += a => improvement = a;
        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.Upgrade1);
        Player.AddGold(1e9);
        // Eight single upgrades take the player from level 1 to level 9.
        for (int i = 0; i < 8; i++) Player.Upgrade();
        Assert.Equal(10, Player.NextLevelImprovement());
        Assert.Equal(1.5, Player.NextImprovementAmount());
        // 0.9 is the progress toward the improvement at level 10: 9 of its 10 levels.
        Assert.Equal(0.9f, Player.GetPercentageTilNextImprovement(), 4);
        Player.Upgrade();
        Assert.Equal(1.5, improvement);
        // At level 10, the damage is 10 × 1.5 = 15.
        Assert.Equal(15, Player.currentDamage);
        Assert.Equal(25, Player.NextLevelImprovement());

        OptionsController.Instance.SetNumUpgrades(UpgradeAmount.Upgrade100);
        Player.Upgrade();
        Assert.Equal(110, Player.level);
        // The delegate's last value is 2 × 3 × 4 = 24, from the improvements passed between levels
        // 10 and 110.
        Assert.Equal(2 * 3 * 4, improvement);
        // Tap damage is the level times every improvement reached: 110 × 1.5 × 24.
        Assert.Equal(110 * 1.5 * 24, Player.currentDamage, 6);
        // Past level 100, an improvement comes every playerAutoImprovementLevel levels, each of
        // playerAutoImprovementAmount.
        Assert.Equal(100 + ServerVarsModel.playerAutoImprovementLevel, Player.NextLevelImprovement());
        Assert.Equal(ServerVarsModel.playerAutoImprovementAmount, Player.NextImprovementAmount());
    }

    [Fact]
    public void DiamondChecksSpendOnlyWhatIsThereAndShowThePanelOnlyWhenAsked()
    {
        World.Start("PlayScene");
        Player.AddDiamonds(100, DiamondTransactionType.Server);
        // CheckEnoughDiamondsShowPanel only checks; the 100 diamonds are still all there
        // afterwards.
        Assert.True(Player.CheckEnoughDiamondsShowPanel(100, PurchaseType.BearShop, "Egg"));
        Assert.Equal(100, Player.Diamonds);
        Assert.True(Player.CheckEnoughDiamondsThenSpend(60, DiamondTransactionType.Server, PurchaseType.BearShop, "Egg", true));
        Assert.Equal(40, Player.Diamonds);
        // With showPanel false, a request larger than the balance is refused without opening the
        // funding panel.
        Assert.False(Player.CheckEnoughDiamondsThenSpend(60, DiamondTransactionType.Server, PurchaseType.BearShop, "Egg", false));
        Assert.Equal(40, Player.Diamonds);
        Assert.Empty(Object.FindObjectsOfType<FundingPanelScript>());
        Player.AddDiamondsWithAnimation(5, DiamondTransactionType.Server);
        Engine.Step();
        // The HUD shows the new total only after a step.
        Assert.Equal("45", HUD.Instance.diamondText.text);
        // diamondReceivedServer adds up the Server-type diamonds received in this test: 100 + 5.
        Assert.Equal(105, Player.diamondReceivedServer);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
