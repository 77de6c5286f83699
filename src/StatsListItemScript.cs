/*
 * Fills one row of a stats list with a title and an optional value, applying the current
 * language's font to both texts first. Each overload turns its value type into text in its own
 * way.
 */
using UnityEngine;
using TMPro;

public class StatsListItemScript : MonoBehaviour 
{
	public TextMeshPro titleText;
	public TextMeshPro valueText;
	
	/// <summary>
	/// Title-only rows, used for section headers, leave the value text as the prefab set it.
	/// </summary>
	public void Init (string title)
	{
		Singleton<LocalizationModel>.instance.SetFont(titleText);
		Singleton<LocalizationModel>.instance.SetFont(valueText);

		titleText.text = title;
	}
	
	public void Init (string title, string value)
	{
		Singleton<LocalizationModel>.instance.SetFont(titleText);
		Singleton<LocalizationModel>.instance.SetFont(valueText);

		titleText.text = title;
		valueText.text = value;
	}
	
	public void Init (string title, int value)
	{
		Singleton<LocalizationModel>.instance.SetFont(titleText);
		Singleton<LocalizationModel>.instance.SetFont(valueText);

		titleText.text = title;
		// Whole numbers are shown as they are, with no short-form suffixes.
		valueText.text = value.ToString ();	
	}
	
	public void Init (string title, double value)
	{
		Singleton<LocalizationModel>.instance.SetFont(titleText);
		Singleton<LocalizationModel>.instance.SetFont(valueText);

		titleText.text = title;
		// Doubles go through the short-form formatter, which keeps large values compact.
		valueText.text = GHTool.ShowDoubleInShortString(value, true); 
	}

	public void Init (string title, float value)
	{
		Singleton<LocalizationModel>.instance.SetFont(titleText);
		Singleton<LocalizationModel>.instance.SetFont(valueText);

		titleText.text = title;
		// Floats use plain ToString, so they are not shortened like doubles.
		valueText.text = value.ToString ();
	}
}
