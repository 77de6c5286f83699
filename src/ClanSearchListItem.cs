//ClanSearchListItem.cs

using UnityEngine;

using TMPro;
using UnityEngine.UI;

/// <summary>
/// One row of the clan search list. Clicking it fetches the full clan by clanID and opens the clan
/// info panel with the result.
/// </summary>
public class ClanSearchListItem : MonoBehaviour {

    public tk2dUIItem button;
    public Text clanNameText;
    public TextMeshPro clanQuestText;
    public TextMeshPro clanMemberCountText;
    public tk2dSprite clanIconSprite;
    private ClanIconID clanIcon;
    public tk2dSprite background;
    public Color alternateBGColor;

    //data
    private Clan itemsClan;
    private int screenBlockerID;

	public void Init (Clan clan, bool isAltBG) {
		itemsClan = clan;
		this.button.OnClick += OnClanListItemClicked;
		this.clanNameText.text = itemsClan.name;
		this.clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + itemsClan.score;
		// Member count is shown against a fixed cap of 50, so 12 members gives "12/50".
		this.clanMemberCountText.text = itemsClan.MemberCount + "/50";
        Singleton<LocalizationModel>.instance.SetFont(clanQuestText, LocalizationModel.currentLanguage);
        Singleton<LocalizationModel>.instance.SetFont(this.clanMemberCountText, LocalizationModel.currentLanguage);
		clanIconSprite.SetSprite(clan.clanIconID.GetEnumString());
        // Only alternate rows are recolored; other rows keep the prefab's background color.
        if (isAltBG) {
			background.color = alternateBGColor;
		}
	}

	void OnClanListItemClicked ()
	{
		// create panel
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        // The blocker id is stored so ClanFindComplete can remove it before creating the info
        // panel from the returned clan.
        screenBlockerID = ScreenBlocker.Add(15f, true);
        Singleton<ClanController>.instance.ClanFind(itemsClan.clanID, ClanFindComplete);
	}

	private void ClanFindComplete(Clan retClan)
	{
        ScreenBlocker.Remove(screenBlockerID);
		Singleton<PanelModel>.instance.CreateClanInfoPanel(retClan);
	}
}
