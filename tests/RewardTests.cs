// Fairies, the globin, the daily reward and the reward screen, through the game's own code against the server and
// ad stand-ins.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[Collection("engine")]
public class RewardTests
{
    static PlayerModel Player { get { return PlayerModel.Instance; } }
    static GameServer.Player Server { get { return GameServer.PlayerOf(Phone.AndroidId); } }

    /// <summary>
    /// Waits for the first object of type T to appear, or returns null if none has appeared in
    /// time.
    /// </summary>
    static T Wait<T>(float seconds) where T : Object
    {
        T found = null;
        // The lookup sits in the loop condition, so an object that already exists is returned with
        // no time run. After that there is one lookup before each simulated second. With seconds =
        // 60 the lookups fall at 0 to 59 s, and the loop stops when i reaches 60. A fractional
        // limit such as 2.5 gives lookups at 0, 1 and 2.
        for (int i = 0; i < seconds && (found = Object.FindObjectOfType<T>()) == null; i++) Engine.RunSeconds(1f);
        return found;
    }

    /// <summary>
    /// Returns the text of the first fairy reward bar found, or null when no bar exists.
    /// </summary>
    static string Bar() { return Object.FindObjectsOfType<FairyRewardBarScript>().Select(b => b.rewardText.text).FirstOrDefault(); }

    // The server's clock turns to the next UTC day (less than maxDateOffset ahead of the phone), and the game takes it
    // up as it does on coming back to the foreground.
    static void NextDay()
    {
        // Sets the server clock to one minute past the next midnight. Example: at 10:00 on day D
        // the clock moves 14 h 01 min ahead, to 00:01 on D+1.
        GameServer.AdvanceTime(GameServer.Now.Date.AddDays(1).AddMinutes(1) - GameServer.Now);
        Engine.SendPause(true);
        Engine.SendPause(false);
        // Gives the resumed game a second of frames before the caller checks anything.
        Engine.RunSeconds(1f);
    }

    [Fact]
    public void AFairyComesAndTappedGivesItsRewardWhileAnUntappedOneFliesOff()
    {
        World.Start("PlayScene");
        AchievementModel.Instance.SetProgress(AchievementType.ReachStage, ServerVarsModel.fairyStartStage);
        float coins = ServerVarsModel.fairyDropCoinsChance;
        // Makes every fairy a coin fairy. The reward is asserted below, and the old value is put
        // back in finally because the static outlives this test.
        ServerVarsModel.fairyDropCoinsChance = 1f;
        try
        {
            FairyScript fairy = Wait<FairyScript>(60);
            Assert.Equal(FairyReward.DropCoins, fairy.fairyReward);
            // Read before the tap; the game's gold must end up equal to this amount, so the game
            // starts from no gold.
            double gold = FairyController.Instance.GetFairyGoldAmount();
            fairy.fairyButton.SimulateClick();
            Engine.RunSeconds(2f);
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // tapped fairy was destroyed.
            Assert.True(fairy == null);
            Assert.Equal(gold, Player.gold, 6);
            // The bar shows "+", the short form of the amount, then " gold".
            Assert.Equal("+" + GHTool.ShowDoubleInShortString(gold, true) + " gold", Bar());

            fairy = Wait<FairyScript>(60);
            // This fairy is left untapped for 170 s; it must be gone and must have paid nothing.
            Engine.RunSeconds(170f);
            Assert.True(fairy == null);
            Assert.Equal(gold, Player.gold, 6);
            // No exception was logged by the engine during the whole run.
            Assert.Equal(0, Engine.ExceptionCount);
        }
        finally
        {
            ServerVarsModel.fairyDropCoinsChance = coins;
        }
    }

    [Fact]
    public void AFairyCaughtBeforeItsTimeIsUpLeavesNoPlaceBehindForTheNext()
    {
        World.Start("PlayScene");
        FairyController.Instance.SpawnFairy(FairyReward.DropCoins, 150f);
        Engine.RunSeconds(1f);
        Object.FindObjectOfType<FairyScript>().fairyButton.SimulateClick();
        // The first fairy is caught in the first second, then 150 s run, as long as the span both
        // spawns are given.
        Engine.RunSeconds(150f);
        FairyController.Instance.SpawnFairy(FairyReward.DropCoins, 150f);
        // The last argument is the precision in decimal places; the second fairy must sit at local
        // z of -5.
        Assert.Equal(-5f, Object.FindObjectOfType<FairyScript>().transform.localPosition.z, 4);
    }

