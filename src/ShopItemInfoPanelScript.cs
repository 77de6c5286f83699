/// <summary>
/// Details of one shop item, with the name and description the shop model wrote for it. Its icon
/// and buying belong to the shop job.
/// </summary>
public class ShopItemInfoPanelScript : PanelScript
{
	private ShopItemInfo shopItemInfo;
	private tk2dSpriteCollectionData collection;

	public void Init(ShopItemInfo shopItemInfo, tk2dSpriteCollectionData collection)
	{
		this.shopItemInfo = shopItemInfo;
		this.collection = collection;
		SetTitle(shopItemInfo.itemNameText);
		SetDescription(shopItemInfo.itemDescText);
	}
}
