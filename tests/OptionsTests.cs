/*
 * Exercises the options panel and what opens from it or from stage changes: toggles and their
 * mixer volumes, number format and level rounding, language choice and lookup, pause-time
 * reminders, support tickets, the startup message, rating, merchandise, backgrounds and account
 * registration. Several tests quit and restart from the same data folder to check that a choice
 * was saved. Panel lookups go through Single, so each also asserts that exactly one such panel is
 * open.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class OptionsTests : System.IDisposable
{
    // The language is a static of the game's: English again for the tests that follow.
    public void Dispose() { LocalizationModel.Instance.SetLanguage(Language.English); }

    static T Panel<T>() where T : Object { return Object.FindObjectsOfType<T>().Single(); }

    /// <summary>
    /// Clicks the HUD's options button; one frame lets the panel appear before it is looked up.
    /// </summary>
    static OptionsPanelScript OpenOptions()
    {
        HUD.Instance.optionsButton.SimulateClick();
        Engine.Step();
        return Panel<OptionsPanelScript>();
    }

    /// <summary>
    /// GetFloat returns false for a parameter the mixer does not expose, so the assert checks the
    /// name as well as returning the value.
    /// </summary>
    static float Mixer(string parameter)
    {
        float value;
        Assert.True(AudioController.Instance.masterMixer.GetFloat(parameter, out value));
        return value;
    }

    /// <summary>
    /// True while any enabled source with the main music clip is playing.
    /// </summary>
    static bool MusicPlaying()
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip != null && s.clip.name == "MainMusic" && s.enabled && s.isPlaying);
    }

    [Fact]
    public void OptionTogglesShowTheirStateMoveTheVolumesSwitchNumbersAndHoldAfterARestart()
    {
        string data = World.Start("PlayScene");
        PlayerModel.Instance.AddGold(2e15);
        // Before scientific notation is on, 2e15 gold shows in the letter format as 2aa;
        // afterwards 3e15 shows as 3e15.
        Assert.Equal("2aa", HUD.Instance.coinText.text);
        OptionsPanelScript panel = OpenOptions();
        // One sound click turns sound off. The first music click stops the music, and the second
        // sets it to LOW at -20 and plays it again.
        panel.soundButton.SimulateClick();
        panel.musicButton.SimulateClick();
        Engine.Step();
        Assert.False(MusicPlaying());
        panel.musicButton.SimulateClick();
        panel.notificationsButton.SimulateClick();
        panel.scientificNotationButton.SimulateClick();
        panel.roundingLevelsButton.SimulateClick();
        Engine.Step();

        Assert.Equal("Sound: OFF", panel.soundButtonText.text);
        Assert.True(panel.soundMuteIcon.activeSelf);
        Assert.Equal("Music: LOW", panel.musicButtonText.text);
        Assert.Equal("Notifications: OFF", panel.notificationsButtonText.text);
        Assert.Equal("Scientific Notation: Enabled", panel.scientificNotationText.text);
        Assert.Equal("Level Rounding: Enabled", panel.roundingLevelsButtonText.text);
        Assert.Equal(-80f, Mixer("SoundEffectsVolume"));
        Assert.Equal(-20f, Mixer("MusicVolume"));
        Assert.True(MusicPlaying());
        PlayerModel.Instance.AddGold(1e15);
        Assert.Equal("3e15", HUD.Instance.coinText.text);
        // Three more clicks, five in all, bring music back to the off state of the first click,
        // value 0. The restart must restore that state along with every other option.
        for (int i = 0; i < 3; i++) panel.musicButton.SimulateClick();
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        OptionsController options = OptionsController.Instance;
        Assert.Equal(new object[] { 0, 0, false, true, true }, new object[] { options.optionVolume, options.optionMusic, options.optionNotification, options.showScientific, options.roundUpgrades });
        Assert.Equal(-80f, Mixer("SoundEffectsVolume"));
        Assert.Equal(-80f, Mixer("MusicVolume"));
        Assert.False(MusicPlaying());
        Assert.Equal("Sound: OFF", OpenOptions().soundButtonText.text);
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void ChoosingFrenchChangesTheTextsOnScreenAndLastsAfterARestart()
    {
        string data = World.Start("PlayScene");
        // Opens the language list from the options and picks French. The list closes, the HUD and
        // the open options panel switch at once, and the choice must survive the restart.
        OpenOptions().languageButton.SimulateClick();
        Engine.Step();
        Panel<LanguageSelectPanelScript>().buttons.Single(b => b.language == Language.French).SimulateClick();
        Engine.Step();

        Assert.Empty(Object.FindObjectsOfType<LanguageSelectPanelScript>());
        Assert.Equal("Reconnexion", HUD.Instance.reconnectButtonText.text);
        Assert.Equal("Son: FORT", Panel<OptionsPanelScript>().soundButtonText.text);
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        Assert.Equal(Language.French, LocalizationModel.currentLanguage);
        Assert.Equal("Reconnexion", HUD.Instance.reconnectButtonText.text);
    }

    [Fact]
    public void LookupFollowsTheLanguageTheUpdateDocOverridesAndAnUnknownKeyShowsItself()
    {
        World.Start("PlayScene");
        // An unknown key comes back as the key itself, and the overload that takes a language
        // ignores the current one.
        Assert.Equal("Sound", LocalizationModel.GetLocalizedString("SOUND"));
        Assert.Equal("Something else", LocalizationModel.GetLocalizedString("SUPPORT_SUBJECT_OTHER"));
        Assert.Equal("NO_SUCH_KEY", LocalizationModel.GetLocalizedString("NO_SUCH_KEY"));
        LocalizationModel.Instance.SetLanguage(Language.French);
        Assert.Equal("Son", LocalizationModel.GetLocalizedString("SOUND"));
        Assert.Equal("Autre chose", LocalizationModel.GetLocalizedString("SUPPORT_SUBJECT_OTHER"));
        Assert.Equal("Sound", LocalizationModel.Instance.GetLocalizedString("SOUND", Language.English));
    }

    [Fact]
    public void PauseSchedulesTheRetentionRemindersAtTwoSevenAndTenDaysUnlessNotificationsAreOff()
    {
        World.Start("PlayScene");
        // Pausing schedules three reminders 2, 7 and 10 days ahead, in seconds (2 x 86400 =
        // 172800), and resuming cancels them. With notifications switched off in the options,
        // pausing schedules none.
        Engine.SendPause(true);
        Assert.Equal(new[] { 2 * 86400, 7 * 86400, 10 * 86400 }, Phone.ScheduledNotifications.Select(n => n.WaitSeconds));
        Assert.All(Phone.ScheduledNotifications, n => Assert.Equal("Come back to Arcane Fields and keep fighting!", n.Text));
        Engine.SendPause(false);
        Assert.Empty(Phone.ScheduledNotifications);

        OpenOptions().notificationsButton.SimulateClick();
        Engine.SendPause(true);
        Assert.Empty(Phone.ScheduledNotifications);
    }

    [Fact]
    public void WithAHeroHiredTheRemindersQuoteItsGoldEachUnderItsOwnIdSoAllThreeStay()
    {
        World.Start("PlayScene");
        World.OpenTab(Tab.TabHelper);
        PlayerModel.Instance.AddGold(1000);
        // With a hero hired, the reminders quote gold and carry ids 0, 1 and 2, so none replaces
        // another.
        HelperTabScript.Instance.GetHelperListItem(HelperID.H01).buyButton.SimulateClick();
        Engine.Step();
        Engine.SendPause(true);
        Assert.Equal(new[] { 0, 1, 2 }, Phone.ScheduledNotifications.Select(n => n.Id));
        Assert.Equal(new[] { 2 * 86400, 7 * 86400, 10 * 86400 }, Phone.ScheduledNotifications.Select(n => n.WaitSeconds));
        Assert.All(Phone.ScheduledNotifications, n => Assert.StartsWith("Your heroes collected ", n.Text));
    }

    [Fact]
    public void TurningLevelRoundingOnShowsTheTenLevelButtonsNewAmountAndCostAtOnce()
    {
        World.Start("PlayScene");
        PlayerTabScript tab = PlayerTabScript.Instance;
        // Chooses x10 on the player tab, whose prompt reads x10 while rounding is off.
        tab.multiplierButton.SimulateClick();
        Engine.Step(3);
        tab.x10Button.SimulateClick();
        Engine.RunSeconds(0.2f);
        Assert.StartsWith("Level Up x10\n", tab.playerListItem.buttonPromptText.text);

        // Turning rounding on changes the amount to nine levels at once. The cost text then ends,
        // after a '>', with the current upgrade cost in short form.
        OpenOptions().roundingLevelsButton.SimulateClick();
        Engine.RunSeconds(0.2f);
        Assert.StartsWith("Level Up x9\n", tab.playerListItem.buttonPromptText.text);
        Assert.EndsWith(">" + GHTool.ShowDoubleInShortString(PlayerModel.Instance.upgradeCost, true), tab.playerListItem.buttonCostText.text);
    }

    [Fact]
    public void SupportTicketCarriesTheChosenSubjectAndTheSaveOnlyWhereSupportInfoSaysAndNeedsAMessage()
    {
        // The ticket store is static, so it is emptied before this test counts tickets.
        SupportDesk.Tickets.Clear();
        World.Start("PlayScene");
        OptionsPanelScript options = OpenOptions();
        options.supportButton.SimulateClick();
        Engine.Step();
        RequestSupportPanelScript panel = Panel<RequestSupportPanelScript>();
        panel.emailInputField.text = "player@example.com";
        // Without a message, no ticket is sent and an alert asks for one.
        panel.submitButton.SimulateClick();
        Engine.RunSeconds(1f);
        Assert.Empty(SupportDesk.Tickets);
        Assert.Contains(Object.FindObjectsOfType<AlertPanelScript>(), a => a.description.text == "Please write a message.");

        // The second dropdown entry, Lost progress, sends a ticket whose tags end with the
        // platform and progress. It also closes the panel and uploads one save with the support
        // reason.
        panel.supportDropdown.dropDownButton.SimulateClick();
        panel.supportDropdown.GetComponentsInChildren<TextMeshProDropDownItem>()[1].GetComponent<tk2dUIItem>().SimulateClick();
        panel.commentInputField.text = "My progress is gone.";
        panel.submitButton.SimulateClick();
        Engine.RunSeconds(1f);
        SupportDesk.Ticket ticket = SupportDesk.Tickets.Single();
        Assert.Equal(new[] { "player@example.com", "Lost progress", "My progress is gone." }, new[] { ticket.Email, ticket.Subject, ticket.Comment });
        Assert.EndsWith(",android,progress", ticket.Tags);
        Assert.Empty(Object.FindObjectsOfType<RequestSupportPanelScript>());
        Assert.Single(GameServer.PlayerOf(Phone.AndroidId).Saves, s => s.Reason == "Zendesk");

        // With the default subject, Purchase problem, a ticket goes out but no second save is
        // uploaded.
        options.supportButton.SimulateClick();
        Engine.Step();
        panel = Panel<RequestSupportPanelScript>();
        panel.emailInputField.text = "player@example.com";
        panel.commentInputField.text = "A purchase failed.";
        panel.submitButton.SimulateClick();
        Engine.RunSeconds(1f);
        Assert.Equal("Purchase problem", SupportDesk.Tickets.Last().Subject);
        Assert.Single(GameServer.PlayerOf(Phone.AndroidId).Saves, s => s.Reason == "Zendesk");
    }

    [Fact]
    public void StartupMessageShowsWhenTheServerAsksUntilThePlayerHidesIt()
    {
        string data = World.NewFolder();
        Directory.CreateDirectory(Path.Combine(data, "gamedata"));
        // Copies the shipped server vars into a fresh data folder with the start-message flag set
        // true in all three columns, and the scene is started on that folder.
        string vars = File.ReadAllText(Path.Combine(Engine.ResourcesPath, "gamedata", "ServerVarsInfo.csv"));
        File.WriteAllText(Path.Combine(data, "gamedata", "ServerVarsInfo.csv"), vars.Replace("needToShowStartMessage,false,false,false", "needToShowStartMessage,true,true,true"));
        World.Start("PlayScene", data);
        StartupMessagePanelScript panel = Panel<StartupMessagePanelScript>();
        Assert.Equal("Welcome back! A new season of tournaments has begun.", panel.description.text);
        // Answering no hides the message for good: after a restart no panel appears, though the
        // flag is still true.
        panel.noButton.SimulateClick();
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        Assert.Empty(Object.FindObjectsOfType<StartupMessagePanelScript>());
    }

    [Fact]
    public void RateGameAsksAtStageFiftyUntilRatedAndTutorialAndAccountOpenFromTheOptions()
    {
        World.Start("PlayScene");
        // Stage 50 asks for a rating. Yes marks the game rated and opens a store link, and at
        // stage 200 no panel appears. The options' rate button still opens the panel, as the
        // tutorial and account buttons open theirs.
        StageLogicController.Instance.ChangeStage(50);
        Engine.Step();
        Panel<RateGamePanelScript>().yesButton.SimulateClick();
        Engine.Step();
        Assert.True(PlayerModel.Instance.hasRatedGame);
        Assert.Contains(Engine.OpenedURLs, u => u.StartsWith("market://details?id="));
        StageLogicController.Instance.ChangeStage(200);
        Engine.Step();
        Assert.Empty(Object.FindObjectsOfType<RateGamePanelScript>());

        OptionsPanelScript options = OpenOptions();
        options.rateButton.SimulateClick();
        options.tutorialButton.SimulateClick();
        options.accountButton.SimulateClick();
        Engine.Step();
        Assert.Single(Object.FindObjectsOfType<RateGamePanelScript>());
        Assert.Equal("Tutorial", Panel<TutorialPanelScript>().title.text);
        Assert.Equal("Make an Account", Panel<PromptAccountPanelScript>().title.text);
    }

    [Fact]
    public void TheMerchPanelOpensAtTheMerchStagesItsYesOpensTheStoreAndItsNoCloses()
    {
        World.Start("PlayScene");
        // One stage before the first merch stage there is no panel. At that stage, yes closes the
        // panel and opens one link. At the second merch stage, no closes it without opening
        // another.
        StageLogicController.Instance.ChangeStage(ServerVarsModel.merchStages[0] - 1);
        Engine.Step();
        Assert.Empty(Object.FindObjectsOfType<MerchPanelScript>());
        StageLogicController.Instance.ChangeStage(ServerVarsModel.merchStages[0]);
        Engine.Step();
        Assert.Equal("Visit our merchandise store?", Panel<MerchPanelScript>().description.text);
        Panel<MerchPanelScript>().yesButton.SimulateClick();
        Engine.Step();
        Assert.Empty(Object.FindObjectsOfType<MerchPanelScript>());
        Assert.Equal(new[] { "https://store.example/collections/tap-titans" }, Engine.OpenedURLs);

        StageLogicController.Instance.ChangeStage(ServerVarsModel.merchStages[1]);
        Engine.Step();
        Panel<MerchPanelScript>().noButton.SimulateClick();
        Engine.Step();
        Assert.Empty(Object.FindObjectsOfType<MerchPanelScript>());
        Assert.Single(Engine.OpenedURLs);
    }

    [Fact]
    public void AdvancingStagesChangesTheBackgroundAsTheBackgroundDocsSay()
    {
        World.Start("PlayScene");
        var seen = new System.Collections.Generic.List<string>();
        // Each stage's background is recorded by object name with the prefab suffix stripped, and
        // by stage 53 the backgrounds have cycled once.
        foreach (int stage in new[] { 2, 5, 6, 8, 53 })
        {
            StageLogicController.Instance.ChangeStage(stage);
            Engine.Step();
            seen.Add(Panel<BackgroundScript>().name);
        }
        Assert.Equal(new[] { "BushidoValley", "FlamingCavern", "ArcaneFields", "BushidoValley", "BushidoValley" }, seen.Select(n => n.Replace("BGPrefab(Clone)", "")));
        Assert.Equal(1, BackgroundModel.Instance.GetTimesCycled());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void TheAccountPromptRegistersThePlayerWhoseCodeShowsInTheOptionsAfterARestartAndARefusalLeavesThemUnregistered()
    {
        string data = World.Start("PlayScene");
        // A handler that answers null for the server root makes the account request fail: the
        // player stays unregistered and an alert reports the failure.
        WWW.RegisterHandler(GHConst.SERVER_URL + "/", (url, post, headers) => null);
        OptionsPanelScript options = OpenOptions();
        options.accountButton.SimulateClick();
        Engine.Step();
        Panel<PromptAccountPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(1f);
        Assert.False(AccountModel.Instance.IsPlayerRegistered);
        AlertPanelScript refusal = Panel<AlertPanelScript>();
        Assert.Equal("The request could not be processed.", refusal.description.text);
        refusal.yesButton.SimulateClick();

        // After GameServer.Register() the same prompt succeeds. The account syncs, its support
        // code matches the server's and the shop list loads. After a restart the options show that
        // code.
        GameServer.Register();
        options.accountButton.SimulateClick();
        Engine.Step();
        Panel<PromptAccountPanelScript>().yesButton.SimulateClick();
        Engine.RunSeconds(1f);
        string code = GameServer.PlayerOf(Phone.AndroidId).Code;
        Assert.True(AccountModel.Instance.IsPlayerRegistered && AccountModel.Instance.IsSyncedToServer());
        Assert.Equal(code, AccountModel.Instance.supportCode);
        Assert.NotEmpty(ShopModel.Instance.shopItemInfoList);
        Engine.Quit();
        Engine.Step();

        World.Start("PlayScene", data);
        Assert.True(AccountModel.Instance.IsPlayerRegistered);
        Assert.Equal("Support Code: " + code, OpenOptions().supportCodeText.text);
    }
}
