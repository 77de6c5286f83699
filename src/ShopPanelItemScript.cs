/*
 * Shows one shop slot. InitItem binds a ShopItemInfo, picks the icon sprite collection and scale
 * by item type (or turns on the chest display for chests) and then applies the stock state. Awake
 * subscribes to ShopModel's per-slot refresh event and OnDestroy removes the subscription. Each
 * refresh for the same itemShopSlot replaces the bound info and either restores the slot or dims
 * it as sold out. Pressing the button opens the chest panel for chests and the item info panel for
 * everything else.
 */
using UnityEngine;
using TMPro;

public class ShopPanelItemScript : MonoBehaviour
{
    public string iconName;
    public tk2dSpriteCollectionData spriteCollection;
    private ShopPanelScript parentShopScript;
    private ShopItemInfo thisItemInfo;
    [Header("Main Objects")]
    public tk2dSprite itemIcon;
    public tk2dUIItem itemBuyButton;
    public TextMeshPro costText;
    [Header("Chest Objects")]
    public ShopChestScript chest;

    void Awake()
    {
        itemBuyButton.OnClick += OnButtonPressed;
        // ShopModel's singleton must exist before this Awake runs; the handler is removed in
        // OnDestroy, so a destroyed slot does not stay on the delegate.
        Singleton<ShopModel>.instance.ShopItemRefreshedDelegate += ItemRefreshedHandler;
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    private void OnDestroy()
    {
        Singleton<ShopModel>.instance.ShopItemRefreshedDelegate -= ItemRefreshedHandler;
    }

    private void UpdateLanguage(Language currLanguage)
    {
        Singleton<LocalizationModel>.instance.SetFont(costText, currLanguage);
    }

    /// <summary>
    /// A null itemInfo is logged and leaves the slot unchanged. The chest display is hidden first
    /// and shown only for chests, so a reused slot does not keep an earlier chest.
    /// </summary>
    public void InitItem(ShopItemInfo itemInfo, ShopPanelScript parentShopScript)
    {
        if (itemInfo == null)
        {
            Debug.LogError(itemInfo + " was null when creating for shop items");
            return;
        }
        this.thisItemInfo = itemInfo;
        this.parentShopScript = parentShopScript;
        costText.text = "<sprite=\"textSprites\" index=0>" + itemInfo.cost;
        Vector3 scale = Vector3.one;
        this.spriteCollection = parentShopScript.ShopCollection;

        chest.gameObject.SetActive(false);
        switch (itemInfo.shopItemID)
        {
            case ShopItemID.Chests:
                chest.gameObject.SetActive(true);
                chest.InitChest(itemInfo.itemServerName);
                costText.text = "<sprite=\"textSprites\" index=0>" + itemInfo.cost;
                spriteCollection = parentShopScript.ShopCollection;
                itemIcon.gameObject.SetActive(false);
                break;
            case ShopItemID.Egg:

                break;
            case ShopItemID.Equipment:
                scale = Vector3.one * 2.5f;
                spriteCollection = parentShopScript.EquipmentCollection;
                break;
            case ShopItemID.HelperWeapon:
                scale = Vector3.one * 2.0f;
                spriteCollection = parentShopScript.HUDCollection;
                break;
            case ShopItemID.HelperWeaponUpgrade:
                scale = Vector3.one * 2.0f;
                spriteCollection = parentShopScript.HUDCollection;
                break;
            case ShopItemID.Perk:

                break;
            case ShopItemID.Pet:
                scale = Vector3.one * 1.0f;
                spriteCollection = parentShopScript.PetCollection;
                break;
            case ShopItemID.Relics:
                break;
            case ShopItemID.SkillPoint:
                break;
            // A slot of type None hides its whole GameObject.
            case ShopItemID.None:
                gameObject.SetActive(false);
                break;
            default:
                break;
        }
        itemIcon.scale = scale;
        // Types whose itemIconStringID stays empty keep whatever sprite itemIcon already shows.
        if (spriteCollection != null && itemInfo.itemIconStringID != string.Empty)
        {
            itemIcon.SetSprite(spriteCollection, itemInfo.itemIconStringID);
        }
        // Applies the stock state right away, since the info passed in matches its own slot.
        ItemRefreshedHandler(thisItemInfo);
    }

    private void OnButtonPressed()
    {
        if (thisItemInfo.shopItemID == ShopItemID.Chests)
        {
            ChestButtonHandler();
        }
        else
        {
            StandardButtonHandler();
        }
    }

    private void StandardButtonHandler()
    {
        // Reads the model's current entry for this slot rather than the bound copy, and opens the
        // info panel only while itemsLeft is above 0.
        if (Singleton<ShopModel>.instance.shopItemInfoList.Count > thisItemInfo.itemShopSlot)
        {
            ShopItemInfo itemInfo = Singleton<ShopModel>.instance.shopItemInfoList[thisItemInfo.itemShopSlot];
            if (itemInfo.itemsLeft > 0)
            {
                Singleton<PanelModel>.instance.CreateShopItemInfoPanel(itemInfo, spriteCollection);
            }
        }
        else
        {
            Debug.LogError("A non existing shop item from server is being inited: " + name);
            return;
        }
    }

    private void ChestButtonHandler()
    {
        // The chest slot is the last character of the server name minus one, so a name ending in 2
        // gives slot 1; the name must end in a digit, or int.Parse throws.
        int chestSlot = int.Parse(""+thisItemInfo.itemServerName[thisItemInfo.itemServerName.Length-1]) - 1;
        ShopChestInfo chestInfo = Singleton<ShopModel>.instance.GetChestInfo(chestSlot);
        if (chestInfo != null)
        {
            Singleton<PanelModel>.instance.CreateShopChestInfoPanel(chestSlot, thisItemInfo.cost, chestInfo);

        }
        else
        {
            Debug.LogError("Shop chest info was null, please check shop model's shop chest info list");
        }

    }

    /// <summary>
    /// Handles ShopModel's broadcast. Before InitItem has bound any info it hides the slot; after
    /// that it reacts only to infos with the same itemShopSlot.
    /// </summary>
    private void ItemRefreshedHandler(ShopItemInfo itemInfo)
    {
        if (thisItemInfo == null)
        {
            gameObject.SetActive(false);
            return;
        }
        if (thisItemInfo.itemShopSlot == itemInfo.itemShopSlot)
        {
            thisItemInfo = itemInfo;
            if (thisItemInfo.itemsLeft > 0)
            {
                costText.text = "<sprite=\"textSprites\" index=0>" + thisItemInfo.cost;
                // Undoes a sold-out state, so a slot back in stock shows and sells again.
                chest.Dim(Color.white);
                itemIcon.color = Color.white;
                itemBuyButton.enabled = true;
            }
            else
            {
                // Sold-out slots are tinted a uniform gray of 90/255 per channel, and their button
                // is disabled.
                Color dimColor = new Color(90f/255f, 90f/255f, 90f/255f);
                if (itemInfo.shopItemID == ShopItemID.Chests)
                {
                    chest.Dim(dimColor);
                }
                else
                {
                    itemIcon.color = dimColor;
                }
                costText.text = LocalizationModel.GetLocalizedString("SOLD_OUT");
                itemBuyButton.enabled = false;
            }

        }
    }
}
