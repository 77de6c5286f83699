/// <summary>
/// Shown when the player lacks the diamonds for a purchase: it tells how many are missing and
/// offers the cheapest diamond pack that covers them; Yes buys that pack from the store (the
/// purchase keeps the purchase type and item it was for), No closes.
/// </summary>
public class FundingPanelScript : PanelScript
{
	private PurchaseType purchaseType;
	private string itemName;
	private IAPItem iapItem;

	public void Initialize(int amountNeeded, PurchaseType purchaseType, string itemName)
	{
		this.purchaseType = purchaseType;
		this.itemName = itemName;
		iapItem = Singleton<IAPModel>.instance.GetCheapDiamondPack(amountNeeded);

		SetTitle("NOT_ENOUGH_DIAMONDS");
		SetDescription(GHTool.Format(LocalizationModel.GetLocalizedString("NOT_ENOUGH_DIAMONDS_DESC"), amountNeeded, IAPModel.GetDefaultIAPTitle(iapItem)));
		SetYesButtonText(Singleton<IAPModel>.instance.GetFormattedPrice(iapItem));
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		Singleton<IAPModel>.instance.PurchaseIAP(iapItem, purchaseType, itemName);
		DestroyPanel();
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		DestroyPanel();
	}
}