    [Fact]
    public void AGlobinFliesInFromTheEdgeItComesAtTowardTheOther()
    {
        World.Start("PlayScene");
        // Six globins are spawned, and the test needs at least one to start on each side of x = 0.
        for (int i = 0; i < 6; i++) GlobinController.Instance.SpawnGlobin();
        GlobinScript[] globins = Object.FindObjectsOfType<GlobinScript>();
        // Starting x positions are taken before any frame runs.
        float[] starts = globins.Select(g => g.transform.position.x).ToArray();
        Engine.RunSeconds(2f);
        Assert.Contains(starts, x => x > 0);
        Assert.Contains(starts, x => x < 0);
        // After 2 s, every globin is nearer to x = 0 than where it started, whichever side it came
        // from.
        for (int i = 0; i < globins.Length; i++)
            Assert.True(Math.Abs(globins[i].transform.position.x) < Math.Abs(starts[i]));
    }

    [Fact]
    public void TheFatFairyComesOncePerRewardTimeThenAVideoFairyThenTheCommonRewards()
    {
        World.Start("PlayScene");
        AchievementModel.Instance.SetProgress(AchievementType.ReachStage, ServerVarsModel.videoFairyStartStage);
        // Backdates the fat-fairy timestamp by exactly the reward time in minutes, so the time for
        // a fat fairy has come.
        FairyController.Instance.LoadFromSaveDict(new SaveDict<ISavableGlobal> { { "fatFairyTimeStamp", GHTime.currentTimeUTC.AddMinutes(-ServerVarsModel.fatFairyRewardTime) } });
        float fat = ServerVarsModel.fairyFatChance, ad = ServerVarsModel.fairyAdChance;
        ServerVarsModel.fairyFatChance = 1f;
        // With both chances at 1, only the game's own once-only rules can stop a fat or a video
        // fairy.
        ServerVarsModel.fairyAdChance = 1f;
        try
        {
            FairyScript[] fairies = new FairyScript[3];
            for (int i = 0; i < 3; i++)
            {
                FairyController.Instance.SpawnFairy();
                Engine.RunSeconds(1f);
                // Takes the one fairy not already in the array. Null slots do no harm to Contains.
                fairies[i] = Object.FindObjectsOfType<FairyScript>().First(f => !fairies.Contains(f));
            }
            Assert.True(fairies[0].isFat && fairies[0].fairyReward.ToString().StartsWith("FatFairyPerk"));
            Assert.Equal(new[] { "fat_fairy_reward" }, GameServer.Requests.Where(r => r == "fat_fairy_reward"));
            Assert.Contains(fairies[1].fairyReward, new[] { FairyReward.VideoAdsCoins, FairyReward.ActiveSkillHandMidas, FairyReward.VideoAdsManaRefill });
            // The third fairy is common even with both chances at 1: each of the fat and video
            // fairies came only once.
            Assert.False(fairies[2].isFat || fairies[2].fairyReward.ToString().StartsWith("Video"));

            // Strips the FatFairyPerk prefix from the reward's name, leaving a PerkID name that is
            // parsed below.
            string perk = fairies[0].fairyReward.ToString().Substring("FatFairyPerk".Length);
            fairies[0].fairyButton.SimulateClick();
            var saved = new SaveDict<ISavableGlobal>();
            PerkModel.Instance.SaveToSaveDict(saved);
            // Tapping the fat fairy gave one credit of that perk, read back from the saved
            // perkCredits dictionary.
            Assert.Equal(1, ((System.Collections.Generic.Dictionary<PerkID, int>)saved["perkCredits"])[Enum.Parse<PerkID>(perk)]);
        }
        finally
        {
            ServerVarsModel.fairyFatChance = fat;
            ServerVarsModel.fairyAdChance = ad;
        }
    }

