/*
 * Holds one selectable icon in the clan icon picker. It shows the sprite named after its
 * ClanIconID, turns on the border and check mark when selected, and passes its ID to the callback
 * on click.
 */
using UnityEngine;
using System;

public class ClanChooseIconListItem : MonoBehaviour {
	public ClanCreatePanel clanCreatePanel;
	public tk2dUIItem iconButton;
	public tk2dSprite clanIcon;
	public GameObject border;
	public GameObject checkMark;
	
	private ClanIconID clanIconID;
	
	public void Initialize(ClanIconID ID, Action<ClanIconID> clanIconClickedAction, bool isSelected) {
		clanIconID = ID;
		iconButton.OnClick += delegate() {
			clanIconClickedAction(clanIconID);
		};
		clanIcon.SetSprite(clanIconID.ToString());
		if (isSelected) {
			border.SetActive(true);
			checkMark.SetActive(true);
		}
	}
}
