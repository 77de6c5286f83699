using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop: one slot for each entry of the shop model's list, made when the list is there. A list
/// that needs a sync is fetched first; a list the server sends later (a new day) rebuilds the
/// slots. Its items read their icons from the sprite collections here. Its perks button opens the
/// perks panel.
/// </summary>
public class ShopPanelScript : PanelScript
{
	public tk2dSpriteCollectionData ShopCollection;
	public tk2dSpriteCollectionData EquipmentCollection;
	public tk2dSpriteCollectionData HUDCollection;
	public tk2dSpriteCollectionData PetCollection;
	public GameObject shopItemPrefab;
	public GameObject shopItemsContainer;
	public tk2dUIItem perksButton;

	private List<ShopPanelItemScript> shopItems = new List<ShopPanelItemScript>();

	protected override void Awake()
	{
		base.Awake();
		Singleton<ShopModel>.instance.ShopNewItemsDelegate += ShowItems;
		perksButton.OnClick += delegate
		{
			GameObject panel = Singleton<PanelModel>.instance.CreatePanel(Resources.Load("Prefabs/PerkPanelPrefab") as GameObject, Vector2.zero, "PERKS");
			panel.GetComponent<PerkPanelScript>().Init();
		};
	}

	protected override void OnDestroy()
	{
		Singleton<ShopModel>.instance.ShopNewItemsDelegate -= ShowItems;
		base.OnDestroy();
	}

	public void Init()
	{
		SetTitle("SHOP");
		if (!Singleton<ShopModel>.instance.NeedToSync())
		{
			ShowItems();
			return;
		}
		// The slots are made by ShowItems when the new list arrives.
		int blockID = ScreenBlocker.Add();
		Singleton<ShopModel>.instance.Refresh(delegate(bool success)
		{
			ScreenBlocker.Remove(blockID);
			if (!success && this != null)
			{
				Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
				DestroyPanel();
			}
		});
	}

	/// <summary>
	/// Three slots a row, in list order, so slot i shows shopItemInfoList[i].
	/// </summary>
	private void ShowItems()
	{
		for (int i = 0; i < shopItems.Count; i++)
		{
			Destroy(shopItems[i].gameObject);
		}
		shopItems.Clear();

		List<ShopItemInfo> itemInfos = Singleton<ShopModel>.instance.shopItemInfoList;
		for (int i = 0; i < itemInfos.Count; i++)
		{
			GameObject itemGO = Instantiate(shopItemPrefab);
			itemGO.name = "shopItem" + i;
			itemGO.transform.SetParent(shopItemsContainer.transform, false);
			itemGO.transform.localPosition = new Vector3((i % 3 - 1) * 1.8f, (i / 3) * -2.4f, -0.2f);
			ShopPanelItemScript itemScript = itemGO.GetComponent<ShopPanelItemScript>();
			itemScript.InitItem(itemInfos[i], this);
			shopItems.Add(itemScript);
		}
	}
}