    [Fact]
    public void AVideoFairysOfferEndsWithNoAdForMostPlayersAndPaysAWhaleAtOnce()
    {
        World.Start("PlayScene");
        FairyController.Instance.SpawnFairy(FairyReward.VideoAdsCoins, 150f);
        Engine.RunSeconds(1f);
        Object.FindObjectOfType<FairyScript>().fairyButton.SimulateClick();
        Engine.RunSeconds(1f);
        Object.FindObjectOfType<FairyPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(2f);
        Assert.Contains("FairyVideoAdsCoins", VideoAds.Requests);
        Assert.Null(Object.FindObjectOfType<FairyPanelScript>());
        Assert.Equal(0, Player.gold);
        Assert.Contains(NotificationModel.Instance.GetComponentsInChildren<TMPro.TextMeshPro>(), t => t.text == "No video is available right now");

        IAPModel.Instance.LoadFromSaveDict(new SaveDict<ISavableSystem> { { "payerStatus", PayerStatus.Whale } });
        FairyController.Instance.SpawnFairy(FairyReward.VideoAdsCoins, 150f);
        Engine.RunSeconds(1f);
        Object.FindObjectOfType<FairyScript>().fairyButton.SimulateClick();
        Engine.RunSeconds(1f);
        Object.FindObjectOfType<FairyPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(2f);
        Assert.Equal(FairyController.Instance.GetFairyAdsGoldAmount(), Player.gold, 6);
    }

    [Fact]
    public void TheGlobinComesAndDiesOnTheTapAfterItsThirtiethDroppingItsCoins()
    {
        World.Start("PlayScene");
        GlobinScript globin = Wait<GlobinScript>(100);
        // Each tap also hits the monster: a kill pays its gold too.
        double gold = Player.gold, kills = AchievementModel.Instance.GetAchievmentInfo(AchievementType.MonsterKill).progress;
        double monsterGold = MonsterModel.Instance.GetMonsterCurrentGold();
        // i runs from 0 to 30, so there are 31 taps. The globin must exist before each one, so it
        // outlives 30 taps and dies on the 31st.
        for (int i = 0; i <= 30; i++)
        {
            Assert.True(globin != null);
            // Converts the globin's world position to screen space, so the tap lands on it.
            Vector3 screen = Camera.main.WorldToScreenPoint(globin.transform.position);
            Engine.Tap(screen.x, screen.y);
            Engine.Step(2);
        }
        Assert.True(globin == null);
        // Gives the dropped coins 5 s to land.
        Engine.RunSeconds(5f);
        kills = AchievementModel.Instance.GetAchievmentInfo(AchievementType.MonsterKill).progress - kills;
        // The gain is the globin's 500 plus one monster's gold per kill made by the taps. Example:
        // 2 kills at 3 gold each give 506.
        Assert.Equal(500 + kills * monsterGold, Player.gold - gold, 6);
    }
    [Fact]
    public void TheDailyRewardIsCollectedOnceADayFromItsButtonAndItsRewardScreenClosesOnTheDarkScreen()
    {
        World.Start("PlayScene");
        AchievementModel.Instance.SetProgress(AchievementType.ReachStage, ServerVarsModel.unlockStageDailyRewards);
        DailyRewardButton button = HUD.Instance.dailyRewardButtonScript;
        UILocationInfo place = button.dailyRewardButton.GetComponent<UILocationInfo>();
        button.StartDailyRewardTimer();
        Engine.RunSeconds(1f);
        Assert.True(place.isIn);
        // The check 15 s on finds the button already in: it does not slide, so no slide sound.
        Engine.RunSeconds(14.5f);
        // No playing AudioSource may have a clip whose name ends in MagicSlice1.
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name.EndsWith("MagicSlice1"));
        button.dailyRewardButton.SimulateClick();
        Engine.RunSeconds(1f);
        DailyRewardPanelScript panel = Object.FindObjectOfType<DailyRewardPanelScript>();
        // On day 1 the reward equals the monster's base gold; the panel shows it with " gold" and
        // the reward screen with " Gold".
        double gold = MonsterModel.Instance.GetMonsterBaseGold();
        Assert.Equal(GHTool.ShowDoubleInShortString(gold, true) + " gold", panel.descriptionText.text);
        panel.collectButton.SimulateClick();
        Engine.RunSeconds(2f);
        RewardPS reward = Object.FindObjectOfType<RewardPS>();
        Assert.Equal(GHTool.ShowDoubleInShortString(gold, true) + " Gold", reward.rewardText.text);
        // Tapping the dark screen closes the reward screen, the gold is paid and the button slides
        // out.
        Object.FindObjectOfType<RewardScreenScript>().darkScreen.SimulateClick();
        Engine.RunSeconds(3f);
        Assert.Null(Object.FindObjectOfType<RewardScreenScript>());
        Assert.Equal(gold, Player.gold, 6);
        Assert.False(place.isIn);
        Assert.Equal(1, DailyRewardModel.Instance.dailyRewardDayNumberLastCollected);
        Assert.False(panel.collectButton.enabled);

