using TMPro;

/// <summary>
/// Details of one shop item, with the name, stats and description the shop model wrote for it; Yes
/// buys it for its diamonds. Once the server confirms, the panel closes before the rewards are
/// given; without diamonds enough the funding panel opens over it.
/// </summary>
public class ShopItemInfoPanelScript : PanelScript
{
	public tk2dSprite itemIcon;
	public TextMeshPro statsText;

	private ShopItemInfo shopItemInfo;

	public void Init(ShopItemInfo shopItemInfo, tk2dSpriteCollectionData collection)
	{
		this.shopItemInfo = shopItemInfo;
		SetTitle(shopItemInfo.itemNameText);
		SetDescription(shopItemInfo.itemDescText);
		statsText.text = shopItemInfo.itemStatsText;
		if (collection != null && shopItemInfo.itemIconStringID != string.Empty)
		{
			itemIcon.SetSprite(collection, shopItemInfo.itemIconStringID);
		}
		SetYesButtonText("<sprite=\"textSprites\" index=0>" + shopItemInfo.cost);
		noButton.gameObject.SetActive(false);
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		ShopItemInfo item = shopItemInfo;
		Singleton<ShopModel>.instance.BuyItem(item.itemServerName, item.cost, delegate(System.Action giveRewards)
		{
			Singleton<AnalyticsModel>.instance.LogPurchaseItem(PurchaseType.BearShop, item.itemServerName, ResourceType.Diamond, item.cost, 1);
			DestroyPanel();
			giveRewards();
		});
	}
}
