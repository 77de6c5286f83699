using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The clans by score, highest first, opened from clan chat; a row opens its clan's info.
/// </summary>
public class ClanLeaderboardPanel : PanelScript
{
	public GameObject listContainer;
	public ClanSearchListItem listItemPrefab;
	public TextMeshPro noClanText;

	void Start()
	{
		SetTitle("CLAN_LEADERBOARD");
		Singleton<ClanController>.instance.ClanGetLeaderboard(ShowClans);
	}

	/// <summary>
	/// Nothing to show once the panel is closed.
	/// </summary>
	private void ShowClans(List<Clan> clans)
	{
		if (this == null)
		{
			return;
		}
		noClanText.gameObject.SetActive(clans.Count == 0);
		for (int i = 0; i < clans.Count; i++)
		{
			GameObject item = Instantiate(listItemPrefab.gameObject);
			item.GetComponent<ClanSearchListItem>().Init(clans[i], i % 2 == 0);
			item.transform.SetParent(listContainer.transform);
			item.transform.localPosition = Vector3.forward * -0.1f;
			item.transform.localScale = Vector3.one;
		}
	}
}
