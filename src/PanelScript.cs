using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Base of every dialog. It owns the title, the description and the Yes, No and close buttons.
/// Yes and No only run their delegates: a panel that should close on them closes itself (see
/// AlertPanelScript). The close buttons run closeButtonDelegate and then DestroyPanel.
/// </summary>
public class PanelScript : MonoBehaviour
{
	public TextMeshPro title;
	public TextMeshPro description;
	public tk2dUIItem yesButton;
	public tk2dUIItem noButton;
	public tk2dUIItem closeButton;
	public TextMeshPro yesButtonText;
	public TextMeshPro noButtonText;

	public Action<PanelScript> yesButtonDelegate;
	public Action<PanelScript> noButtonDelegate;
	public Action<PanelScript> closeButtonDelegate;

	/// <summary>
	/// The string IDs last given to the Set methods, localized again on every language change.
	/// </summary>
	private string titleID = string.Empty;
	private string descriptionID = string.Empty;
	private string yesButtonTextID = string.Empty;
	private string noButtonTextID = string.Empty;

	protected virtual void Awake()
	{
		if (yesButton != null) yesButton.OnClick += YesButtonHandler;
		if (noButton != null) noButton.OnClick += NoButtonHandler;
		if (closeButton != null) closeButton.OnClick += SmallCloseButtonHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
	}

	protected virtual void OnDestroy()
	{
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
	}

	/// <summary>
	/// Texts given through the Set methods follow the new language. A text whose ID is empty only
	/// gets the new font, so text a subclass wrote itself is left for its own UpdateLanguage.
	/// </summary>
	public virtual void UpdateLanguage(Language language)
	{
		Relocalize(title, titleID, language);
		Relocalize(description, descriptionID, language);
		Relocalize(yesButtonText, yesButtonTextID, language);
		Relocalize(noButtonText, noButtonTextID, language);
	}

	private static void Relocalize(TextMeshPro text, string stringID, Language language)
	{
		if (string.IsNullOrEmpty(stringID))
		{
			Singleton<LocalizationModel>.instance.SetFont(text, language);
		}
		else
		{
			Singleton<LocalizationModel>.instance.SetFontAndText(text, language, stringID);
		}
	}

	/// <summary>
	/// Each Set method takes a string ID (an unknown ID, such as text already localized, shows as
	/// it is); an empty string clears the text.
	/// </summary>
	public void SetTitle(string iTitle)
	{
		titleID = iTitle;
		Singleton<LocalizationModel>.instance.SetFontAndText(title, LocalizationModel.currentLanguage, iTitle);
	}

	public void SetDescription(string iDescription)
	{
		descriptionID = iDescription;
		Singleton<LocalizationModel>.instance.SetFontAndText(description, LocalizationModel.currentLanguage, iDescription);
	}

	public void SetYesButtonText(string iText)
	{
		yesButtonTextID = iText;
		Singleton<LocalizationModel>.instance.SetFontAndText(yesButtonText, LocalizationModel.currentLanguage, iText);
	}

	public void SetNoButtonText(string iText)
	{
		noButtonTextID = iText;
		Singleton<LocalizationModel>.instance.SetFontAndText(noButtonText, LocalizationModel.currentLanguage, iText);
	}

	/// <summary>
	/// Meant to fit the panel's frame to its text once the text is set. Nothing is measured yet:
	/// the panel keeps the size its template gives it.
	/// </summary>
	public void AutoResizePanel()
	{
	}

	protected virtual void YesButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		if (yesButtonDelegate != null)
		{
			yesButtonDelegate(this);
		}
	}

	protected virtual void NoButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		if (noButtonDelegate != null)
		{
			noButtonDelegate(this);
		}
	}

	/// <summary>
	/// The panel's own close button: plays the tap sound, then closes.
	/// </summary>
	public void SmallCloseButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		BigCloseButtonHandler();
	}

	/// <summary>
	/// Closes without a sound, for the large areas around a panel and for callers that have
	/// played their own sound.
	/// </summary>
	public void BigCloseButtonHandler()
	{
		if (closeButtonDelegate != null)
		{
			closeButtonDelegate(this);
		}
		DestroyPanel();
	}

	public virtual void DestroyPanel()
	{
		Destroy(gameObject);
	}
}
