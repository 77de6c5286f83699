/*
 * Drives the player tab's header strip, which holds the tap damage and gold labels, a slide-out
 * bar for choosing how many upgrades a purchase buys, and buttons for the account, skill tree and
 * achievement panels. It also keeps the tab's notification badge in step with the models. Every
 * handler added in Awake is removed in OnDestroy. The bar's state lives in isMultiplierShowing and
 * isMultiplierMoving: the slide coroutines set the moving flag for the length of a slide, the
 * toggle ignores presses while it is set, and the x1 to Max buttons act only once the bar is fully
 * out. Showing the bar also starts a countdown that hides it again unless a hide cancels it first.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;

public class PlayerTabScript : Singleton<PlayerTabScript> {
    /// <summary>
    /// Becomes true only when a show slide finishes, and is cleared when a hide slide finishes or
    /// the object is disabled.
    /// </summary>
    private bool isMultiplierShowing = false;
    /// <summary>
    /// Stays true for the length of a slide; pressMultiplierButton returns early while it is set.
    /// </summary>
    private bool isMultiplierMoving = false;
    
    public TextMeshPro playerTabHeader;
    public TextMeshPro coinText;
    
    public GameObject multiplierBar;

    public Vector3 multiplierBarShowPosition;
    public Vector3 multiplierBarHidePosition;

    /// <summary>
    /// Sets the seconds a slide takes; each frame adds deltaTime divided by this value to the slide
    /// fraction.
    /// </summary>
    public float timeToMoveMultiplierBar;
    /// <summary>
    /// Sets the seconds the bar stays out before MultiplierBarCooldown hides it, counted from the
    /// start of the show slide.
    /// </summary>
    public float multiplierBarCooldown = 5f;

    public tk2dUIItem x1Button;
    public tk2dUIItem x10Button;
    public tk2dUIItem x100Button;
    public tk2dUIItem maxButton;
    public tk2dUIItem multiplierButton;

    public tk2dSprite x1ButtonSprite;
    public tk2dSprite x10ButtonSprite;
    public tk2dSprite x100ButtonSprite;
    public tk2dSprite maxButtonSprite;

    public TextMeshPro x1ButtonText;
    public TextMeshPro x10ButtonText;
    public TextMeshPro x100ButtonText;
    public TextMeshPro maxButtonText;
    public TextMeshPro mulitplierText;

    public tk2dUIItem accountButton;

    public tk2dUIItem skillTreeButton;
    public tk2dUIItem achievementsButton;
    public CircleCountScript achievementsCount;

    public SwordMasterListItemScript playerListItem;
    /// <summary>
    /// Holds the amount this script has added to the MenuBar's player-tab count, so later updates
    /// can send only the difference.
    /// </summary>
    private int playerTabNewCount = 0;

    private void Awake()
    {
        InstanceController.RegisterInstance(this);
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
        // The bar starts hidden; from then on its position changes only through the slide
        // coroutines or InstantHideMultiplierBar.
        multiplierBar.transform.localPosition = multiplierBarHidePosition;
        // On game load, the bar selection, header and gold label are refreshed. The parameterless
        // SetTabHeaderText overload, which reads currentDamage itself, is the one that matches
        // this delegate.
        Singleton<GameController>.instance.GameLoadedDelegate += SetMultiplierBar;
        Singleton<GameController>.instance.GameLoadedDelegate += SetTabHeaderText;
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;

        x1Button.OnClick += pressX1Button;
        x10Button.OnClick += pressX10Button;
        x100Button.OnClick += pressX100Button;
        maxButton.OnClick += pressMaxButton;
        multiplierButton.OnClick += pressMultiplierButton;

        Singleton<PlayerModel>.instance.TapDamageChangedDelegate += SetTabHeaderText;

        accountButton.OnClick += AccountButtonClick;
        skillTreeButton.OnClick += SkillTreeButtonClick;
        achievementsButton.OnClick += AchievementsButtonClick;

        Singleton<AchievementModel>.instance.UpdatedAchievementDelegate += AchievementUpdatedHandler;
        Singleton<AvatarModel>.instance.AvatarModelLoadedDelegate += AvatarModelLoadedhandler;
        Singleton<AvatarModel>.instance.AvatarUnlockedDelegate += AvatarUnlockedHandler;
        Singleton<AvatarModel>.instance.AvatarsSeenDelegate += AvatarsSeenHandler;
        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += SetMultiplierBar;
        Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
    }

    // Use this for initialization
    private void Start () {
        LanguageChanged(LocalizationModel.currentLanguage);
    }

    private void OnDestroy()
    {
        Singleton<GameController>.instance.GameLoadedDelegate -= SetMultiplierBar;
        Singleton<GameController>.instance.GameLoadedDelegate -= SetTabHeaderText;
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;

        x1Button.OnClick -= pressX1Button;
        x10Button.OnClick -= pressX10Button;
        x100Button.OnClick -= pressX100Button;
        maxButton.OnClick -= pressMaxButton;
        multiplierButton.OnClick -= pressMultiplierButton;

        Singleton<PlayerModel>.instance.TapDamageChangedDelegate -= SetTabHeaderText;

        accountButton.OnClick -= AccountButtonClick;
        skillTreeButton.OnClick -= SkillTreeButtonClick;
        achievementsButton.OnClick -= AchievementsButtonClick;

        Singleton<AchievementModel>.instance.UpdatedAchievementDelegate -= AchievementUpdatedHandler;
        Singleton<AvatarModel>.instance.AvatarModelLoadedDelegate -= AvatarModelLoadedhandler;
        Singleton<AvatarModel>.instance.AvatarUnlockedDelegate -= AvatarUnlockedHandler;
        Singleton<AvatarModel>.instance.AvatarsSeenDelegate -= AvatarsSeenHandler;
        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= SetMultiplierBar;
        Singleton<PlayerModel>.instance.GoldChangedDelegate -= GoldChangedHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    private void GoldChangedHandler(double goldAmount)
    {
        // Gold is floored before shortening so fractions never show. The prefix is a TextMeshPro
        // inline sprite tag taken from the textSprites asset.
        coinText.text = "<sprite=\"textSprites\" index=9> " + GHTool.ShowDoubleInShortString(Math.Floor(goldAmount), false);
    }

    private void AccountButtonClick()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
        Singleton<AccountModel>.instance.ShowAccountPanel(false);
    }

    private void AchievementsButtonClick()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
        Singleton<AchievementModel>.instance.CreateAchievementPanel();
    }

    private void AchievementUpdatedHandler(AchievementType type)
    {
        // Moves the badge to the model's collectable count by the size of the gap. A badge showing
        // 3 with 1 collectable calls Decrease(2), and a badge showing 1 with 4 collectable calls
        // Increase(3). The badge is hidden whenever the result is 0 or less.
        int difference = Singleton<AchievementModel>.instance.GetCollectableCount() - achievementsCount.CurrentCount;
        if (difference > 0)
        {
            achievementsCount.Increase(difference);
        }
        else if (difference < 0)
        {
            achievementsCount.Decrease(Mathf.Abs(difference));
        }

        if (achievementsCount.CurrentCount <= 0)
        {
            achievementsCount.gameObject.SetActive(false);
        }
        else
        {
            achievementsCount.gameObject.SetActive(true);
        }

        CalculateTabAdjustment();
    }

    private void AvatarModelLoadedhandler()
    {
        CalculateTabAdjustment();
    }

    private void AvatarUnlockedHandler(AvatarID unlockedAvatarID)
    {
        CalculateTabAdjustment();
    }

    private void AvatarsSeenHandler(int numberOfAvatarsSeen)
    {
        // PlayerPanelScript already lowers the MenuBar tab by the new-avatar count when its picker
        // opens. Taking the seen avatars off the tracked total here first keeps
        // CalculateTabAdjustment from removing them from the tab a second time.
        playerTabNewCount -= numberOfAvatarsSeen;
        CalculateTabAdjustment();
    }

    private void CalculateTabAdjustment()
    {
        // The target total is collectable achievements plus new avatars. The MenuBar moves by the
        // gap, and the tracked total then equals the target. With 2 tracked, 1 collectable and 3
        // new avatars, the gap is 2, so the tab rises by 2 and 4 is tracked. If 3 avatars are then
        // seen and the new count falls to 0, tracked drops to 1 and the gap is 0.
        int difference = Singleton<AchievementModel>.instance.GetCollectableCount() + 
            Singleton<AvatarModel>.instance.GetNumberOfNewAvatars() - 
            playerTabNewCount;

        if (difference > 0)
        {
            Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabPlayer, difference);
        }
        else if (difference < 0)
        {
            Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabPlayer, Mathf.Abs(difference));
        }

        playerTabNewCount += difference;
    }

    private void SkillTreeButtonClick()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
        Singleton<PanelModel>.instance.CreateSkillTreePanel(0, null);
    }

    private void GameLoadedHandler()
    {
        GoldChangedHandler(Singleton<PlayerModel>.instance.gold);
    }

    private void SetTabHeaderText(double tapDamage)
    {
        // Shows the shortened damage followed by the localized label in grey, using a TextMeshPro
        // color tag. LanguageChanged builds the same string from currentDamage.
        playerTabHeader.text = GHTool.ShowDoubleInShortString(tapDamage, false) + " <color=#9E9E9E>" + LocalizationModel.GetLocalizedString("TAP_DAMAGE") + "</color>";
    }

    private void SetTabHeaderText()
    {
        SetTabHeaderText(Singleton<PlayerModel>.instance.currentDamage);
    }

    private void SetMultiplierBar()
    {
        // Reapplies the stored amount through the same path a button press takes. That refreshes
        // the highlight and label, stores the amount again through SetNumUpgrades, and hides the
        // bar if it is out.
        pressNumUpgradesButton(Singleton<OptionsController>.instance.upgradeAmount);
    }

    private void pressNumUpgradesButton(UpgradeAmount amt)
    {
        // All four sprites first get the unselected colour, and the switch then gives the chosen
        // one the highlight colour, so one of the four listed amounts is highlighted at a time.
        x1ButtonSprite.color = new Color(0.105882354f, 0.16470589f, 0.18039216f);
        x10ButtonSprite.color = new Color(0.105882354f, 0.16470589f, 0.18039216f);
        x100ButtonSprite.color = new Color(0.105882354f, 0.16470589f, 0.18039216f);
        maxButtonSprite.color = new Color(0.105882354f, 0.16470589f, 0.18039216f);

        switch(amt)
        {
            case UpgradeAmount.Upgrade1: 
                x1ButtonSprite.color = new Color(0.3647059f, 0.44705883f, 0.4627451f);
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x1";
                break;
            case UpgradeAmount.Upgrade10:
                x10ButtonSprite.color = new Color(0.3647059f, 0.44705883f, 0.4627451f);
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x10";
                break;
            case UpgradeAmount.Upgrade100:
                x100ButtonSprite.color = new Color(0.3647059f, 0.44705883f, 0.4627451f);
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x100";
                break;
            case UpgradeAmount.UpgradeMax:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " " + LocalizationModel.GetLocalizedString("MAX");
                maxButtonSprite.color = new Color(0.3647059f, 0.44705883f, 0.4627451f);
                break;
        }

        Singleton<OptionsController>.instance.SetNumUpgrades(amt);

        // Choosing an amount closes the bar if it is open.
        if (isMultiplierShowing) {
            StartCoroutine("HideMultiplierBar");
        }
    }
    /// <summary>
    /// Refreshes fonts and every text on the tab for the new language; button colours keep whatever
    /// pressNumUpgradesButton last set.
    /// </summary>
    private void LanguageChanged(Language lang)
    {
        Singleton<LocalizationModel>.instance.SetFont(playerTabHeader);
        Singleton<LocalizationModel>.instance.SetFont(maxButtonText);
        Singleton<LocalizationModel>.instance.SetFont(coinText);
        Singleton<LocalizationModel>.instance.SetFont(x1ButtonText);
        Singleton<LocalizationModel>.instance.SetFont(x10ButtonText);
        Singleton<LocalizationModel>.instance.SetFont(x100ButtonText);
        Singleton<LocalizationModel>.instance.SetFont(mulitplierText);

        maxButtonText.text = LocalizationModel.GetLocalizedString("MAX");
        playerTabHeader.text = GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.currentDamage, false) + " <color=#9E9E9E>" + LocalizationModel.GetLocalizedString("TAP_DAMAGE") + "</color>";

        switch(Singleton<OptionsController>.instance.upgradeAmount)
        {
            case UpgradeAmount.Upgrade1:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x1";
                break;
            case UpgradeAmount.Upgrade10:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x10";
                break;
            case UpgradeAmount.Upgrade100:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x100";
                break;
            case UpgradeAmount.UpgradeMax:
                mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " " + LocalizationModel.GetLocalizedString("MAX");
                break;
        }
    }
    public void pressMultiplierButton()
    {
        // A press during a slide is ignored rather than starting a second slide from this button.
        if (isMultiplierMoving) {
           return; 
        }
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
        if (isMultiplierShowing)
        {
            StartCoroutine("HideMultiplierBar");
        }
        else
        {
            StartCoroutine("ShowMultiplierBar");
        }
    }

    private IEnumerator MultiplierBarCooldown()
    {
        // Counts down by frame time once per frame. With the default 5 seconds at 60 frames per
        // second, that is about 300 frames before the hide starts.
        float timeLeft = multiplierBarCooldown;

        while (timeLeft > 0f)
        {
            timeLeft -= Time.deltaTime;
            yield return null;
        }

        StartCoroutine("HideMultiplierBar");
    }

    private IEnumerator ShowMultiplierBar()
    {
        // Coroutines are started by name because StopCoroutine(string) in HideMultiplierBar only
        // stops coroutines started through the string overload. The countdown starts alongside the
        // slide, so the slide time counts toward the cooldown.
        StartCoroutine("MultiplierBarCooldown");
        isMultiplierMoving = true;
        // If the bar is already out, there is no slide and only the moving flag is toggled.
        if (!isMultiplierShowing)
        {
            float frac = 0.0f;
            while (frac < 1f)
            {
                // frac can pass 1 on the last frame, but Vector3.Lerp clamps it, so the bar does
                // not overshoot. With timeToMoveMultiplierBar at 0.25 and 60 frames per second,
                // the slide takes about 15 frames.
                frac += Time.deltaTime / timeToMoveMultiplierBar;
                multiplierBar.transform.localPosition = Vector3.Lerp(multiplierBarHidePosition, multiplierBarShowPosition, frac);
                yield return null;
            }

            yield return null;
            // After one extra frame, the position is set exactly and the bar counts as showing,
            // which unlocks the x1 to Max buttons.
            multiplierBar.transform.localPosition = multiplierBarShowPosition;
            isMultiplierShowing = true;
        }
        isMultiplierMoving = false;
        yield return null;
    }

    private IEnumerator HideMultiplierBar()
    {
        // Stopping the countdown keeps a manual hide or an amount pick from being followed by a
        // second hide later.
        StopCoroutine("MultiplierBarCooldown");
        
        isMultiplierMoving = true;
        // A hide while the bar is already in does nothing except flip the moving flag.
        if (isMultiplierShowing)
        {
            float frac = 0.0f;
            while (frac < 1f)
            {
                frac += Time.deltaTime / timeToMoveMultiplierBar;
                multiplierBar.transform.localPosition = Vector3.Lerp(multiplierBarShowPosition, multiplierBarHidePosition, frac);
                yield return null;
            }

            yield return null;
            multiplierBar.transform.localPosition = multiplierBarHidePosition;
            isMultiplierShowing = false;
        }

        isMultiplierMoving = false;
        yield return null;
    }

    /// <summary>
    /// Jumps straight to hidden and clears both flags without a slide.
    /// </summary>
    private void InstantHideMultiplierBar()
    {
        multiplierBar.transform.localPosition = multiplierBarHidePosition;
        isMultiplierMoving = false;
        isMultiplierShowing = false;
    }

    /// <summary>
    /// Deactivating the GameObject stops its running coroutines, which could leave a slide half
    /// done with isMultiplierMoving stuck true. Snapping to hidden here lets the toggle work again
    /// when the tab returns.
    /// </summary>
    void OnDisable()
    {
        InstantHideMultiplierBar();
    }

    public void pressX1Button()
    {
        // Amount buttons only react when the bar is fully out; the x10, x100 and Max handlers use
        // the same guard.
        if (isMultiplierShowing)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
            pressNumUpgradesButton(UpgradeAmount.Upgrade1);
        }
    }

    public void pressX10Button()
    {
        if (isMultiplierShowing)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
            pressNumUpgradesButton(UpgradeAmount.Upgrade10);
        }
    }

    public void pressX100Button()
    {
        if (isMultiplierShowing)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
            pressNumUpgradesButton(UpgradeAmount.Upgrade100);
        }
    }

    public void pressMaxButton()
    {
        if (isMultiplierShowing)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
            pressNumUpgradesButton(UpgradeAmount.UpgradeMax);
        }
    }
}
