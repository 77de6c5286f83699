/*
 * Runs the options panel. Awake hooks a handler to each tk2d button. Start matches the mute icons,
 * sprites and labels to the current settings. Each handler changes a setting through
 * OptionsController or another singleton, plays the tap sound and redraws what it affects.
 * UpdateLanguage rebuilds every label from the live singleton values, so most handlers call it,
 * directly or through UpdateFairyButton and UpdateRoundingLevelsButton, instead of editing a
 * label. The scientific notation toggle only reruns SetScientificText.
 */
using System;
using TMPro;
using UnityEngine;

public class OptionsPanelScript : PanelScript
{
	/// <summary>
	/// base.Awake runs before any handler is attached. The evtaZo button is hooked to OnDown and
	/// OnUp rather than OnClick, so its press and its release are handled as separate events.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.soundButton.OnClick += this.SoundButtonPressed;
		this.musicButton.OnClick += this.MusicButtonPressed;
		this.notificationsButton.OnClick += this.NotificationsButtonPressed;
		this.supportButton.OnClick += this.SupportButtonPressed;
		this.bankButton.OnClick += this.BankButtonPressed;
		this.rateButton.OnClick += this.RateButtonPressed;
		this.storyButton.OnClick += this.StoryButtonPressed;
		this.fairyButton.OnClick += this.FairyButtonPressed;
		this.accountButton.OnClick += this.AccountButtonPressed;
		this.tutorialButton.OnClick += this.TutorialButtonPressed;
		this.languageButton.OnClick += this.LanguageButtonPressed;
		this.roundingLevelsButton.OnClick += this.RoundingLevelsButtonPressed;
		this.evtaZoButton.OnDown += this.EvtaZoButtonDown;
		this.evtaZoButton.OnUp += this.EvtaZoButtonUp;
		this.merchButton.OnClick += this.MerchButtonPressed;
		this.scientificNotationButton.OnClick += this.ShowScientificButtonPressed;
	}

	/// <summary>
	/// Runs after Awake has wired the buttons. Each mute icon is shown only while its level is
	/// exactly 0. UpdateFairyButton and UpdateRoundingLevelsButton each call UpdateLanguage as
	/// well, so labels are rebuilt more than once here. The final call still refreshes them when
	/// the fairy branch skips its own call.
	/// </summary>
	protected void Start()
	{
		this.soundMuteIcon.SetActive(Singleton<OptionsController>.instance.optionVolume == 0);
		this.musicMuteIcon.SetActive(Singleton<OptionsController>.instance.optionMusic == 0);
		this.UpdateFairyButton();
		this.UpdateRoundingLevelsButton();
		this.UpdateLanguage(LocalizationModel.currentLanguage);
	}

	/// <summary>
	/// The language argument is passed only to base and to SetFont. Every font is reapplied before
	/// any text is set. The strings come from the static GetLocalizedString, which is not given the
	/// argument, and each value part is read fresh from the singletons on every call.
	/// </summary>
	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);
		Singleton<LocalizationModel>.instance.SetFont(this.soundButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.musicButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.notificationsButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.supportButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.bankButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.rateButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.storyButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.fairyButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.accountButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.tutorialButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.languageButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.roundingLevelsButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.roundingLevelsButtonBuyText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.versionText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.supportCodeText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.merchButtonText, language);
		Singleton<LocalizationModel>.instance.SetFont(this.scientificNotationText, language);
		// Example: with optionVolume 2 the label becomes the localized SOUND, then ": ", then
		// MEDIUM in upper case, as produced by GetVolumeString.
		this.soundButtonText.text = LocalizationModel.GetLocalizedString("SOUND") + ": " + this.GetVolumeString(Singleton<OptionsController>.instance.optionVolume);
		this.musicButtonText.text = LocalizationModel.GetLocalizedString("MUSIC") + ": " + this.GetVolumeString(Singleton<OptionsController>.instance.optionMusic);
		this.notificationsButtonText.text = LocalizationModel.GetLocalizedString("NOTIFICATIONS") + ": " + this.GetOnOffString(Singleton<OptionsController>.instance.optionNotification);
		this.supportButtonText.text = LocalizationModel.GetLocalizedString("SUPPORT");
		this.bankButtonText.text = LocalizationModel.GetLocalizedString("BANK");
		this.rateButtonText.text = LocalizationModel.GetLocalizedString("RATE");
		this.storyButtonText.text = LocalizationModel.GetLocalizedString("STORY");
		// The fairy state shown here comes from FairyController, not from OptionsController, even
		// though the toggle goes through OptionsController.
		this.fairyButtonText.text = LocalizationModel.GetLocalizedString("FAIRY") + ": " + this.GetEnabledDisabledString(Singleton<FairyController>.instance.optionFairyVideoOn);
		this.accountButtonText.text = LocalizationModel.GetLocalizedString("ACCOUNT");
		this.tutorialButtonText.text = LocalizationModel.GetLocalizedString("TUTORIAL");
		this.languageButtonText.text = LocalizationModel.GetLocalizedString("LANGUAGE");
		this.roundingLevelsButtonText.text = LocalizationModel.GetLocalizedString("LEVEL_ROUNDING") + ": " + this.GetEnabledDisabledString(Singleton<OptionsController>.instance.roundUpgrades);
		// Only the BUY word is localized; the x10 amount is fixed text.
		this.roundingLevelsButtonBuyText.text = LocalizationModel.GetLocalizedString("BUY") + ": x10";
		// The version string itself is not localized; only its font changes with the language.
		this.versionText.text = "v" + GameModel.appVersion;
		this.supportCodeText.text = LocalizationModel.GetLocalizedString("SUPPORT_CODE") + ": " + Singleton<AccountModel>.instance.supportCode;
		this.merchButtonText.text = LocalizationModel.GetLocalizedString("MERCH");
		// The scientific notation label and its two sample texts are filled in separately, so the
		// toggle handler can refresh them without rebuilding everything else.
		this.SetScientificText();
	}

	private void SoundButtonPressed()
	{
		// ChangeSFXVolume returns the new level, which sets the mute icon. The label has to be
		// rebuilt because UpdateLanguage reads the level back from OptionsController.
		int volume = Singleton<OptionsController>.instance.ChangeSFXVolume();
		this.UpdateLanguage(LocalizationModel.currentLanguage);
		this.soundMuteIcon.SetActive(volume == 0);
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void MusicButtonPressed()
	{
		// Same order as the sound button, using the music level and musicMuteIcon.
		int volume = Singleton<OptionsController>.instance.ChangeGameMusicVolume();
		this.UpdateLanguage(LocalizationModel.currentLanguage);
		this.musicMuteIcon.SetActive(volume == 0);
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void NotificationsButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// The label is rebuilt after the toggle, so it shows the new optionNotification value.
		Singleton<OptionsController>.instance.ToggleLocalNotifications();
		this.UpdateLanguage(LocalizationModel.currentLanguage);
	}

	private void SupportButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateRequestSupportPanel();
	}

	private void BankButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// The callback given to CreateBankPanel reruns UpdateFairyButton. The fairy button's
		// visibility depends on IAPModel.IsPlayerCheap, which may read differently by the time the
		// callback runs.
		Singleton<PanelModel>.instance.CreateBankPanel(delegate
		{
			this.UpdateFairyButton();
		});
	}

	private void RateButtonPressed()
	{
		Singleton<PanelModel>.instance.CreateRateGamePanel();
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void StoryButtonPressed()
	{
		Singleton<PanelModel>.instance.CreateLoreBookPanel(string.Empty);
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void FairyButtonPressed()
	{
		// ToggleFairy goes through OptionsController, while UpdateFairyButton reads the result
		// from FairyController.optionFairyVideoOn.
		Singleton<OptionsController>.instance.ToggleFairy();
		this.UpdateFairyButton();
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void AccountButtonPressed()
	{
		Singleton<AccountModel>.instance.ShowAccountPanel(false);
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void TutorialButtonPressed()
	{
		Singleton<PanelModel>.instance.CreateTutorialPanel();
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void RoundingLevelsButtonPressed()
	{
		// UpdateRoundingLevelsButton swaps the sprite and also rebuilds the label, so nothing else
		// is needed after the toggle.
		Singleton<OptionsController>.instance.ToggleRoundUpgrades();
		this.UpdateRoundingLevelsButton();
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void LanguageButtonPressed()
	{
		// The new panel is told to mark the selected language right after creation.
		LanguageSelectPanelScript languageSelectPanelScript = Singleton<PanelModel>.instance.CreateLanguageSelectPanel();
		languageSelectPanelScript.UpdateSelectedLanguageUI();
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
	}

	private void ShowScientificButtonPressed()
	{
		// Only SetScientificText is rerun, because no other label reads showScientific.
		Singleton<OptionsController>.instance.ToggleScientific();
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		this.SetScientificText();
	}

	/// <summary>
	/// Both samples always show the same number and differ only in which suffix is highlighted.
	/// When enabled, the e15 suffix gets the accent colour tag and the whole aa sample is greyed;
	/// when disabled, the roles swap.
	/// </summary>
	private void SetScientificText()
	{
		if (Singleton<OptionsController>.instance.showScientific)
		{
			this.scientificNotationText.text = LocalizationModel.GetLocalizedString("OPTIONS_SCIENTIFIC_NOTATION") + ": " + LocalizationModel.GetLocalizedString("ENABLED");
			this.scientificNotationTexte15.text = "1.2<#ffdb0a>e15</color>";
			this.scientificNotationTextaa.text = "<#565656>1.2aa</color>";
		}
		else
		{
			this.scientificNotationText.text = LocalizationModel.GetLocalizedString("OPTIONS_SCIENTIFIC_NOTATION") + ": " + LocalizationModel.GetLocalizedString("DISABLED");
			this.scientificNotationTexte15.text = "<#565656>1.2e15</color>";
			this.scientificNotationTextaa.text = "1.2<#ffdb0a>aa</color>";
		}
	}

	private void MerchButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// Opens a fixed external address with Application.OpenURL after the tap sound.
		Application.OpenURL("https://store.example/collections/tap-titans");
	}

	private void EvtaZoButtonDown()
	{
		// While evtaZoButtonAlreadyPressed is set, a new press neither plays the tap sound nor
		// schedules another delayed call.
		if (this.evtaZoButtonAlreadyPressed)
		{
			return;
		}
		this.evtaZoButtonClicking = true;
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// The delayed call runs after evtaZoButtonWaitTime seconds (3 by default) whatever
		// happens to the button. It is the flag cleared on release that stops it from going on, so
		// a press counts only if it is held for the full wait.
		base.Invoke("EvtaZoButtonAction", this.evtaZoButtonWaitTime);
	}

	private void EvtaZoButtonUp()
	{
		// Clearing the flag on release is what makes a pending EvtaZoButtonAction return early.
		// The pending Invoke itself is not cancelled.
		this.evtaZoButtonClicking = false;
	}

	private void EvtaZoButtonAction()
	{
		if (!this.evtaZoButtonClicking)
		{
			return;
		}
		if (this.evtaZoButtonAlreadyPressed)
		{
			return;
		}
	}

	/// <summary>
	/// Maps 0 to OFF, 1 to LOW and 2 to MEDIUM. Any other value, including 3 or a negative number,
	/// falls through to HIGH. Example: 5 gives HIGH. Each result is upper-cased.
	/// </summary>
	public string GetVolumeString(int volume)
	{
		if (volume == 0)
		{
			return LocalizationModel.GetLocalizedString("OFF").ToUpper();
		}
		if (volume == 1)
		{
			return LocalizationModel.GetLocalizedString("LOW").ToUpper();
		}
		if (volume == 2)
		{
			return LocalizationModel.GetLocalizedString("MEDIUM").ToUpper();
		}
		return LocalizationModel.GetLocalizedString("HIGH").ToUpper();
	}

	/// <summary>
	/// Upper-cases its result, while GetEnabledDisabledString does not.
	/// </summary>
	public string GetOnOffString(bool isOn)
	{
		if (isOn)
		{
			return LocalizationModel.GetLocalizedString("ON").ToUpper();
		}
		return LocalizationModel.GetLocalizedString("OFF").ToUpper();
	}

	public string GetEnabledDisabledString(bool isEnabled)
	{
		if (isEnabled)
		{
			return LocalizationModel.GetLocalizedString("ENABLED");
		}
		return LocalizationModel.GetLocalizedString("DISABLED");
	}

	/// <summary>
	/// Picks the sprite from the current roundUpgrades value and then rebuilds all labels, so the
	/// sprite and the text always change together.
	/// </summary>
	private void UpdateRoundingLevelsButton()
	{
		if (Singleton<OptionsController>.instance.roundUpgrades)
		{
			this.roundingLevelsButtonSprite.SetSprite("optionsRoundingLevelsEnabled");
		}
		else
		{
			this.roundingLevelsButtonSprite.SetSprite("optionsRoundingLevelsDisabled");
		}
		this.UpdateLanguage(LocalizationModel.currentLanguage);
	}

	/// <summary>
	/// Sets both the visibility and the look of the fairy button.
	/// </summary>
	private void UpdateFairyButton()
	{
		// When IsPlayerCheap is true, the sprite and the text are hidden and UpdateLanguage is not
		// called from here. The label text is still set by the other UpdateLanguage calls.
		if (Singleton<IAPModel>.instance.IsPlayerCheap())
		{
			this.fairyButtonSprite.gameObject.SetActive(false);
			this.fairyButtonText.gameObject.SetActive(false);
		}
		else
		{
			this.fairyButtonSprite.gameObject.SetActive(true);
			this.fairyButtonText.gameObject.SetActive(true);
			// The sprite name follows optionFairyVideoOn, and the label is rebuilt right after so
			// that it matches.
			if (Singleton<FairyController>.instance.optionFairyVideoOn)
			{
				this.fairyButtonSprite.SetSprite("optionsFairyEnabled");
			}
			else
			{
				this.fairyButtonSprite.SetSprite("optionsFairyDisabled");
			}
			this.UpdateLanguage(LocalizationModel.currentLanguage);
		}
	}

	public tk2dUIItem soundButton;

	public tk2dUIItem musicButton;

	public tk2dUIItem notificationsButton;

	public tk2dUIItem supportButton;

	public tk2dUIItem bankButton;

	public tk2dUIItem rateButton;

	public tk2dUIItem storyButton;

	public tk2dUIItem fairyButton;

	public tk2dUIItem accountButton;

	public tk2dUIItem tutorialButton;

	public tk2dUIItem languageButton;

	public tk2dUIItem roundingLevelsButton;

	public tk2dUIItem evtaZoButton;

	public tk2dUIItem merchButton;

	public tk2dUIItem scientificNotationButton;

	public TextMeshPro soundButtonText;

	public TextMeshPro musicButtonText;

	public TextMeshPro notificationsButtonText;

	public TextMeshPro supportButtonText;

	public TextMeshPro bankButtonText;

	public TextMeshPro rateButtonText;

	public TextMeshPro storyButtonText;

	public TextMeshPro fairyButtonText;

	public TextMeshPro accountButtonText;

	public TextMeshPro tutorialButtonText;

	public TextMeshPro languageButtonText;

	public TextMeshPro roundingLevelsButtonText;

	public TextMeshPro roundingLevelsButtonBuyText;

	public TextMeshPro versionText;

	public TextMeshPro supportCodeText;

	public TextMeshPro merchButtonText;

	public TextMeshPro scientificNotationText;

	/// <summary>
	/// Sample of the e15 format; its highlighting is set by SetScientificText.
	/// </summary>
	public TextMeshPro scientificNotationTexte15;

	/// <summary>
	/// Sample of the aa format; it is greyed or highlighted opposite to the e15 sample.
	/// </summary>
	public TextMeshPro scientificNotationTextaa;

	/// <summary>
	/// Switched between the enabled and disabled fairy sprites by UpdateFairyButton.
	/// </summary>
	public tk2dSprite fairyButtonSprite;

	/// <summary>
	/// Switched between the enabled and disabled rounding sprites by UpdateRoundingLevelsButton.
	/// </summary>
	public tk2dSprite roundingLevelsButtonSprite;

	/// <summary>
	/// Shown only while the sound effects level is 0; set in Start and in SoundButtonPressed.
	/// </summary>
	public GameObject soundMuteIcon;

	/// <summary>
	/// Shown only while the music level is 0; set in Start and in MusicButtonPressed.
	/// </summary>
	public GameObject musicMuteIcon;

	private bool evtaZoButtonAlreadyPressed;

	private bool evtaZoButtonClicking;

	private float evtaZoButtonWaitTime = 3f;
}
