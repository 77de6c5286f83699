/*
 * A panel for joining the next tournament. It shows rules, the first-place prize and a countdown
 * to the join deadline. Players without a prestige see a blocker in place of the join button.
 * Joining first asks for confirmation on a prestige-warning panel, and this panel is destroyed
 * once joining succeeds.
 */
using UnityEngine;
using TMPro;

public class TournamentJoinPanelScript : PanelScript
{
    public TextMeshPro timerText;
    public TextMeshPro ruleText;
    public tk2dUIItem allPrizesButton;
    public TextMeshPro allPrizesButtonText;
    public TournamentRewardItem rewardItem;

    public tk2dSprite ruleSprite;
    public tk2dUIItem infoButton;

    public GameObject prestigeBlocker;
    public TextMeshPro prestigeText;
    public TextMeshPro warningText;

    protected override void Awake()
    {
        base.Awake();

        allPrizesButton.OnClick += AllPrizeButtonHandler;
        infoButton.OnClick += InfoButtonHandler;

        // RefreshPanel reads nextTournament.tournamentType, so without a next tournament the panel
        // is destroyed at once.
        if (Singleton<TournamentModel>.instance.nextTournament == null)
        {
            DestroyPanel();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        allPrizesButton.OnClick -= AllPrizeButtonHandler;
        infoButton.OnClick -= InfoButtonHandler;
    }

    // Use this for initialization
    void Start()
    {
        RefreshPanel();

        InvokeRepeating("UpdateTimer", 0f, 1f);
    }

    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);

        RefreshPanel();
    }

    void RefreshPanel()
    {
        Language language = LocalizationModel.currentLanguage;

        Singleton<LocalizationModel>.instance.SetFontAndText(title, language, "TOURNAMENT");
        Singleton<LocalizationModel>.instance.SetFontAndText(description, language, "TOURNAMENT_JOIN_DESC");
        Singleton<LocalizationModel>.instance.SetFontAndText(allPrizesButtonText, language, "VIEW_ALL_PRIZES");
        Singleton<LocalizationModel>.instance.SetFontAndText(yesButtonText, language, "JOIN");
        Singleton<LocalizationModel>.instance.SetFont(timerText, language);
        // The model's rule string is passed as the localisation key.
        Singleton<LocalizationModel>.instance.SetFontAndText(ruleText, language, Singleton<TournamentModel>.instance.GetTournamentRules());
        Singleton<LocalizationModel>.instance.SetFontAndText(prestigeText, language, "TOURNAMENT_REQUIREMENTS");
        Singleton<LocalizationModel>.instance.SetFontAndText(warningText, language, "TOURNAMENT_PRESTIGE_WARNING");

        // The sprite is looked up by the tournament type's enum name.
        ruleSprite.SetSprite(Singleton<TournamentModel>.instance.nextTournament.tournamentType.ToString());

        // Prize lookup for rank 1, shown as the first prize.
        PrizeInfo prize = Singleton<TournamentModel>.instance.GetTournamentPrize(1);
        if (prize != null)
        {
            rewardItem.SetTexts(LocalizationModel.GetLocalizedString("FIRST_PRIZE"), string.Empty, prize.prizes[0], prize.prizes[1], prize.prizes[2]);
        }
        else
        {
            rewardItem.SetTexts(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        // Only hides the join button; no branch re-enables it once the player has a prestige.
        if (Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.PrestigeCount).progress <= 0)
        {
            yesButton.gameObject.SetActive(false);
            prestigeBlocker.SetActive(true);
        }
    }

    void AllPrizeButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

        // This panel is hidden while the prize list is open; the callback passed to
        // CreateTournamentAllRewardsPanel reactivates it.
        gameObject.SetActive(false);

        Singleton<PanelModel>.instance.CreateTournamentAllRewardsPanel( (ps)=>
        {
            gameObject.SetActive(true);
        });

    }

    protected override void YesButtonHandler()
    {
        base.YesButtonHandler();

        PrestigeWarningPanelScript panel = Singleton<PanelModel>.instance.CreatePrestigeWarningPanel();
        Singleton<LocalizationModel>.instance.SetFontAndText(panel.description, LocalizationModel.currentLanguage, "TOURNAMENT_PRESTIGE_WARNING");
        // Joining starts only from the warning panel's yes button. On success the join panel is
        // destroyed; null is passed as the call's second callback.
        panel.yesButtonDelegate += (PanelScript ps) =>
        {
            Singleton<TournamentModel>.instance.JoinTournament(delegate
            {
                DestroyPanel();
            }, null);
        };
    }

    void InfoButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

        Singleton<PanelModel>.instance.CreateAlertPanel("HELP", "TOURNAMENT_HELP", null, null);
    }

    void UpdateTimer()
    {
        System.TimeSpan time = Singleton<TournamentModel>.instance.GetRemainingJoinTime();
        // The localised "time left" template has its {0} replaced by the formatted remaining time.
        timerText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("TIME_LEFT_VALUE"), "{0}", GHTool.ShowTimeSpan(time));

        // Once the join window has closed, the join button is hidden and updates stop, leaving the
        // last text shown.
        if (time <= System.TimeSpan.Zero)
        {
            yesButton.gameObject.SetActive(false);
            CancelInvoke("UpdateTimer");
        }
    }
}
