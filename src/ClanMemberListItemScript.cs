/*
 * Shows one row of a clan member list. Init copies a ClanMember's rank, name, localized role with
 * its sprite, weekly quest count, stage count, flag and avatar onto the row's widgets, and the
 * info button opens that member's info panel. The kick/promote/demote flag is only stored and
 * passed on to that panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClanMemberListItemScript : MonoBehaviour {
    public TextMeshPro rankText;
    public Text nameText;
    public TextMeshPro roleText;
    public TextMeshPro weeklyQuestText;
    public TextMeshPro stageText;
    public tk2dSprite flagImage;
    public tk2dSprite avatarSprite;
    public tk2dSprite rankBG;
    public tk2dSprite nameBG;
    public tk2dSprite weeklyQuestBG;
    public tk2dSprite stageBG;
    public Color rankAltColor;
    public Color nameAltColor;
    public Color weeklyQuestAltColor;
    public Color stageAltColor;
    public tk2dUIItem infoButton;
    public GameObject playerBorder;

    private ClanMember member;
    private bool showKickPromoteDemoteButtons;

    private void Start() {
        // Paired with the removal in OnDestroy, so the button keeps no handler to a destroyed row.
        infoButton.OnClick += InfoButtonHandler;
    }

    private void OnDestroy() {
        infoButton.OnClick -= InfoButtonHandler;
    }

    public void Init(ClanMember member, bool changeBG, bool showKickPromoteDemoteButtons) {
        this.member = member;
        this.showKickPromoteDemoteButtons = showKickPromoteDemoteButtons;
        // The list panel passes true for odd indexes, which gives the rows alternating
        // backgrounds.
        if (changeBG) {
            rankBG.color = rankAltColor;
            nameBG.color = nameAltColor;
            weeklyQuestBG.color = weeklyQuestAltColor;
            stageBG.color = stageAltColor;
        }

        var lang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(rankText, lang);
        Singleton<LocalizationModel>.instance.SetFont(roleText, lang);
        Singleton<LocalizationModel>.instance.SetFont(weeklyQuestText, lang);
        Singleton<LocalizationModel>.instance.SetFont(stageText, lang);

        rankText.text = member.rank.ToString();
        nameText.text = member.playerName;
        roleText.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_" + GHTool.GetEnumString(member.clanRole)) + ClanModel.GetClanRoleSprite(member.clanRole);
        weeklyQuestText.text = member.weeklyQuestCount.ToString();
        stageText.text = member.stageCount.ToString();
        // Longer names get smaller text: over 14 characters uses size 21, 12 to 14 uses 24, and
        // shorter names keep the prefab's size.
        if (nameText.text.Length > 14) {
            nameText.fontSize = 21;
        } else if (nameText.text.Length > 11) {
            nameText.fontSize = 24;
        }

        flagImage.SetSprite("CountryFlag_" + member.countryCode);
        avatarSprite.SetSprite(AvatarModel.GetAvatarSpriteString(member.avatarID));

        // Highlights the local player's own row by matching its playerID with ClanModel's player.
        // The null check covers the time before that player is known.
        if (Singleton<ClanModel>.instance.player != null && member.playerID == Singleton<ClanModel>.instance.player.playerID) {
            playerBorder.SetActive(true);
        } else {
            playerBorder.SetActive(false);
        }
    }

    private void InfoButtonHandler() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
        // Uses the member and flag stored by Init, so Init must have run before the button is
        // tapped.
        Singleton<PanelModel>.instance.CreateMemberInfoPanel(member, showKickPromoteDemoteButtons);
    }

}
