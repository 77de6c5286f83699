using UnityEngine;

public class ToggleSelection : MonoBehaviour
{
	public RectTransform highlight;
	public int selectionCount;
	public float highlightAnimTime;

	private float xWidth;

	public delegate void SelectionChangedEvent(int selectionIndex);
	public event SelectionChangedEvent onSelectionChanged;

	public int selectedIndex { get; set; }

	void Awake() {
		// Each option takes an equal share of the anchor range; e.g. 4 options give a width of
		// 0.25 and option 2 starts at 0.5. A count of 0 makes this infinity and Toggle divide by
		// zero.
		xWidth = 1f / selectionCount;
		SetSelection(0, false);
	}

	void MoveHighlight(float anchorMinX) {
		highlight.anchorMin = new Vector2(anchorMinX, 0f);
		highlight.anchorMax = new Vector2(anchorMinX + xWidth, 1f);
	}

	public void SetSelection(int i, bool animate=true) {
		selectedIndex = i;
		
		if (animate && highlightAnimTime > 0f) {
			// The tween starts from the current anchor, so a selection made mid-animation
			// continues from where the highlight is, once the old tween is cancelled.
			LeanTween.cancel(gameObject);
			LeanTween.value(gameObject, MoveHighlight, highlight.anchorMin.x, i * xWidth, highlightAnimTime);
		} else {
			MoveHighlight(i * xWidth);
		}

		if (onSelectionChanged != null) {
			onSelectionChanged(selectedIndex);
		}
	}
	
	public void Toggle() {
		SetSelection((selectedIndex + 1) % selectionCount);
	}
}
