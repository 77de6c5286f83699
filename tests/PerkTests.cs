// Perks: used from the perks panel (opened from the shop), each spending a credit and starting its effect.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one after another, not in parallel, which these tests rely on
/// because they all drive the same engine and the same singleton models.
/// </summary>
[Collection("engine")]
public class PerkTests
{
    /// <summary>
    /// A property rather than a stored field, so each use reads PerkModel.Instance as it is at that
    /// moment, including after a second Start has loaded the game again.
    /// </summary>
    static PerkModel Perks { get { return PerkModel.Instance; } }

    // A new game whose shop tutorial is done (so the shop button shows), on the data folder given.
    static string Start(string data = null)
    {
        // The folder World.Start returns is what a caller passes back to start again on the same
        // save, as the first test does to check that credits persist.
        data = World.Start("PlayScene", data, 3f);
        TutorialModel.Instance.LoadFromSaveDict(new SaveDict<ISavableGlobal> { { "tutorialStatusShop", TutorialStatus.Completed } });
        HUD.Instance.ShowShopButton();
        return data;
    }

    /// <summary>
    /// Two engine steps after each click let the UI react before the next lookup or assertion runs.
    /// </summary>
    static void Click(tk2dUIItem item) { item.SimulateClick(); Engine.Step(2); }

    static void OpenPerks()
    {
        // The shop panel has to be open before its perks button can be found, so the two clicks
        // must come in this order.
        Click(HUD.Instance.shopButton);
        Click(Object.FindObjectOfType<ShopPanelScript>().perksButton);
    }

    /// <summary>
    /// A row is matched by its GameObject name equal to the PerkID's enum name; Single throws when
    /// no row or more than one row matches, so a missing or duplicated row fails the test.
    /// </summary>
    static PerkListItemScript Row(PerkID perkID) { return Object.FindObjectsOfType<PerkListItemScript>().Single(r => r.name == perkID.ToString()); }

    static List<double> Hits()
    {
        var hits = new List<double>();
        // The handler ignores the damage type, so every hit on the monster after this call is
        // recorded, whatever its source.
        StageLogicController.Instance.DamageDealtToMonsterDelegate += (damage, type) => hits.Add(damage);
        return hits;
    }

    // A swipe across the screen's width: the touch's own tap, and an attack each swipeAttackSpeed (3) of its path.
    static void Swipe() { Engine.Swipe(40, 1200, 1040, 1200, 12); Engine.Step(14); }

    [Fact]
    public void PowerOfSwipeUsedFromThePanelSpendsASavedCreditAndSwipesHitUntilItsTimeEnds()
    {
        string data = Start();
        Perks.AddPerkCredit(PerkID.PowerOfSwipe, 2);
        OpenPerks();
        Assert.Equal("Power of Swipe", Row(PerkID.PowerOfSwipe).nameText.text);
        Assert.Equal("2", Row(PerkID.PowerOfSwipe).countText.text);
        List<double> hits = Hits();
        Swipe();
        // Without the perk, the swipe lands only its touch's own tap.
        Assert.Single(hits);

        Click(Row(PerkID.PowerOfSwipe).useButton);
        Assert.Equal("1", Row(PerkID.PowerOfSwipe).countText.text);
        Swipe();
        // With the perk active, the same swipe adds four more hits on top of the one from before.
        Assert.Equal(1 + 4, hits.Count);
        // After 30 seconds the effect has ended, so the next swipe again adds a single hit.
        Engine.RunSeconds(30);
        Swipe();
        Assert.Equal(1 + 4 + 1, hits.Count);

        // Restarting on the same data shows that the spent credit stays spent: of the 2 credits
        // given, 1 is left.
        Start(data);
        Assert.Equal(1, Perks.GetPerkCredits(PerkID.PowerOfSwipe));
    }

