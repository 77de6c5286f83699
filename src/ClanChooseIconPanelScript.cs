/*
 * Fills a scrolling list with one ClanChooseIconListItem per clan icon, marks the current icon,
 * and closes once any icon is tapped. Start only wires the close buttons and the canvas camera, so
 * the opener must call Init to build the list.
 */
using UnityEngine;
using System;

public class ClanChooseIconPanelScript : PanelScript {

	public GameObject listItemPrefab;
	public RectTransform scrollListContent;
	public Canvas scrollListCanvas;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;

	void Start () {
		bigButtonTop.OnClick += BigCloseButtonHandler;
		bigButtonBottom.OnClick += BigCloseButtonHandler;
		scrollListCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
	}
	
	protected override void Awake() {
		base.Awake();
	}

	public void Init (ClanIconID currentSelectedIconID, Action<ClanIconID> clanIconClickedAction) {
		SpawnListItems(currentSelectedIconID, clanIconClickedAction);
	}

	public virtual void SpawnListItems(ClanIconID currentSelectedIconID, Action<ClanIconID> clanIconClickedAction) {
		var icons = (ClanIconID[]) Enum.GetValues(typeof(ClanIconID));

		//We skip over the None type
		for (int i = 1; i < icons.Length; ++i) {
			var newListItem = Instantiate(listItemPrefab);
			// Passing false keeps the prefab's local layout values under the content, and z is
			// then forced to 0.
			newListItem.transform.SetParent(scrollListContent, false);
			var localPosition = newListItem.transform.localPosition;
			localPosition.z = 0f;
			newListItem.transform.localPosition = localPosition;

			var iconID = icons[i];
			var listItem = newListItem.GetComponent<ClanChooseIconListItem>();
			listItem.Initialize(iconID, clanIconClickedAction, iconID == currentSelectedIconID);
			// Added after Initialize, so the item's selection callback runs before the panel
			// closes.
			listItem.iconButton.OnClick += SmallCloseButtonHandler; 
		}
	}
}
