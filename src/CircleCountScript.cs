using UnityEngine;
using TMPro;

/// <summary>
/// Round badge showing a count, or an exclamation mark.
/// </summary>
public class CircleCountScript : MonoBehaviour
{
    public TextMeshPro countText;

    public int CurrentCount { get; private set; }

    public void Increase(int amount)
    {
        CurrentCount += amount;
        countText.text = CurrentCount.ToString();
    }

    public void Decrease(int amount)
    {
        CurrentCount -= amount;
        countText.text = CurrentCount.ToString();
    }

    public void ShowExclamation()
    {
        countText.text = "!";
    }
}
