/*
 * A drop-down menu built from TextMeshPro labels and tk2d UI items. The list is seeded from the
 * inspector in Awake. UpdateList keeps one cloned row per entry: it stacks the rows below the
 * menu, labels them, and refreshes the selected text and fonts. Pressing the drop-down button
 * toggles the rows on and off. Picking a row collapses the list and assigns Index, which clamps
 * the value and routes through SetSelectedItem. SetSelectedItem updates the label, raises
 * OnSelectedItemChange and optionally sends a message to the button's target.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;

[AddComponentMenu("Text Mesh Pro Drop Down Menu")]
public class TextMeshProDropDownMenu : MonoBehaviour 
{
	public event Action OnSelectedItemChange;

	public tk2dUIItem dropDownButton;
	public TextMeshPro selectedTextMesh;

	public float height;

	public TextMeshProDropDownItem dropDownItemTemplate;

	// specify these in the inspector
	[SerializeField]
	private string[] startingItemList;
	[SerializeField]
	private int startingIndex = 0;

	private List<string> itemList = new List<string>();
	public List<string> ItemList
	{ 
		get
		{
			return itemList;
		}

		set
		{
			itemList = value;
		}
	}

	private int index = 0;
	public int Index
	{
		get
		{
			return index;
		}
		set
		{ 
			// An empty list gives Count-1 = -1; SetSelectedItem then resets the index to 0 and
			// clears the label.
			index = Mathf.Clamp(value, 0, ItemList.Count-1);
			SetSelectedItem();
		}
	}

	public string SelectedItem
	{
		get
		{
			// Guards the index against ItemList being replaced by a shorter list after the index
			// was set.
			if ((index >= 0) && (index < itemList.Count))
			{
				return itemList[index];
			}

			return string.Empty;
		}
	}

	public string SendMessageOnSelectedItemChangeMethodName = string.Empty;
	/// <summary>
	/// Passes straight through to the drop-down button's sendMessageTarget, so it reads null
	/// whenever no button is assigned.
	/// </summary>
	public GameObject SendMessageTarget
	{
		get
		{
			if (dropDownButton != null)
			{
				return dropDownButton.sendMessageTarget;
			}

			return null;
		}

		set
		{
			if ((dropDownButton != null) && (dropDownButton.sendMessageTarget != value))
			{
				dropDownButton.sendMessageTarget = value;
			}
		}
	}

	[SerializeField]
	[HideInInspector]
	private tk2dUILayout menuLayoutItem;
	public tk2dUILayout MenuLayoutItem
	{
		get { return menuLayoutItem; }
		set { menuLayoutItem = value; }
	}
	[HideInInspector]
	[SerializeField]
	private tk2dUILayout templateLayoutItem;
	public tk2dUILayout TemplateLayoutItem
	{
		get { return templateLayoutItem; }
		set { templateLayoutItem = value; }
	}

	void Awake()
	{
		foreach (string item in startingItemList)
		{
			itemList.Add(item);
		}

		// Assigned without clamping; the SetSelectedItem call inside UpdateList resets an
		// out-of-range value to 0.
		index = startingIndex;
		// The template is hidden before UpdateList clones it, so every clone starts inactive and
		// the menu opens collapsed.
		dropDownItemTemplate.gameObject.SetActive(false);
		UpdateList();
	}

	void OnEnable()
	{
		dropDownButton.OnDown += ExpandButtonPressed;
	}

	void OnDisable()
	{
		dropDownButton.OnDown -= ExpandButtonPressed;
	}

	private List<TextMeshProDropDownItem> dropDownItems = new List<TextMeshProDropDownItem>();
	/// <summary>
	/// Rows are only hidden, never destroyed, when the list shrinks, so later growth reuses them
	/// before cloning new ones.
	/// </summary>
	public void UpdateList()
	{
		if (dropDownItems.Count > ItemList.Count)
		{
			for (int i = ItemList.Count; i < dropDownItems.Count; ++i)
			{
				dropDownItems[i].gameObject.SetActive(false);
			}
		}

		while (dropDownItems.Count < ItemList.Count)
		{
			dropDownItems.Add(CreateAnotherDropDownItem());
		}

		for (int i = 0; i < ItemList.Count; i++)
		{
			TextMeshProDropDownItem dropDownItem = dropDownItems[i];

			Vector3 dropDownItemPosition = dropDownItem.transform.localPosition;

			if ((menuLayoutItem != null) && (templateLayoutItem != null))
			{
				// With layouts, each row sits one template height below the previous one, starting
				// at the menu's bottom edge. Example: bMin.y = -1 with a template 0.5 tall puts
				// row 2 at -2.
				dropDownItemPosition.y = menuLayoutItem.bMin.y - (i * (templateLayoutItem.bMax.y - templateLayoutItem.bMin.y));
			}
			else
			{
				// Without layouts the rows fall back to fixed heights. Example: height 1 and row
				// height 0.5 put row 2 at -1 - 1 = -2.
				dropDownItemPosition.y = -height - (i * dropDownItem.height);
			}
			dropDownItem.transform.localPosition = dropDownItemPosition;

			if (dropDownItem.textMeshProLabel != null)
			{
				dropDownItem.LabelText = itemList[i];
			}

			dropDownItem.Index = i;
		}


		// Raises the change notifications even when the selection did not move, because it runs on
		// every list rebuild.
		SetSelectedItem();
		UpdateFonts();
	}

	public void SetSelectedItem()
	{
		// Out-of-range indexes fall back to the first item rather than being clamped to the last.
		if (index < 0 || index >= ItemList.Count) {
			index = 0;
		}
		if ((index >= 0) && (index < ItemList.Count))
		{
			selectedTextMesh.text = ItemList[index];
		}
		else
		{
			selectedTextMesh.text =  string.Empty;
		}

		if (OnSelectedItemChange != null)
		{
			OnSelectedItemChange();
		}

		if ((SendMessageTarget != null) && (SendMessageOnSelectedItemChangeMethodName.Length > 0))
		{
			// RequireReceiver makes Unity log an error when the target has no method of that name.
			SendMessageTarget.SendMessage(SendMessageOnSelectedItemChangeMethodName, this, SendMessageOptions.RequireReceiver);
		}
	}

	private TextMeshProDropDownItem CreateAnotherDropDownItem()
	{
		GameObject dropDownItem = GameObject.Instantiate(dropDownItemTemplate.gameObject);
		dropDownItem.name = "DropDownItem";
		// Parenting to the menu and copying the template's local transform keeps clones in the
		// template's local frame; UpdateList then overwrites only y.
		dropDownItem.transform.parent = transform;
		dropDownItem.transform.localPosition = dropDownItemTemplate.transform.localPosition;
		dropDownItem.transform.localRotation = dropDownItemTemplate.transform.localRotation;
		dropDownItem.transform.localScale = dropDownItemTemplate.transform.localScale;

		TextMeshProDropDownItem tmpDropDownItemClass = dropDownItem.GetComponent<TextMeshProDropDownItem>();
		// These subscriptions are removed again in OnDestroy, which walks the same dropDownItems
		// list.
		tmpDropDownItemClass.OnItemSelected += ItemSelected;

		tk2dUIUpDownHoverButton upDownHoverButton = dropDownItem.GetComponent<tk2dUIUpDownHoverButton>();
		tmpDropDownItemClass.upDownHoverBtn = upDownHoverButton;
		upDownHoverButton.OnToggleOver += DropDownItemHoverBtnToggle;

		return tmpDropDownItemClass;
	}

	private void ItemSelected(tk2dUIDropDownItem item)
	{
		// Collapses before assigning Index, so the rows are already hidden when the change
		// notifications fire.
		if (isExpanded)
		{
			CollapseList();
		}

		Index = item.Index;
	}

	private bool isExpanded = false;
	private void ExpandButtonPressed()
	{
		if (isExpanded)
		{
			CollapseList();
		}
		else
		{
			ExpandList();
		}
	}

	private void ExpandList()
	{
		isExpanded = true;

		// Rows beyond the item count stay hidden, because spare rows are kept after the list
		// shrinks.
		int numItem = Mathf.Min(ItemList.Count, dropDownItems.Count);
		for (int i = 0; i < numItem; i++)
		{
			dropDownItems[i].gameObject.SetActive(true);
		}
		
		// An empty list opens with no row to highlight.
		if (index >= numItem)
			return;
		tk2dUIDropDownItem currentItem = dropDownItems[index];
		if (currentItem.upDownHoverBtn != null)
		{
			// Highlights the current selection; the toggle handler below then clears the highlight
			// from every other row.
			currentItem.upDownHoverBtn.IsOver = true;
		}
	}

	private void CollapseList()
	{
		isExpanded = false;
		foreach (tk2dUIDropDownItem dropDownItem in dropDownItems)
		{
			// Hides every row, including spare rows beyond the item count.
			dropDownItem.gameObject.SetActive(false);
		}
	}

	private void DropDownItemHoverBtnToggle(tk2dUIUpDownHoverButton upDownHoverButton)
	{
		// Only the row that becomes hovered acts, turning off all other highlights so at most one
		// row shows hover at a time.
		if (upDownHoverButton.IsOver)
		{
			foreach (tk2dUIDropDownItem item in dropDownItems)
			{
				if ((item.upDownHoverBtn != upDownHoverButton) && (item.upDownHoverBtn != null))
				{
					item.upDownHoverBtn.IsOver = false;
				}
			}
		}
	}

	void OnDestroy()
	{
		foreach (tk2dUIDropDownItem item in dropDownItems)
		{
			item.OnItemSelected -= ItemSelected;
			if (item.upDownHoverBtn != null)
			{
				item.upDownHoverBtn.OnToggleOver -= DropDownItemHoverBtnToggle;
			}
		}
	}

    public void UpdateFonts()
    {
        Language currentLanguage = LocalizationModel.currentLanguage;

        if (selectedTextMesh != null)
        {
            Singleton<LocalizationModel>.instance.SetFont(selectedTextMesh, currentLanguage);
        }

        // Applies the font to every row, hidden spare rows included, so reused rows already match
        // the current language.
        foreach (TextMeshProDropDownItem item in dropDownItems)
        {
            Singleton<LocalizationModel>.instance.SetFont(item.textMeshProLabel, currentLanguage);
        }
    }
}
