using System;
using UnityEngine;

/// <summary>
/// The perks panel (from the shop): one row per perk, with its credits and a use button.
/// </summary>
public class PerkPanelScript : PanelScript
{
	public Transform scrollListParent;
	public GameObject listItemPrefab;

	public void Init()
	{
		foreach (PerkID perkID in Enum.GetValues(typeof(PerkID)))
		{
			if (perkID == PerkID.None)
				continue;
			GameObject row = Instantiate(listItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent);
			row.name = perkID.ToString();
			row.GetComponent<PerkListItemScript>().Init(perkID);
		}
	}
}
