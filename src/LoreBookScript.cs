using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lore book: one scroll list of stories with a row of buttons that scroll to them. Each
/// story item measures itself, records its offset on its button and adds its height to
/// totalHeightOfScrollList. The sword master's story comes first, then each helper's whose story
/// is unlocked, in unlock order.
/// </summary>
public class LoreBookScript : PanelScript
{
	public ScrollRect scrollRect;
	public LoreBookHelperButton selectedButton;
	/// <summary>
	/// Set while the book scrolls to a helper by itself, so the items passing by do not take the
	/// selection.
	/// </summary>
	public bool scrollToHelper;
	public float totalHeightOfScrollList;

	public GameObject storyItemPrefab;
	public GameObject helperButtonPrefab;
	public GameObject storyList;
	public GameObject buttonRow;
	public GameObject buttonBorder;

	private const float SCROLL_TIME = 0.3f;

	/// <summary>
	/// Builds the book and selects the helper of that ID (the sword master for any other).
	/// </summary>
	public void InitPanel(string selectedHelperId)
	{
		SetTitle("STORY");
		LoreBookItemScript.helpersLoaded = 0;
		totalHeightOfScrollList = 0;
		selectedButton = AddStory("SWORDMASTER", "STORY_SNIPPET", HelperID.None, 0, "SWORDMASTER");
		foreach (HelperInfo info in Singleton<HelperModel>.instance.GetAllHelperInfosSorted())
		{
			if (!Singleton<HelperModel>.instance.helperStoryUnlocked.Contains(info.ID))
				continue;
			LoreBookHelperButton button = AddStory("HELPERNAME_" + info.ID, "HELPERSTORY_" + info.ID, info.ID, info.evolvedLevel, string.Empty);
			if (GHTool.GetEnumString(info.ID) == selectedHelperId)
				selectedButton = button;
		}
		selectedButton.SetBorder();
	}

	private LoreBookHelperButton AddStory(string title, string story, HelperID helperID, int evolvedLevel, string buttonId)
	{
		LoreBookHelperButton button = Instantiate(helperButtonPrefab).GetComponent<LoreBookHelperButton>();
		button.transform.SetParent(buttonRow.transform, false);
		button.Initialize(this, helperID, buttonBorder, evolvedLevel, buttonId);
		button.helperButton.enabled = true;
		LoreBookItemScript item = Instantiate(storyItemPrefab).GetComponent<LoreBookItemScript>();
		item.transform.SetParent(storyList.transform, false);
		item.Init(title, story, helperID, button, this, evolvedLevel, buttonId);
		return button;
	}

	public void ScrollToHelper()
	{
		ScrollToStory(selectedButton.lengthBeforeThisItem);
	}

	/// <summary>
	/// Scrolls so the story that many units down the list comes to the top.
	/// </summary>
	public void ScrollToStory(float lengthBeforeStory)
	{
		float target = totalHeightOfScrollList > 0 ? Mathf.Clamp01(1f - lengthBeforeStory / totalHeightOfScrollList) : 1f;
		scrollToHelper = true;
		LeanTween.value(gameObject, value => scrollRect.verticalNormalizedPosition = value, scrollRect.verticalNormalizedPosition, target, SCROLL_TIME)
			.setOnComplete(() => scrollToHelper = false);
	}
}
