/*
 * Shows a prestige row whose button is gold with a prestige prompt when PrestigeModel allows a
 * prestige. Otherwise it is grey and names the unlock level from ServerVarsModel. The button is
 * reformatted on game load, on every level change and on language change. Releasing it opens the
 * prestige panel when a prestige is allowed, or plays the unavailable sound when it is not.
 */
using TMPro;
using UnityEngine;

public class PrestigeListItem : MonoBehaviour
{
    public TextMeshPro nameText;
    public TextMeshPro buttonPromptText;
    public tk2dSprite buttonSprite;
    public tk2dUIItem listItemButton;
    public tk2dUIItem buyButton;

    void Awake()
    {
        Singleton<GameController>.instance.GameLoadedDelegate += FormatBuyButton;
        Singleton<PlayerModel>.instance.LevelChangedDelegate += FormatBuyButton;
        buyButton.OnRelease += OnButtonClick;

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
	}

    void Start()
    {
        LanguageChanged(LocalizationModel.currentLanguage);
    }

    void OnDestroy()
    {
        Singleton<GameController>.instance.GameLoadedDelegate -= FormatBuyButton;
        Singleton<PlayerModel>.instance.LevelChangedDelegate -= FormatBuyButton;
        buyButton.OnRelease -= OnButtonClick;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    private void LanguageChanged(Language l)
    {
        Singleton<LocalizationModel>.instance.SetFont(nameText);
        Singleton<LocalizationModel>.instance.SetFont(buttonPromptText);

        FormatBuyButton();
    }

    /// <summary>
    /// Takes an int parameter only so it can subscribe to LevelChangedDelegate. The level is
    /// ignored because CanPrestige is asked again.
    /// </summary>
    private void FormatBuyButton(int lvl)
    {
        FormatBuyButton();
    }

    private void FormatBuyButton()
    {
        if (Singleton<PrestigeModel>.instance.CanPrestige())
        {
            buttonPromptText.text = LocalizationModel.GetLocalizedString("PRESTIGE");
            buttonSprite.SetSprite("goldButtonBig");
        }
        else
        {
            buttonPromptText.text = GHTool.Format(LocalizationModel.GetLocalizedString("UNLOCK_AT_LVL"), ServerVarsModel.prestigeLevelReq);
            buttonSprite.SetSprite("grayButtonBig");
        }
    }

    private void OnButtonClick()
    {
        if (Singleton<PrestigeModel>.instance.CanPrestige())
        {
            Singleton<PanelModel>.instance.CreatePrestigePanel();
            // Reformats right after opening the panel so the button matches CanPrestige as it now
            // stands.
            FormatBuyButton();
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
        }
        else
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.Unavailable, AudioGroupEnum.SoundEffects, 1.0f);
        }
    }
}
