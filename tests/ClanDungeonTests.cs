/*
 * Drives the clan ship and the clan dungeon through the HUD, the clan chat panel and the dungeon
 * panel, while the other clan members act by calling GameServer directly under their own device
 * names. StartInClan builds the clan on the server and makes the player join it. Click, StartFight
 * and Taps each advance engine time after their input, so the next Find sees the panel or fight
 * they caused. Rows and MyClanOnServer read results back from the contribution list and from the
 * server's clan record. The asserted numbers come from ServerVarsModel values and the hit values
 * traced in the test comments.
 */
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

// The clan ship and the clan dungeon, in a clan made on the server stand-in (other members are other devices).
[Collection("engine")]
public class ClanDungeonTests
{
    /// <summary>
    /// Returns the reply's data object on success and the whole reply otherwise, so a caller can
    /// read error_code from a refused call.
    /// </summary>
    static JsonElement Server(string device, string endpoint, string json = "{}")
    {
        JsonElement reply = JsonDocument.Parse(GameServer.Call(device, endpoint, json)).RootElement;
        return reply.GetProperty("success").GetBoolean() ? reply.GetProperty("data") : reply;
    }
    /// <summary>
    /// Builds the member object that clan_create and clan_join take; max_stage is what the dungeon
    /// tests use to work out a member's hit value.
    /// </summary>
    static string Member(string name, int stage) { return "{\"name\":\"" + name + "\",\"max_stage\":" + stage + "}"; }

    // The player joins the clan that the first mate leads; the others join it first. No mates: the player's own clan.
    static void StartInClan(params (string device, string name, int stage)[] mates)
    {
        World.Start("PlayScene", seconds: 3f);
        HUD.Instance.clanButton.gameObject.SetActive(true); // shown once the clan tutorial is done
        // The first mate creates the clan, and the code read from data.clan.clan_code is what the
        // other mates and the player join with.
        string code = Server(mates[0].device, "clan_create", "{\"name\":\"Wolves\",\"member\":" + Member(mates[0].name, mates[0].stage) + "}")
            .GetProperty("clan").GetProperty("clan_code").GetString();
        foreach (var m in mates.Skip(1)) Server(m.device, "clan_join", "{\"clan_code\":\"" + code + "\",\"member\":" + Member(m.name, m.stage) + "}");
        // ClanFind fetches the clan and its callback hands it to ClanJoin with an empty password;
        // the join result is ignored, so a failed join only shows up in later asserts.
        ClanController.Instance.ClanFind(code, clan => ClanController.Instance.ClanJoin(code, ok => { }, clan, ""));
        Engine.RunSeconds(0.5f);
    }
    static T Find<T>() where T : Component { return Object.FindObjectOfType<T>(); }
    /// <summary>
    /// Half a second after each click lets the panel it opens exist before the next Find.
    /// </summary>
    static void Click(tk2dUIItem item) { item.SimulateClick(); Engine.RunSeconds(0.5f); }
    static void OpenDungeonPanel()
    {
        Click(HUD.Instance.clanButton);
        Click(Find<ClanChatPanel>().clanShipAttackButton);
    }
    static ClanDungeonScript StartFight(tk2dUIItem button)
    {
        Click(button);
        ClanDungeonScript dungeon = Find<ClanDungeonScript>();
        // Waits out the fade and the cheer, timed by the dungeon's own fields, so the fight has
        // begun before the caller taps.
        Engine.RunSeconds(dungeon.fadetime + dungeon.cheerDelay + dungeon.cheerTime);
        return dungeon;
    }
    /// <summary>
    /// Every tap lands on screen point (540, 900), with four steps after it before the next.
    /// </summary>
    static void Taps(int count) { for (int i = 0; i < count; i++) { Engine.Tap(540, 900); Engine.Step(4); } }
    static string[] Rows()
    {
        // Rank, name and contribution joined by spaces; a row with no name gives two spaces after
        // the rank, as in "3  0".
        return Find<ClanDungeonPanel>().GetComponentsInChildren<ContributionListItemScript>()
            .Select(r => r.rankText.text + " " + r.nameText.text + " " + r.contributionText.text).ToArray();
    }
    /// <summary>
    /// Matches the server's clan by the code the client keeps in myClan.clanID; First throws if the
    /// server has no such clan.
    /// </summary>
    static GameServer.ClanRecord MyClanOnServer() { return GameServer.Clans.First(c => c.Code == ClanModel.Instance.myClan.clanID); }

