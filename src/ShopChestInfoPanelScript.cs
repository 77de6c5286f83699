using System.Text;
using TMPro;

/// <summary>
/// Contents and price of one shop chest, from its ShopDisplayInfo row; Yes buys the chest the shop
/// list sells in that chest slot. Once the server confirms, the panel closes before the rewards are
/// given; without diamonds enough the funding panel opens over it.
/// </summary>
public class ShopChestInfoPanelScript : PanelScript
{
	public TextMeshPro contentText;
	public ShopChestScript chest;

	private int cost;
	private string itemServerName = string.Empty;

	public void Init(int chestIndex, int cost, ShopChestInfo shopChestInfo)
	{
		this.cost = cost;

		// The chest slot is the last digit of the chest's server name minus one.
		ShopItemInfo itemInfo = Singleton<ShopModel>.instance.shopItemInfoList.Find(info => info.shopItemID == ShopItemID.Chests
			&& info.itemServerName.EndsWith((chestIndex + 1).ToString()));
		if (itemInfo != null)
		{
			itemServerName = itemInfo.itemServerName;
		}
		chest.InitChest(itemServerName);

		SetTitle("SHOP_CHEST_" + shopChestInfo.chestType);
		SetDescription(GHTool.Format(LocalizationModel.GetLocalizedString("SHOP_CHEST_TOTAL_ITEMS"), shopChestInfo.totalItems));
		StringBuilder contents = new StringBuilder();
		for (int i = 0; i < shopChestInfo.topChestContentTypes.Count; i++)
		{
			contents.Append(shopChestInfo.topChestContentCounts[i]).Append(" ")
				.Append(LocalizationModel.GetLocalizedString("SHOP_CHEST_CONTENT_" + shopChestInfo.topChestContentTypes[i])).Append("\n");
		}
		contentText.text = contents.ToString().TrimEnd('\n');
		SetYesButtonText("<sprite=\"textSprites\" index=0>" + cost);
		noButton.gameObject.SetActive(false);
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		string item = itemServerName;
		int price = cost;
		Singleton<ShopModel>.instance.BuyItem(item, price, delegate(System.Action giveRewards)
		{
			Singleton<AnalyticsModel>.instance.LogPurchaseItem(PurchaseType.BearShop, item, ResourceType.Diamond, price, 1);
			DestroyPanel();
			giveRewards();
		});
	}
}
