/*
 * A lore-book entry. Init sets localized title, story and icon, then after 0.4 s SetTextPart2
 * sizes the entry from the rendered story height. It adds that height to the book's running scroll
 * length, which also becomes the paired button's scroll offset. A static counter triggers
 * ScrollToHelper once enough entries are measured, and an overlapping book collider makes this
 * entry's button the selected one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoreBookItemScript : MonoBehaviour 
{
	public TextMeshPro titleText;
	public TextMeshPro storyText;
	public LayoutElement layoutElementScript;
	public tk2dSprite icon;

	public LoreBookHelperButton helperButtonScript = null;
	private LoreBookScript loreBookScript = null;

	public static int helpersLoaded = 0;

	public void Init(string title)
	{
		titleText.text = title;
	}

	public void Init(string title, string storyText, HelperID helperId, LoreBookHelperButton buttonScript, LoreBookScript bookScript, int evolvedLevel = 0, string buttonId = "")
	{
		layoutElementScript = gameObject.GetComponent<LayoutElement>();

        Singleton<LocalizationModel>.instance.SetFontAndText(titleText, LocalizationModel.currentLanguage, title);
        Singleton<LocalizationModel>.instance.SetFontAndText(this.storyText, LocalizationModel.currentLanguage, storyText);
		if (helperId != HelperID.None)
		{
			icon.SetSprite( (helperId + "_" + evolvedLevel.ToString()) );
		}
		else
		{
			icon.SetSprite(buttonId);
		}
		helperButtonScript = buttonScript;
		loreBookScript = bookScript;
		// SetTextPart2 is invoked by name after 0.4 s and reads renderedHeight at that point.
		Invoke("SetTextPart2", 0.4f);
	}

	private void SetTextPart2()
	{
		// The height is the rendered text height plus 1, at least 1. With the total at 0, heights
		// 4 and 6 give entries of 5 and 7, offsets 0 and 5.25, and a total of 12.5.
		layoutElementScript.minHeight = Mathf.Clamp(storyText.renderedHeight + 1f, 1f, 9999999f);
		helperButtonScript.lengthBeforeThisItem = loreBookScript.totalHeightOfScrollList;
		loreBookScript.totalHeightOfScrollList += layoutElementScript.minHeight + 0.25f;
		// The collider is resized to the entry's height, so OnTriggerStay fires across the whole
		// entry.
		gameObject.GetComponent<BoxCollider>().size = new Vector3(9f, layoutElementScript.minHeight, 3f);
		
		// helpersLoaded is static, so it counts entries across every instance and is not reset
		// here.
		helpersLoaded++;
		if (helpersLoaded >= Singleton<HelperModel>.instance.GetUnlockedHelpers().Count && 
			loreBookScript.selectedButton.buttonId != "SWORDMASTER")
		{
			loreBookScript.ScrollToHelper();
		}
	}

	private void OnTriggerStay(Collider other)
	{
		LoreBookScript script = other.gameObject.GetComponent<LoreBookScript>();
		// Selection is skipped while script.scrollToHelper is set or while the list is within 0.02
		// of its bottom.
		if (script != null && !script.scrollToHelper && script.scrollRect.verticalNormalizedPosition > 0.02f)
		{
			script.selectedButton = helperButtonScript;
			helperButtonScript.SetBorder();
		}
	}
}
