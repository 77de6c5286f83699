// Tournaments: join from the HUD's tournament button, the score sent as the stages go by, the leaderboard among the
// other entrants (players made through the server stand-in), the prizes of the final rank; through the game's own code.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the "engine" collection run one at a time under xUnit, which matters because Engine,
/// GameServer and the model singletons are static and shared by every test here.
/// </summary>
[Collection("engine")]
public class TournamentTests
{
    /// <summary>
    /// The property reads the singleton on each use, so a test always sees the instance of the
    /// world it is running in.
    /// </summary>
    static TournamentModel Model { get { return TournamentModel.Instance; } }
    /// <summary>
    /// The server's record for this device's id, which holds the tournaments joined, their scores
    /// and the diamonds the server granted.
    /// </summary>
    static GameServer.Player Me { get { return GameServer.PlayerOf(Phone.AndroidId); } }
    /// <summary>
    /// Gives the first loaded object of the type, or null when none is open; the tests use that
    /// null to check that a panel has closed.
    /// </summary>
    static T Panel<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    // A game whose player has prestiged once, one minute into a tournament by the server's clock.
    static void Start(string data = null)
    {
        World.Start("PlayScene", data, seconds: 3f);
        AchievementModel.Instance.AddProgress(AchievementType.PrestigeCount, 1);
        // Moves to one minute after the start of the tournament after the open one (if
        // OpenTournament is 7, one minute into number 8), so each test starts inside a running
        // tournament.
        AdvanceTo(GameServer.TournamentStart(GameServer.OpenTournament + 1).AddMinutes(1));
    }

    // The server's clock moves on; the game takes it (and the server's values) when it comes back to the foreground.
    static void AdvanceTo(DateTime time)
    {
        // AdvanceTime takes a span, so the target is turned into its distance from the server's
        // current time.
        GameServer.AdvanceTime(time - GameServer.Now);
        ComeBack();
    }

    static void ComeBack()
    {
        // The pause, one frame for it to take effect, then the resume plays the app leaving and
        // coming back, and that return is when the game refreshes; the second of running lets
        // those requests answer.
        Engine.SendPause(true);
        Engine.Step();
        Engine.SendPause(false);
        Engine.RunSeconds(1f);
    }

    /// <summary>
    /// Two seconds after a click leave time for panels to open and for server replies to arrive
    /// before the next check.
    /// </summary>
    static void Click(tk2dUIItem item) { item.SimulateClick(); Engine.RunSeconds(2f); }
    static void ClickTournamentButton() { Click(HUD.Instance.tournamentButton.GetComponent<TournamentButton>().button); }

    // Joins through the join panel and the prestige warning.
    static void Join()
    {
        // The order matters: the button opens the join panel, its yes opens the prestige warning,
        // and only that yes joins; the five seconds cover the prestige and the join request.
        ClickTournamentButton();
        Click(Panel<TournamentJoinPanelScript>().yesButton);
        Click(Panel<PrestigeWarningPanelScript>().yesButton);
        Engine.RunSeconds(5f);
    }

    // Another player, in the bracket of the stage given, with the score given.
    static void Entrant(string device, string name, int stage, int score)
    {
        // The JSON is built by hand, so a name containing a quote would break it.
        GameServer.Call(device, "change_display_name", "{\"name\":\"" + name + "\"}");
        // The stage sent on joining decides which bracket the entrant lands in.
        Assert.Contains("\"success\":true", GameServer.Call(device, "tournament_join", "{\"stage\":" + stage + "}"));
        // The score goes under the key "stage", because a tournament score is the stage count
        // reached, as the checks on Me's score show.
        GameServer.Call(device, "tournament_save_score", "{\"stage\":" + score + "}");
    }

    static void ReachStage(int stage)
    {
        // A million-fold tap damage clears each stage in a few taps.
        BonusModel.Instance.ModifyBonus(BonusType.TapDamage, 1e6, "test");
        // The loop has no limit and ends only when currentStage reaches the target.
        while (StageLogicController.Instance.currentStage < stage) { Engine.Tap(540, 1200); Engine.Step(4); Engine.RunSeconds(0.3f); }
    }

