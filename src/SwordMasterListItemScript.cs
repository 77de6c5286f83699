/*
 * Drives one list row for the player's hero: it shows the display name, tap damage, level and an
 * upgrade button whose cost, colour and prompt follow the player's gold and the chosen upgrade
 * amount. Awake subscribes every refresh method to events on the player, account, avatar, options
 * and localization models, and OnDestroy removes each of the same handlers. A press on the buy
 * button upgrades the player, flashes the row and updates the progress bar. An improvement event
 * plays a short multiplier animation over the hero icon. Both animations run as coroutines that
 * cancel each other through StopAllCoroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class SwordMasterListItemScript : MonoBehaviour {

	public Text nameText;
	public TextMeshPro damageText;
    public TextMeshPro levelText;
    public TextMeshPro buttonCostText;
    public TextMeshPro buttonPromptText;
    public tk2dSprite heroIcon;
    public tk2dSprite blinkSprite;
    public tk2dSlicedSprite heroBorder;
    public tk2dSprite buttonSprite;
    public tk2dUIItem listItemButton;
    public tk2dUIItem buyButton;
    public tk2dSlicedSprite slicedSprite;
    public GameObject newIcon;

    [Header("Improvement Animation")]
    public GameObject improvementContainer;
    public tk2dSprite arrowSprite;
    public TextMeshPro improvementAmountText;
    public TextMeshPro improvementDPSLabel;

    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy, so a handler added to one list
    /// has to be added to the other as well.
    /// </summary>
    void Awake() {
        PlayerModel.instance.TapDamageChangedDelegate += RefreshDamageText;
        PlayerModel.instance.LevelChangedDelegate += SetLevelText;
        PlayerModel.instance.GoldChangedDelegate += FormatBuyButton;
        GameController.instance.GameLoadedDelegate += Initialize;
        AccountModel.instance.displayNameChangedDelegate += DisplayNameChangedHandler;
        OptionsController.instance.UpgradeAmountChangedDelegate += UpgradeAmountChangedHandler;
        buyButton.OnRelease += OnButtonClick;
        listItemButton.OnClick += OnListItemClick;
        PlayerModel.instance.ImprovementChangedDelegate += ImprovementChangedHandler;
        AvatarModel.instance.AvatarModelLoadedDelegate += AvatarModelLoadedHandler;
        AvatarModel.instance.AvatarUnlockedDelegate += AvatarUnlockedHandler;
        AvatarModel.instance.AvatarsSeenDelegate += AvatarsSeenHandler;
        LocalizationModel.instance.LanguageChangedDelegate += LanguageChanged;
    }

    /// <summary>
    /// Start runs after every Awake, so it draws the progress bar and the texts for the current
    /// language once, before any event has fired.
    /// </summary>
    void Start() {
        UpdateImprovement();
        LanguageChanged(LocalizationModel.currentLanguage);
    }

    /// <summary>
    /// Disabling the object stops its coroutines, which can leave the improvement overlay showing
    /// and the icon greyed mid-fade, so both are reset on every enable.
    /// </summary>
    void OnEnable() {
        if (improvementContainer != null) {
            improvementContainer.SetActive(false);
            heroIcon.color = Color.white;

        }
    }

    void OnDestroy() {
        PlayerModel.instance.TapDamageChangedDelegate -= RefreshDamageText;
        PlayerModel.instance.LevelChangedDelegate -= SetLevelText;
        PlayerModel.instance.GoldChangedDelegate -= FormatBuyButton;
        GameController.instance.GameLoadedDelegate -= Initialize;
        AccountModel.instance.displayNameChangedDelegate -= DisplayNameChangedHandler;
        buyButton.OnRelease -= OnButtonClick;
        OptionsController.instance.UpgradeAmountChangedDelegate -= UpgradeAmountChangedHandler;
        listItemButton.OnClick -= OnListItemClick;
        PlayerModel.instance.ImprovementChangedDelegate -= ImprovementChangedHandler;
        AvatarModel.instance.AvatarModelLoadedDelegate -= AvatarModelLoadedHandler;
        AvatarModel.instance.AvatarUnlockedDelegate -= AvatarUnlockedHandler;
        AvatarModel.instance.AvatarsSeenDelegate -= AvatarsSeenHandler;
        LocalizationModel.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    void OnListItemClick() {
        AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        PanelModel.instance.CreatePlayerPanel(null, null, false);
    }

	void RefreshDamageText(double dmg) {
		damageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("DMG_COLON"), GHTool.ShowDoubleInShortString(dmg, true));
	}

    /// <summary>
    /// Ignores the level it is passed and reads PlayerModel directly, so it and the parameterless
    /// overload always show the same value.
    /// </summary>
    void SetLevelText(int level) {
        SetLevelText();
    }

    void SetLevelText() {
        // The level number is wrapped in a TextMeshPro colour tag, so it is tinted inside the
        // localized label.
        levelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"),  "<#52B8F0>" + PlayerModel.instance.level + "</color>");
    }
        
    /// <summary>
    /// Runs on the game-loaded event and fills every field from the loaded model state in one pass.
    /// </summary>
    void Initialize() {
		damageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("DMG_COLON"), GHTool.ShowDoubleInShortString(PlayerModel.instance.currentDamage, true));
        SetLevelText();
        FormatBuyButton();
        RefreshDisplayName();
        UpdateNewIcon();
    }

    void FormatBuyButton(double gold) {
        FormatBuyButton();        
    }

    /// <summary>
    /// Refreshes the button 0.1 seconds later instead of at once. Invoke finds the method by its
    /// name string, so renaming FormatBuyButton breaks this call without a compile error.
    /// </summary>
    void UpgradeAmountChangedHandler() {
        Invoke("FormatBuyButton", 0.1f);
    }

    /// <summary>
    /// The grey or orange test uses the same gold and cost comparison as OnButtonClick, so the
    /// colour shows whether a press will upgrade.
    /// </summary>
    void FormatBuyButton() {
        if (PlayerModel.instance.gold < PlayerModel.instance.upgradeCost) {
            buttonSprite.SetSprite("grayButtonBig");
        }
        else {
            buttonSprite.SetSprite("buttonOrangeBig");
        }
        buttonCostText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(PlayerModel.instance.upgradeCost, true);
        // With the single-level setting the prompt is a plain level-up label. Any other setting
        // fills the multi-level label with upgradeLevel. Both append the damage gain in short
        // form.
        if (OptionsController.instance.upgradeAmount == UpgradeAmount.Upgrade1) {
            buttonPromptText.text = LocalizationModel.GetLocalizedString("LEVEL_UP") + "\n+" + GHTool.ShowDoubleInShortString(PlayerModel.instance.upgradeDamage, true) + " " + LocalizationModel.GetLocalizedString("DPS");
        }
        else {
            buttonPromptText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_UP_MULTIPLE"), PlayerModel.instance.upgradeLevel) + "\n+" + 
                                                              GHTool.ShowDoubleInShortString(PlayerModel.instance.upgradeDamage, true) + " " + LocalizationModel.GetLocalizedString("DPS");
        }
    }
        
    /// <summary>
    /// Only a press the player can afford upgrades. It first stops any running blink or improvement
    /// animation, then starts a fresh blink. A press without enough gold only plays the tap sound.
    /// UpdateImprovement runs in both cases.
    /// </summary>
    void OnButtonClick() {
        if (PlayerModel.instance.gold >= PlayerModel.instance.upgradeCost) {
            StopAllCoroutines();
            StartCoroutine(BlinkBackground(false));
            PlayerModel.instance.Upgrade();
            SetLevelText();
            FormatBuyButton();
            AudioController.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects, 1f);
        }
        else {
            AudioController.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        }
        UpdateImprovement();
    }

    /// <summary>
    /// The bar width grows linearly with progress toward the next improvement: 0 gives 10.3, 0.5
    /// gives 59.3, 1 gives 108.3, and the height stays fixed. At level 0 the bar keeps whatever
    /// size it already has.
    /// </summary>
    void UpdateImprovement() {
        if (PlayerModel.instance.level > 0) {
            float percent = PlayerModel.instance.GetPercentageTilNextImprovement();
            slicedSprite.dimensions = new Vector2(10.3f + 98f * percent, 7.637501f);
        }
    }

    void DisplayNameChangedHandler() {
        RefreshDisplayName();
    }

    void RefreshDisplayName() {
        nameText.text = AccountModel.instance.displayName;
    }

    /// <summary>
    /// Animates only for a total above 1, so a multiplier of 1 or less changes nothing on screen.
    /// Starting it stops any blink that is in progress.
    /// </summary>
    void ImprovementChangedHandler(double totalAmount) {
        if (totalAmount > 1) {
            StopAllCoroutines();
            StartCoroutine(ImprovementAnimation(totalAmount));
        }
    }

    void AvatarModelLoadedHandler() {
        UpdateNewIcon();
    }

    void AvatarUnlockedHandler(AvatarID unlockedAvatarID) {
        UpdateNewIcon();
    }

    void AvatarsSeenHandler(int numberOfAvatarsSeen) {
        UpdateNewIcon();
    }

    /// <summary>
    /// The three avatar handlers ignore their arguments and only re-ask the avatar model whether
    /// any avatar is new.
    /// </summary>
    void UpdateNewIcon() {
        newIcon.SetActive(AvatarModel.instance.HasNewAvatars());
    }

    /// <summary>
    /// Hides the improvement overlay, then fades the blink sprite from 0.7 alpha to 0 over 0.5
    /// seconds. The timer advances after each yield, so the first frame is drawn at full 0.7.
    /// </summary>
    IEnumerator BlinkBackground(bool isBlinkWhole = false) {
        Color whiteWithAlpha = new Color(1f, 1f, 1f, 0.7f);
        Color whiteNoAlpha = new Color(1f, 1f, 1f, 0f);
        improvementContainer.SetActive(false);
        blinkSprite.color = whiteWithAlpha;
        heroIcon.color = Color.white;
        yield return new WaitForEndOfFrame();
        float colorFadeTime = 0.5f;
        float timer = 0f;
        while (timer < colorFadeTime) {
            blinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer/colorFadeTime);
            yield return null;
            timer += Time.deltaTime;
        }
        blinkSprite.color = Color.clear;
    }

    /// <summary>
    /// Greys the icon, shows the multiplier text and grows the overlay from 0.7 to 1.5 scale over
    /// 0.5 seconds. The arrow drifts up 0.3 units over 1.5 seconds. After 0.75 seconds everything
    /// fades back over another 0.75 seconds, which matches the arrow's 1.5 seconds.
    /// </summary>
    IEnumerator ImprovementAnimation(double value) {
        // Earlier tweens are cancelled first, so a new improvement restarts the scale and arrow
        // motion instead of stacking on a running tween.
        LeanTween.cancel(improvementContainer);
        LeanTween.cancel(arrowSprite.gameObject);
        blinkSprite.color = Color.clear;
        heroIcon.color =  new Color(83/255f, 84/255f, 83/255f);
        arrowSprite.color = Color.white;
        improvementAmountText.color = new Color(43/255f, 184/255f, 243/255f);
        improvementDPSLabel.color = Color.white;
        // The spaces that the short-number formatter puts in are stripped, so the label reads as
        // one token after the "x".
        improvementAmountText.text = "x" + GHTool.ShowDoubleInShortString(value, true).Replace(" ", string.Empty);
        yield return new WaitForEndOfFrame();
        improvementContainer.SetActive(true);
        improvementContainer.transform.localScale = Vector3.one * 0.7f;
        LeanTween.scale(improvementContainer, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeInOutCubic);
        // Puts the arrow back at a height of 0.2 while keeping its depth, so each run starts from
        // the same point.
        arrowSprite.transform.localPosition = Vector3.up* 0.2f + Vector3.forward * arrowSprite.transform.localPosition.z;
        LeanTween.moveLocal(arrowSprite.gameObject, arrowSprite.transform.localPosition + Vector3.up * 0.3f, 1.5f);
        yield return new WaitForSeconds(0.75f);
        float colorFadeTime = 0.75f;
        float timer = 0f;
        while (timer < colorFadeTime) {
            heroIcon.color = Color.Lerp(new Color(83/255f, 84/255f, 83/255f), Color.white, timer/colorFadeTime);
            Color alphaColor = Color.Lerp(Color.white, Color.clear, timer/colorFadeTime);
            arrowSprite.color = alphaColor;
            improvementAmountText.color = Color.Lerp(new Color(43/255f, 184/255f, 243/255f), Color.clear, timer/colorFadeTime);
            improvementDPSLabel.color = alphaColor;
            yield return null;
            timer += Time.deltaTime;
        }
        heroIcon.color = Color.white;
        improvementContainer.SetActive(false);
    }

    /// <summary>
    /// Fonts are swapped before the texts are rebuilt, so the new strings render in the font for
    /// the new language. nameText is a Unity UI Text and does not get a font here.
    /// </summary>
    void LanguageChanged(Language l) {
        LocalizationModel.instance.SetFont(damageText);
        LocalizationModel.instance.SetFont(levelText);
        LocalizationModel.instance.SetFont(buttonCostText);
        LocalizationModel.instance.SetFont(buttonPromptText);
        LocalizationModel.instance.SetFont(improvementAmountText);
        LocalizationModel.instance.SetFont(improvementDPSLabel);
        SetLevelText();
        FormatBuyButton();
        RefreshDisplayName();
        RefreshDamageText(PlayerModel.instance.currentDamage);
    }


}
