using UnityEngine;

/// <summary>
/// Merchandise offer: Yes opens the merchandise store, as the options panel's merch button does,
/// and closes; No closes. Its texts are set in Start, after PanelModel has set its blank ones.
/// </summary>
public class MerchPanelScript : PanelScript
{
	private void Start()
	{
		SetTitle("MERCH");
		SetDescription("MERCH_DESC");
	}

	protected override void YesButtonHandler()
	{
		base.YesButtonHandler();
		Application.OpenURL("https://store.example/collections/tap-titans");
		DestroyPanel();
	}

	protected override void NoButtonHandler()
	{
		base.NoButtonHandler();
		DestroyPanel();
	}
}
