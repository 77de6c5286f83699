/*
 * Holds the icon and text that ShowRewardBar fills on each banner.
 */
using TMPro;
using UnityEngine;

public class FairyRewardBarScript : MonoBehaviour
{
	public tk2dSprite iconSprite;

	public TextMeshPro rewardText;
}
