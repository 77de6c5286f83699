/*
 * Keeps a TextMeshPro or UI Text showing the localized string for stringID, taking either from
 * this GameObject when not assigned. Start applies the current language. Only the TextMeshPro case
 * subscribes to LanguageChangedDelegate, so a component with only UI Text refreshes at Start or
 * through SetStringID.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour 
{
    public TextMeshPro targetText;
    public Text uiText;
    public string stringID;

    void Awake()
    {
        if (targetText == null)
        {
            targetText = GetComponent<TextMeshPro>();
        }

        if (uiText == null)
        {
            uiText = GetComponent<Text>();
        }

        if (targetText != null)
        {
            Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
        }
    }

    void OnDestroy()
    {
        // Removing a handler that was never added leaves a delegate unchanged, so this runs
        // whether or not Awake subscribed.
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
    }

    void Start()
    {
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    private void UpdateLanguage(Language language)
    {
        // An unknown ID is shown as the raw ID; the font is set only for TextMeshPro.
        System.Text.StringBuilder tempBuilder = new System.Text.StringBuilder(LocalizationModel.GetLocalizedString(stringID));
        if (targetText != null)
        {
            Singleton<LocalizationModel>.instance.SetFont(targetText, language);
            targetText.text = tempBuilder.ToString();
        }

        if (uiText != null)
        {
            uiText.text = tempBuilder.ToString();
        }
    }

    //This function is for when we wanna set new IDs at run-time
    public void SetStringID(string s, bool needToUpdateLanguage = false)
    {
        stringID = s;
        // Without the flag, the new ID appears only at the next language change.
        if (needToUpdateLanguage)
        {
            UpdateLanguage(LocalizationModel.currentLanguage);
        }
    }
}
