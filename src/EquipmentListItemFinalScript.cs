/*
 * Adds a localized help header and help text to an equipment list item. Start fills both texts and
 * subscribes to language changes so they refresh; OnDestroy unsubscribes. The help button only
 * writes an error log.
 */
using UnityEngine;
using TMPro;

public class EquipmentListItemFinalScript : EquipmentListItemScript
{
    public tk2dUIItem helpButton;
    public TextMeshPro helpHeaderText;
    public TextMeshPro helpText;

    protected override void Start()
    {
        base.Start();

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateText;
        helpHeaderText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_HEADER");
        helpText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_DESC");
        helpButton.OnClick += HelpHandler;
    }

    void OnDestroy()
    {
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateText;
    }

    void HelpHandler()
    {
        Debug.LogError("Info Panel");
    }

    public override void SetItemActive(bool iShow)
    {
        base.SetItemActive(iShow);
        // The help text is visible only while the item itself is inactive.
        helpText.gameObject.SetActive(!iShow);
    }

    void UpdateText(Language iLanguage)
    {
        helpHeaderText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_HEADER");
        helpText.text = LocalizationModel.GetLocalizedString("AUTO_FEED_DESC");
    }
}