    [Fact]
    public void ShipSailsInWithItsSailorsAttacksAndASharedMakeItRainDropsCratesOpenedWhenClicked()
    {
        StartInClan(("bo", "Bo", 80));
        ClanShipScript ship = Find<ClanShipScript>();
        // After sailTime the ship sits exactly on sailPoint.
        Engine.RunSeconds(ship.sailTime);
        Assert.Equal(ship.sailPoint, ship.transform.position);
        // Of the first two sailors only the first is shown.
        Assert.Equal(new[] { true, false }, ship.sailors.Take(2).Select(s => s.activeSelf));
        double hp = MonsterModel.Instance.GetMonsterCurrentHP();
        // Runs to the first attack, counted from the start of the sail, so exactly one attack's
        // damage has come off the monster.
        Engine.RunSeconds(ServerVarsModel.clanShipAttackRate - ship.sailTime);
        Assert.Equal(hp - ClanModel.Instance.GetClanShipAttackDamage(), MonsterModel.Instance.GetMonsterCurrentHP(), 6);

        Server("bo", "clan_share_perk", "{\"perk_id\":\"ClanMakeItRain\"}");
        // Makes the client check the chat at once, which is how it learns of Bo's share.
        ClanModel.Instance.forceClanChatMessagesCheck = true;
        Engine.RunSeconds(3f);
        var crates = ClanShipController.Instance.cratesOnScreen;
        // Four crates fell; past the three a stage holds, the oldest opened by itself.
        Assert.Equal(ServerVarsModel.numberOfClanCratesOnStage, crates.Count);
        Assert.All(crates, c => Assert.Equal(new Crate(true, "Bo"), c.GetCrateInfo()));
        // Gold per crate: Chesterson gold times the perk's Chesterson count, divided by its chest
        // count, times its percent. Before any click the player already holds one crate's worth,
        // from the crate that opened by itself.
        double perCrate = MonsterModel.Instance.GetChestersonGold() * ServerVarsModel.clanMakeItRainChestersonCount
            / ServerVarsModel.clanMakeItRainChestCount * ServerVarsModel.clanMakeItRainPercent;
        Assert.Equal(perCrate, PlayerModel.Instance.gold, 6);
        crates[0].button.SimulateClick();
        Engine.RunSeconds(3f);
        // Clicking the oldest crate leaves two of the three and adds a second crate's gold.
        Assert.Equal(2, crates.Count);
        Assert.Equal(2 * perCrate, PlayerModel.Instance.gold, 6);
    }

    [Fact]
    public void DungeonFromTheChatTapsDamageScoreSentPanelListsMainStageAgainAndRetryCostsDiamonds()
    {
        StartInClan(("bo", "Bo", 80));
        // 25 diamonds pay for one retry at a cost of 10, which leaves the 15 checked at the end.
        PlayerModel.Instance.AddDiamonds(25, DiamondTransactionType.Server);
        OpenDungeonPanel();
        ClanDungeonScript dungeon = StartFight(Find<ClanDungeonPanel>().attackButton);
        // The fight runs on its own stage logic, not the main stage's.
        Assert.NotSame(StageLogicController.Instance.mainStageLogic, StageLogicController.Instance.currentStageLogic);
        Taps(20);
        // 20 taps of 50, and Bo (stage 80) hit 5 times for 80 in those 1.3 seconds.
        Assert.Equal((40000 - 20 * 50 - 5 * 80) + " / 40000 HP", dungeon.healthText.text);
        // One second past the play time lets the fight end and its score go to the server.
        Engine.RunSeconds(ServerVarsModel.clanDungoenPlayTime + 1);
        // Bo, the helper, is credited his whole fight: 80 a hit, 3 hits a second for 30 seconds.
        Assert.Equal("You tapped 20 times", dungeon.tappedXTimeText.text);
        // On the server Bo's 400 from the tap window gives way to his 7200: 40000 - 1000 - 7200 =
        // 31800.
        Assert.Equal(40000 - 20 * 50 - 7200, GameServer.DungeonOf(MyClanOnServer()).HP);
        // The player's 8200 is the 1000 tapped plus the 7200 credited for helper Bo, while Bo's
        // own row stays 0; empty rows fill the list to five.
        Assert.Equal(new[] { "1 Sword Master 8200", "2 Bo 0", "3  0", "4  0", "5  0" }, Rows());

        Engine.RunSeconds(3f);
        // Once the results have shown, one tap closes the dungeon and the main stage logic comes
        // back.
        Taps(1);
        Assert.Null(Find<ClanDungeonScript>());
        Assert.Same(StageLogicController.Instance.mainStageLogic, StageLogicController.Instance.currentStageLogic);

        ClanDungeonPanel panel = Find<ClanDungeonPanel>();
        // The free attack is spent, so only the diamond button is offered, at a cost of 10.
        Assert.False(panel.attackButton.gameObject.activeSelf);
        Assert.Equal("10", panel.costText.text);
        StartFight(panel.diamondButton);
        Engine.RunSeconds(ServerVarsModel.clanDungoenPlayTime + 1);
        Assert.Equal(15, PlayerModel.Instance.Diamonds);
    }

