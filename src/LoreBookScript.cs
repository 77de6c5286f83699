using System;
using UnityEngine.UI;

/// <summary>
/// The lore book: one scroll list of stories with a row of buttons that scroll to them. Each
/// story item measures itself, records its offset on its button and adds its height to
/// totalHeightOfScrollList. Building the book and the scrolling belong to the helpers job.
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

	public void InitPanel(string selectedHelperId)
	{
		throw new NotImplementedException();
	}

	public void ScrollToHelper()
	{
		ScrollToStory(selectedButton.lengthBeforeThisItem);
	}

	public void ScrollToStory(float lengthBeforeStory)
	{
		throw new NotImplementedException();
	}
}