        ServerResponse again = null;
        ServerAPI.CollectDailyReward(r => again = r);
        Engine.RunSeconds(1f);
        // Asks the server directly on the same day. The default of true makes a missing key fail
        // the assert as well.
        Assert.False(again.GetValueOrDefault("did_collect", true));

        NextDay();
        // After the day turns, the periodic check brings the button back and enables collecting
        // again.
        Engine.RunSeconds(15f);
        Assert.True(place.isIn);
        Assert.True(panel.collectButton.enabled);
        panel.collectButton.SimulateClick();
        Engine.RunSeconds(2f);
        Object.FindObjectOfType<RewardScreenScript>().darkScreen.SimulateClick();
        Engine.RunSeconds(3f);
        Assert.Equal(10, Player.Diamonds);
        Assert.Equal(10, Server.DiamondsGranted);
        Assert.Equal(2, DailyRewardModel.Instance.dailyRewardDayNumberLastCollected);
        Assert.Equal(0, Engine.ExceptionCount);
    }
    /// <summary>
    /// Sends one collect request and returns its response. The result is null if no answer came
    /// within half a second.
    /// </summary>
    static ServerResponse Collect()
    {
        ServerResponse answer = null;
        ServerAPI.CollectDailyReward(r => answer = r);
        Engine.RunSeconds(0.5f);
        return answer;
    }

    [Fact]
    public void DailyRewardDaysFollowDayAfterDayRoundTheirCycleAndStartAgainAfterAMissedDay()
    {
        World.Start("PlayScene");
        Assert.Equal(1, Collect().GetServerResponse("rewards").GetValueOrDefault("monster_gold", 0));
        // Backdating the last collection by one day makes the next collect a consecutive day.
        Server.RewardLastCollected = GameServer.Now.AddDays(-1);
        ServerResponse day2 = Collect();
        Assert.Equal(2, day2.GetValueOrDefault("num_days", 0));
        Assert.Equal(10, day2.GetServerResponse("rewards").GetValueOrDefault("diamonds", 0));
        Server.RewardDays = 14;
        Server.RewardLastCollected = GameServer.Now.AddDays(-1);
        // With 14 days already counted, a consecutive collect is day 15, and its rewards match day
        // 1's.
        ServerResponse day15 = Collect();
        Assert.Equal(15, day15.GetValueOrDefault("num_days", 0));
        Assert.Equal(1, day15.GetServerResponse("rewards").GetValueOrDefault("monster_gold", 0));
        Server.RewardLastCollected = GameServer.Now.AddDays(-2);
        // A two-day gap starts the count again at 1.
        Assert.Equal(1, Collect().GetValueOrDefault("num_days", 0));

        DailyRewardModel model = DailyRewardModel.Instance;
        model.dailyRewardDayNumberLastCollected = 5;
        model.dailyRewardDateLastCollected = GHTime.currentTimeUTC.AddDays(-1);
        // The game reaches the same verdicts on its own: yesterday means it can collect today, and
        // two days ago means a missed day and a reset.
        Assert.Equal(DailyRewardState.CAN_COLLECT_TODAY, model.GetCollected());
        model.dailyRewardDateLastCollected = GHTime.currentTimeUTC.AddDays(-2);
        Assert.Equal(DailyRewardState.MISSED_COLLECT_RESET, model.GetCollected());
        // Opening the panel in the reset state sets the last collected day to 0 and titles the
        // panel "Day 1".
        PanelModel.Instance.CreateDailyRewardPanel();
        Engine.RunSeconds(1f);
        Assert.Equal(0, model.dailyRewardDayNumberLastCollected);
        Assert.Equal("Day 1", Object.FindObjectOfType<DailyRewardPanelScript>().descriptionTitleDayNumber.text);
    }
}