    // The free attack's countdown ends during the fight's; its refresh, refused once the player is kicked, goes out once.
    [Fact]
    public void TheFreeAttackCountdownAsksOnceWhenItEndsWhileTheFightGoesOn()
    {
        StartInClan(("bo", "Bo", 80));
        OpenDungeonPanel();
        StartFight(Find<ClanDungeonPanel>().attackButton);
        Engine.RunSeconds(ServerVarsModel.clanDungoenPlayTime + 4);
        Taps(1);
        // The wait time is visible, so the free attack's countdown is running.
        Assert.True(Find<ClanDungeonPanel>().waitTime.gameObject.activeSelf);
        Server("bo", "clan_kick", "{\"player_code\":\"" + AccountModel.Instance.supportCode + "\"}");
        // Server time jumps by the whole free-play interval and the client resyncs, so the
        // countdown ends while the player is no longer in the clan.
        GameServer.AdvanceTime(System.TimeSpan.FromMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime));
        GHTime.Instance.SyncServerTime(true);
        Engine.RunSeconds(0.5f);
        // Counts the requests after half a second; two more seconds must add none, so the refused
        // refresh is not sent again.
        int asked = GameServer.Requests.Count(r => r == "dungeon_contributions");
        Engine.RunSeconds(2f);
        Assert.Equal(asked, GameServer.Requests.Count(r => r == "dungeon_contributions"));
    }

    [Fact]
    public void PartsBreakAtEvenHealthStepsAndTheKillRaisesTheClanScoreAndOpensTheNextLevelLater()
    {
        StartInClan(("bo", "Bo", 50));
        Assert.Equal(new[] { "ArmLowerLeft01", "HandRight", "HeadArmor01", "UpperArmLeft01", "UpperArm01" }, ClanDungeonModel.Instance.GetBrakeList(9));
        // Bo's two fights (118 taps of 50 and the player's help, 4500, each) leave 19200 of 40000: 48%.
        Server("bo", "dungeon_contribute", "{\"taps\":118}");
        Server("bo", "dungeon_contribute", "{\"taps\":118,\"used_diamond\":true}");
        OpenDungeonPanel();
        ClanDungeonScript dungeon = StartFight(Find<ClanDungeonPanel>().attackButton);
        // With 48% of the HP gone, the monster starts with the list's first two parts already
        // erased.
        Assert.Equal(ClanDungeonModel.Instance.GetBrakeList(1).Take(2), dungeon.monster.erasedParts);
        // 400 taps of 50 make 20000, more than the 19200 left, so the monster dies within the
        // taps.
        Taps(400);
        Engine.RunSeconds(2f);
        Assert.Equal(ClanDungeonModel.Instance.GetBrakeList(1), dungeon.monster.erasedParts);
        Assert.Equal(1, MyClanOnServer().Score);
        Assert.Equal("2", MyClanOnServer().Messages.Last().Text);
        // Right after the kill the level 2 dungeon exists but is not active; sixty minutes later
        // its HP is 100000.
        JsonElement next = Server("bo", "dungeon_contributions");
        Assert.False(next.GetProperty("active").GetBoolean());
        Assert.Equal(2, next.GetProperty("clan_level").GetInt32());
        GameServer.AdvanceTime(System.TimeSpan.FromMinutes(60));
        Assert.Equal(100000, GameServer.DungeonOf(MyClanOnServer()).HP);
    }

    [Fact]
    public void ContributionsListBiggestFirstThenMembersWithNoneAndAFreeAttackWaitsWhileAPaidOneDoesNot()
    {
        StartInClan(("bo", "Bo", 80), ("cy", "Cy", 60));
        Server("cy", "dungeon_contribute", "{\"taps\":100}");
        Server("bo", "dungeon_contribute", "{\"taps\":10}");
        // Bo's second free contribution is refused, and the paid one after it is accepted.
        Assert.Equal("free_play_not_ready", Server("bo", "dungeon_contribute", "{\"taps\":10}").GetProperty("error_code").GetString());
        Server("bo", "dungeon_contribute", "{\"taps\":10,\"used_diamond\":true}");
        OpenDungeonPanel();
        // Taps hit for max(stage, 50), helpers for max(stage, 50) x 3 x 30: Cy 6000 + Bo 7200 + the player 4500; Bo twice 800 + Cy 5400 + 4500.
        Assert.Equal(new[] { "1 Bo 21400", "2 Cy 17700", "3 Sword Master 0", "4  0", "5  0" }, Rows());
    }
}
