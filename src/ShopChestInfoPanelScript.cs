using System;

/// <summary>
/// Contents and price of one shop chest. What it shows and buying it belong to the shop job.
/// </summary>
public class ShopChestInfoPanelScript : PanelScript
{
	private int chestIndex;
	private int cost;
	private ShopChestInfo shopChestInfo;

	public void Init(int chestIndex, int cost, ShopChestInfo shopChestInfo)
	{
		this.chestIndex = chestIndex;
		this.cost = cost;
		this.shopChestInfo = shopChestInfo;
		throw new NotImplementedException();
	}
}
