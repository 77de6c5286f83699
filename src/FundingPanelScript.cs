using System;

/// <summary>
/// Shown when the player lacks the diamonds for a purchase. The offer it makes belongs to the bank
/// job.
/// </summary>
public class FundingPanelScript : PanelScript
{
	private int amountNeeded;
	private PurchaseType purchaseType;
	private string itemName;

	public void Initialize(int amountNeeded, PurchaseType purchaseType, string itemName)
	{
		this.amountNeeded = amountNeeded;
		this.purchaseType = purchaseType;
		this.itemName = itemName;
		throw new NotImplementedException();
	}
}
