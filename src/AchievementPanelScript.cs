using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievements panel (from the player tab): one row per achievement type that has goals.
/// </summary>
public class AchievementPanelScript : PanelScript
{
	public Transform scrollListParent;
	public GameObject listItemPrefab;

	public void Init(List<AchievementType> types)
	{
		foreach (AchievementType type in types)
		{
			GameObject row = Instantiate(listItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent);
			row.name = type.ToString();
			row.GetComponent<AchievementListItemScript>().Init(type);
		}
	}
}
