using UnityEngine;
using TMPro;

/// <summary>
/// A prize row: a title (a text ID or text), the rank it is for and up to three prize lines.
/// </summary>
public class TournamentRewardItem : MonoBehaviour
{
    public TextMeshPro titleText;
    public TextMeshPro rankText;
    public TextMeshPro prize1Text;
    public TextMeshPro prize2Text;
    public TextMeshPro prize3Text;

    public void SetTexts(string title, string rank, string prize1, string prize2, string prize3)
    {
        // Unknown IDs come back unchanged, so ready-made text passes through.
        titleText.text = LocalizationModel.GetLocalizedString(title);
        rankText.text = rank;
        prize1Text.text = prize1;
        prize2Text.text = prize2;
        prize3Text.text = prize3;
    }
}
