/*
 * Shows one diamond pack in the shop and starts its purchase. Init stores the pack and sets its
 * sprite, then UpdateLanguage fills the title, price and description. The same refresh runs when
 * the language changes and when IAPModel finishes store initialization, so prices switch from USD
 * defaults to store prices. The buy button hands the pack to IAPModel.PurchaseIAP with
 * PurchaseType.Bank.
 */
using UnityEngine;
using TMPro;

public class IAPPanelSlotScript : MonoBehaviour
{
    public TextMeshPro titleText;
    public TextMeshPro descText1;
    public TextMeshPro descText2;
    public tk2dSprite iapImageSprite;
    public tk2dUIItem buyButton;
    public TextMeshPro priceText;

    private IAPItem iapItem;

    void Awake()
    {
        buyButton.OnClick += OnBuyButtonClick;

        // Needs the IAPModel and LocalizationModel singletons to exist; OnDestroy removes each
        // subscription, so a destroyed slot is not called again.
        Singleton<IAPModel>.instance.IAPInitializedDelegate += OnIAPInitialized;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
    }

    void OnDestroy()
    {
        buyButton.OnClick -= OnBuyButtonClick;

        Singleton<IAPModel>.instance.IAPInitializedDelegate -= OnIAPInitialized;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;
    }

    void Update()
    {

    }

	public void Init(IAPItem iapItem)
	{
		this.iapItem = iapItem;

        // The sprite name is the item's enum string, so the sprite collection needs one sprite per
        // item name.
        iapImageSprite.SetSprite(this.iapItem.GetEnumString());

        UpdateLanguage(LocalizationModel.currentLanguage);
	}

    private void OnBuyButtonClick()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap, AudioGroupEnum.SoundEffects, 1f);
        Singleton<IAPModel>.instance.PurchaseIAP(iapItem, PurchaseType.Bank, iapItem.GetEnumString());
    }

    private void OnIAPInitialized()
    {
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    public void UpdateLanguage(Language language)
    {
        Singleton<LocalizationModel>.instance.SetFont(titleText, language);
        Singleton<LocalizationModel>.instance.SetFont(descText1, language);
        Singleton<LocalizationModel>.instance.SetFont(descText2, language);
        Singleton<LocalizationModel>.instance.SetFont(priceText, language);

        titleText.text = IAPModel.GetDefaultIAPTitle(iapItem);
        priceText.text = Singleton<IAPModel>.instance.GetFormattedPrice(iapItem);
        
        string description = IAPModel.GetDefaultIAPDescription(iapItem);

        string adsText = LocalizationModel.GetLocalizedString("NO_ADS_FAIRY_ADS_OPTIONAL");

        // The two largest packs show the skippable-ads text, with the color tags passed as format
        // arguments.
        if (iapItem == IAPItem.diamonds5 || iapItem == IAPItem.diamonds6)
        {
            adsText = GHTool.Format(LocalizationModel.GetLocalizedString("NO_ADS_FAIRY_ADS_SKIPPABLE"), "<#9EEA00>", "</color>");
        }

        // Without a bonus, as for diamonds1 and the special packs, the ads line moves up into the
        // first text and the second is cleared.
        if (string.IsNullOrEmpty(description))
        {
            descText1.text = adsText;
            descText2.text = string.Empty;
        }
        else
        {
            descText1.text = GHTool.Format(LocalizationModel.GetLocalizedString("PERCENT_MORE_DIAMONDS"), description);
            descText2.text = adsText;
        }
    }
}
