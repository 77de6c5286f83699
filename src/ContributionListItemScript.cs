using UnityEngine;
using TMPro;

/// <summary>
/// A row of the clan quest contribution list: rank, member name and damage contributed.
/// </summary>
public class ContributionListItemScript : MonoBehaviour
{
    public TextMeshPro rankText;
    public TextMeshPro nameText;
    public TextMeshPro contributionText;

    public void Init(int rank, string playerName, int contribution, string playerCode)
    {
        rankText.text = rank.ToString();
        nameText.text = playerName;
        contributionText.text = contribution.ToString();
    }
}
