/*
 * An icon button in the lore book for a helper or a named entry. Clicking it plays a tap sound,
 * moves the shared border onto its icon and asks LoreBookScript to scroll to lengthBeforeThisItem.
 * LoreBookItemScript sets that offset after measuring its story.
 */
using UnityEngine;

public class LoreBookHelperButton : MonoBehaviour 
{
	public tk2dSprite mainIcon;
	public GameObject border;

	public HelperID helperId;
	public string buttonId;
	public tk2dUIItem helperButton;
	private LoreBookScript parentPanel = null;
	public float lengthBeforeThisItem = 0f;

	private void OnDestroy()
	{
		helperButton.OnClick -= HelperButtonHandler;
	}

	public void Initialize(LoreBookScript iPanel, HelperID iHelperId, GameObject borderObject, int evolvedLevel, string myButtonId = "")
	{
		if (iHelperId != HelperID.None)
		{
			helperId = iHelperId;
			// The sprite name is the helper ID, "_" and the evolve level; for example, level 2
			// gives a name ending in "_2".
			mainIcon.SetSprite(helperId + "_" + evolvedLevel.ToString());
		}
		else
		{
			buttonId = myButtonId;
			mainIcon.SetSprite(myButtonId);
		}

		parentPanel = iPanel;
		helperButton.enabled = true;
		// The handler is attached while the item is enabled, and the item is then left disabled.
		helperButton.OnClick += HelperButtonHandler;
		helperButton.enabled = false;
		border = borderObject;
	}

	public void HelperButtonHandler()
	{
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);

		border.transform.SetParent(mainIcon.transform);
		border.transform.localPosition = Vector3.zero;
		border.transform.localScale = Vector3.one;
		// lengthBeforeThisItem stays 0 until LoreBookItemScript.SetTextPart2 has run.
		parentPanel.ScrollToStory(lengthBeforeThisItem);
	}

	public void SetBorder()
	{
		border.transform.SetParent(mainIcon.transform);
		border.transform.localPosition = Vector3.zero;
		border.transform.localScale = Vector3.one;
	}
}