    [Fact]
    public void WithNoCreditAUseIsRefusedWithAnAlertAndAClanShareTheServerRefusesGivesTheCreditBack()
    {
        Start();
        OpenPerks();
        List<double> hits = Hits();
        Click(Row(PerkID.Doom).useButton);
        Assert.Equal("You have none of this perk left.", Object.FindObjectOfType<AlertPanelScript>().description.text);
        // The refused use starts no effect, so no damage is recorded.
        Assert.Empty(hits);
        Assert.Equal("0", Row(PerkID.Doom).countText.text);

        // The first alert is destroyed so that the FindObjectOfType call below finds the new alert
        // and not this one.
        Object.FindObjectOfType<AlertPanelScript>().DestroyPanel();
        Perks.AddPerkCredit(PerkID.ClanMakeItRain, 1);
        Click(Row(PerkID.ClanMakeItRain).useButton);
        // The player is in no clan here, so the server refuses the share and the credit taken for
        // it is given back, leaving the count at 1.
        Assert.Equal("1", Row(PerkID.ClanMakeItRain).countText.text);
        Assert.Equal(LocalizationModel.GetLocalizedString("ERROR_PROCESSING_REQUEST"), Object.FindObjectOfType<AlertPanelScript>().description.text);
    }

    [Fact]
    public void EachPerkStartsItsEffect()
    {
        Start();
        foreach (PerkID perkID in new[] { PerkID.MakeItRain, PerkID.ClanMakeItRain, PerkID.Doom, PerkID.DoubleDamage, PerkID.ManaPotion })
            Perks.AddPerkCredit(perkID, 1);
        PlayerModel player = PlayerModel.Instance;
        player.AddGold(10);
        ActiveSkillModel.Instance.LevelUpSkill(ActiveSkillID.BurstDamage);
        OpenPerks();

        Click(Row(PerkID.MakeItRain).useButton);
        Engine.RunSeconds(3);
        Assert.Equal(ServerVarsModel.makeItRainFairyCount, Object.FindObjectsOfType<FairyScript>().Count(f => f.fairyReward == FairyReward.MakeItRainFairy));

        List<double> hits = Hits();
        Click(Row(PerkID.Doom).useButton);
        // Doom lands exactly one hit, worth the tap damage times doomMultiplier.
        Assert.Equal(new[] { player.currentDamage * ServerVarsModel.doomMultiplier }, hits);

        Click(Row(PerkID.DoubleDamage).useButton);
        Engine.RunSeconds(1);
        Assert.Equal("2", StatsDisplayScript.Instance.tapDamageText.text);
        Engine.RunSeconds(60);
        // After 60 more seconds the doubled tap damage shown has returned to 1.
        Assert.Equal("1", StatsDisplayScript.Instance.tapDamageText.text);

        Click(Row(PerkID.ManaPotion).useButton);
        Assert.Equal(player.currentManaCap, player.currentMana);

        // The clan's chat tells of the share; the crates fall on every member's ship, the player's own among them.
        string code = JsonDocument.Parse(GameServer.Call("bo", "clan_create", "{\"name\":\"Wolves\",\"member\":{\"name\":\"Bo\",\"max_stage\":80}}"))
            .RootElement.GetProperty("data").GetProperty("clan").GetProperty("clan_code").GetString();
        // ClanJoin runs inside ClanFind's callback, so the join only starts once the clan that was
        // found has been handed back.
        ClanController.Instance.ClanFind(code, clan => ClanController.Instance.ClanJoin(code, ok => { }, clan, ""));
        Engine.RunSeconds(3);
        Click(Row(PerkID.ClanMakeItRain).useButton);
        Engine.RunSeconds(2);
        Assert.Equal(ServerVarsModel.numberOfClanCratesOnStage, ClanShipController.Instance.cratesOnScreen.Count);
        // None of the crates is marked fromClan.
        Assert.All(ClanShipController.Instance.cratesOnScreen, c => Assert.False(c.GetCrateInfo().fromClan));
        Assert.Contains("\"type\":\"MakeItRain\",\"message\":\"ClanMakeItRain\"", GameServer.Call("bo", "clan_messages", "{}"));
        // Each of the five perks had one credit and was used once, so all five now have 0.
        Assert.All(new[] { PerkID.MakeItRain, PerkID.ClanMakeItRain, PerkID.Doom, PerkID.DoubleDamage, PerkID.ManaPotion }, p => Assert.Equal(0, Perks.GetPerkCredits(p)));
    }
}
