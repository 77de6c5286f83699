/*
 * This bank panel lists purchasable IAP items and shows the player's diamond count. The count
 * stays current through PlayerModel's diamond delegate from Awake until the panel is destroyed.
 * After creation, Init must be called: it stores the close callback, fills in the count and builds
 * one row for each non-special IAPItem.
 */
using UnityEngine;
using System;
using TMPro;

public class BankPanelScript : PanelScript
{
    public TextMeshPro diamondCountText;
    public GameObject bankIAPListItemPrefab;
    public GameObject bankListItemsContainer;

    private System.Action closeAction;

    protected override void Awake()
    {
        base.Awake();

        PlayerModel.instance.DiamondChangedDelegate += DiamondChangedHandler;
    }

    protected override void OnDestroy()
    {
        PlayerModel.instance.DiamondChangedDelegate -= DiamondChangedHandler;

        // The close callback runs whenever the panel is destroyed, however it was closed.
        if (closeAction != null)
        {
            closeAction();
        }

        base.OnDestroy();
    }

    public void Init(System.Action closeAction)
    {
        this.closeAction = closeAction;
        DiamondChangedHandler(PlayerModel.instance.Diamonds);

        InitIAPListItems();       
    }

    private void InitIAPListItems()
    {
        var itemCount = 0;

        var allItems = Enum.GetValues(typeof(IAPItem)) as IAPItem[];
        if (allItems != null)
        {
            for (int i = 0; i < allItems.Length; ++i)
            {
                if (!IAPModel.IsSpecialIAPItem(allItems[i]))
                {
                    AddIAPListItem(allItems[i], itemCount);
                    // The counter advances only for listed items, so skipped special items leave
                    // no gap.
                    ++itemCount;
                }
            }
        }
    }

    private void AddIAPListItem(IAPItem iapItem, int count)
    {        
        GameObject slotGO = Instantiate(bankIAPListItemPrefab);
        slotGO.transform.SetParent(bankListItemsContainer.transform, false);

        // Rows stack downward 1.7 units apart, so the third listed row, at count 2, sits at y
        // -3.4.
        slotGO.transform.localPosition = new Vector3 (0, count * -1.7f, -0.2f);

        IAPPanelSlotScript slotScript = slotGO.GetComponent<IAPPanelSlotScript>();
        slotScript.Init(iapItem);
    }

    protected void DiamondChangedHandler(int amount)
    {
        // The font is reapplied on each update so the text follows the current language.
        LocalizationModel.instance.SetFont(diamondCountText, LocalizationModel.currentLanguage);
        // The label is the amount, then the localized word, then sprite 0 from the "textSprites"
        // sheet.
        diamondCountText.text = amount + " "
                                + LocalizationModel.GetLocalizedString("DIAMONDS") + "<sprite=\"textSprites\" index=0>";
    }
}