    [Fact]
    public void JoiningFromTheButtonShowsRulesAndPrizesPrestigesAndMakesTheTournamentActive()
    {
        Start();
        Assert.Equal(TournamentStatus.Available, Model.tournamentStatus);
        ClickTournamentButton();
        var panel = Panel<TournamentJoinPanelScript>();
        Assert.Equal(Model.GetTournamentRules(), panel.ruleText.text);
        // Without this check, the equality above would also pass with both texts empty.
        Assert.NotEqual("", panel.ruleText.text);
        Assert.Equal("<sprite=\"textSprites\" index=0> 100 Diamonds", panel.rewardItem.prize1Text.text);
        Assert.Equal("<sprite=\"textSprites\" index=7> 2 Rare equipment", panel.rewardItem.prize2Text.text);

        // Read before joining, because a join prestiges the player once.
        int prestiges = PrestigeModel.Instance.GetPrestigeCount();
        Click(panel.yesButton);
        Click(Panel<PrestigeWarningPanelScript>().yesButton);
        Engine.RunSeconds(5f);
        Assert.Null(Panel<TournamentJoinPanelScript>());
        Assert.Equal(prestiges + 1, PrestigeModel.Instance.GetPrestigeCount());
        Assert.Equal(TournamentStatus.Active, Model.tournamentStatus);
        Assert.Equal("tournamentActiveIcon", HUD.Instance.tournamentButton.GetComponent<TournamentButton>().buttonSprite.spriteName);
        // Single also checks that exactly one tournament was recorded for the player.
        Assert.Equal(GameServer.OpenTournament, Me.Tournaments.Single().Number);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void EachStageReachedIsSentAndTheLeaderboardShowsThePlayerAmongTheEntrantsByScore()
    {
        Start();
        Join();
        Entrant("rival1", "Ada", 50, 30);
        Entrant("rival2", "Bo", 50, 3);
        // Stage 2000 puts this entrant in a different bracket from the player, who is still in the
        // low stages.
        Entrant("other", "Far", 2000, 90);
        // Opening the leaderboard once before reaching stage 3 lets the later opening show whether
        // a second sync happens without a pause in between.
        ClickTournamentButton();
        Click(Panel<TournamentLeaderboardPanelScript>().closeButton);
        ReachStage(3);
        Assert.Equal(3, Me.Tournaments.Single().Score);

        // Reopened without a pause, it syncs again for the stage reached since.
        ClickTournamentButton();
        var rows = Panel<TournamentLeaderboardPanelScript>().positionItems;
        // By score, the one who reached it first ahead on a tie; the entrant of another bracket is not there.
        Assert.Equal(new[] { "Ada", "Bo", "", "" }, rows.Take(4).Select(r => r.nameText.text));
        // The player has no display name, so the third row's name is empty; the player and Bo both
        // have 3, and Bo saved it first, so Bo ranks second and the player third.
        Assert.Equal(new[] { "30", "3", "3", "" }, rows.Take(4).Select(r => r.stageText.text));
        Assert.Equal(new[] { "1", "2", "3", "" }, rows.Take(4).Select(r => r.rankText.text));
        Assert.Equal(3, Model.GetCurrentRank());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void AfterTheEndTheClaimGivesThePrizesOfTheRank()
    {
        Start();
        Join();
        Entrant("rival1", "Ada", 50, 30);
        // Ada's 30 beats the player's score, so the player finishes second, and the checks below
        // use the prizes for rank 2.
        AdvanceTo(Model.currentTournament.endTime.AddMinutes(1));
        Assert.Equal(TournamentStatus.Ended, Model.tournamentStatus);

        ClickTournamentButton();
        var panel = Panel<TournamentLeaderboardPanelScript>();
        Assert.Equal("You finished at rank <#54B2E4>2</color>!", panel.endDescription.text);
        Assert.Equal("<sprite=\"textSprites\" index=0> 50 Diamonds", panel.endRewardItem.prize1Text.text);
        int diamonds = PlayerModel.Instance.Diamonds, granted = Me.DiamondsGranted, items = EquipmentModel.Instance.GetBackpackEquipment().Count;
        Click(panel.yesButton);
        // Each reward screen is dismissed by a click on its dark background, two seconds apart,
        // until none is left.
        for (RewardScreenScript screen; (screen = Panel<RewardScreenScript>()) != null; Engine.RunSeconds(2f))
            screen.darkScreen.SimulateClick();
        Assert.Null(Panel<TournamentLeaderboardPanelScript>());
        Assert.Equal(diamonds + 50, PlayerModel.Instance.Diamonds);
        // The server's own tally rising by 50 as well shows that the claim went through the
        // server.
        Assert.Equal(granted + 50, Me.DiamondsGranted);
        Assert.Equal(items + 1, EquipmentModel.Instance.GetBackpackEquipment().Count);
        var perks = new SaveDict<ISavableGlobal>();
        PerkModel.Instance.SaveToSaveDict(perks);
        // Sums the perk credits over every perk id in the saved dictionary.
        Assert.Equal(5, ((System.Collections.Generic.Dictionary<PerkID, int>)perks["perkCredits"]).Values.Sum());
        Assert.Equal(TournamentStatus.Available, Model.tournamentStatus);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ATapDamageTournamentMultipliesTheTapDamageWhileActive()
    {
        Start();
        // Skips forward one tournament at a time until the next one is of the tap damage type; the
        // loop has no limit.
        while (Model.nextTournament.tournamentType != TournamentType.TapDamage)
            AdvanceTo(GameServer.TournamentStart(GameServer.OpenTournament + 1).AddMinutes(1));
        // The text object is taken once and read again later, because the game updates the same
        // object in place.
        TextMeshPro damage = Panel<SwordMasterListItemScript>().damageText;
        Assert.Equal("DMG: 1", damage.text);
        Join();
        Assert.Equal("DMG: " + ServerVarsModel.tournamentBonusTapDamage, damage.text);
        AdvanceTo(Model.currentTournament.endTime.AddMinutes(1));
        Assert.Equal(TournamentStatus.Ended, Model.tournamentStatus);
        // The bonus is gone as soon as the tournament ends, before any claim.
        Assert.Equal("DMG: 1", damage.text);
    }

    [Fact]
    public void TheStatusFollowsTheClock()
    {
        Start();
        Assert.Equal(TournamentStatus.Available, Model.tournamentStatus);
        Join();
        DateTime end = Model.currentTournament.endTime;
        ClickTournamentButton();
        // Retiring takes the leaderboard's no button and then the alert's yes.
        Click(Panel<TournamentLeaderboardPanelScript>().noButton);
        Click(Panel<AlertPanelScript>().yesButton);
        Assert.Equal(TournamentStatus.Retired, Model.tournamentStatus);
        AdvanceTo(end.AddSeconds(-10));
        Assert.Equal(TournamentStatus.Retired, Model.tournamentStatus);
        // A retired player goes straight to Available after the end, not to Ended.
        AdvanceTo(end.AddSeconds(10));
        Assert.Equal(TournamentStatus.Available, Model.tournamentStatus);
        Join();
        Assert.Equal(TournamentStatus.Active, Model.tournamentStatus);
        // After the second join, currentTournament is the new tournament, so its end time is read
        // again.
        AdvanceTo(Model.currentTournament.endTime.AddSeconds(10));
        Assert.Equal(TournamentStatus.Ended, Model.tournamentStatus);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void RetiringBeforeTheLeaderboardArrivesClosesThePanel()
    {
        Start();
        Join();
        // Only one frame runs after the click, so the leaderboard request has not been answered
        // yet.
        HUD.Instance.tournamentButton.GetComponent<TournamentButton>().button.SimulateClick();
        Engine.Step();
        // Retired and confirmed while the leaderboard's request is still on its way.
        Panel<TournamentLeaderboardPanelScript>().noButton.SimulateClick();
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        // The late reply arrives during these seconds, and the panel must stay closed when it
        // does.
        Engine.RunSeconds(2f);
        Assert.Null(Panel<TournamentLeaderboardPanelScript>());
        Assert.Equal(TournamentStatus.Retired, Model.tournamentStatus);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheBracketComesFromTheStageAndThePrizeFromTheRankInIt()
    {
        Start();
        // Worked cases: stages 1 and 100 give bracket 1, 101 gives 2, 3500 gives 3, and 3501 falls
        // back to 1.
        Assert.Equal(new[] { 1, 1, 2, 3, 1 }, new[] { 1, 100, 101, 3500, 3501 }.Select(Model.CalculateBucketIDFromStage));
        PlayerModel.Instance.SetMaxStageReached(600);
        Assert.Equal(3, Model.GetTournamentBracket());
        Assert.Equal("<sprite=\"textSprites\" index=0> 500 Diamonds", Model.GetTournamentPrize(1).prizes[0]);
        Assert.Equal("<sprite=\"textSprites\" index=0> 250 Diamonds", Model.GetTournamentPrize(10).prizes[0]);
        // Rank 51 has no prize, so the lookup gives null.
        Assert.Null(Model.GetTournamentPrize(51));

        // The server ranks within the bracket and gives the prize of the rank once.
        Entrant("far1", "Far", 2000, 90);
        // Near's 40 is below Far's 90, and the claim pays 250 rather than 500, which shows that
        // both share a bracket and that Near ranked second.
        Entrant("far2", "Near", 3000, 40);
        // Only the server's clock moves, with no return to the game, because the checks below call
        // the server directly.
        GameServer.AdvanceTime(GameServer.TournamentLength);
        Assert.Contains("\"diamonds\":250", GameServer.Call("far2", "tournament_claim_rewards"));
        // A second claim by the same player fails with 404.
        Assert.Contains("\"error_code\":\"404\"", GameServer.Call("far2", "tournament_claim_rewards"));
    }

    [Fact]
    public void AFetchedPrizeDocWithoutTheBracketShowsNoPrizeEachTimeTheJoinPanelOpens()
    {
        // A folder made first can be seeded with a changed prize doc before the game starts.
        string data = World.NewFolder();
        Directory.CreateDirectory(Path.Combine(data, "gamedata"));
        string[] rows = File.ReadAllLines(Path.Combine(Engine.ResourcesPath, "gamedata", "PrizeInfoDoc.csv"));
        // Removes the rows that begin with "Standard,1,", so the doc has no prizes for bracket 1,
        // where a new player at low stages falls.
        File.WriteAllLines(Path.Combine(data, "gamedata", "PrizeInfoDoc.csv"), rows.Where(r => !r.StartsWith("Standard,1,")));
        // Passing a folder also makes World.Start skip GameServer.Reset, so the server keeps the
        // state it already had.
        Start(data);
        // The second pass checks that reopening the panel also shows no prize and raises no
        // exception.
        for (int i = 0; i < 2; i++)
        {
            ClickTournamentButton();
            var panel = Panel<TournamentJoinPanelScript>();
            Assert.Equal("", panel.rewardItem.prize1Text.text);
            Click(panel.closeButton);
        }
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
