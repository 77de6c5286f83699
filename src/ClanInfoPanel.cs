/*
 * Shows one clan's details and offers either to join it or to close the panel. Init picks the
 * button: Join when the player has no clan, the clan has room, and the player's max stage meets
 * the clan's requirement; otherwise an Okay button that destroys the panel. Joining may first go
 * through a screen-name step, used when the display name equals the localized SWORDMASTER string.
 * Private clans then show a password panel. JoinClan rechecks the stage and calls
 * ClanController.ClanJoin. A screen blocker is added before the request and removed in
 * Join_Callback or when the stage check fails. On success the clan chat opens and the registered
 * clan panels are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using TMPro;

using System.Linq;

public class ClanInfoPanel : PanelScript
{
    public Text clanNameText;
    public Text clanDescText;
    public TextMeshPro clanQuestText;
    public tk2dUIItem clanMemberListButton;
    public TextMeshPro clanMemberCountText;
    public TextMeshPro clanLeaderHeader;
    public Text clanLeaderText;
    public TextMeshPro clanReqText;
    public TextMeshPro clanPrivacyText;
    public TextMeshPro clanCodeText;
    public tk2dSprite clanIconSprite;
    public tk2dSprite clanFlagSprite;
    public tk2dSlicedSprite background;
    public tk2dUIItem joinButton;
    public TextMeshPro joinButtonText;
    /// <summary>
    /// Holds the id returned by ScreenBlocker.Add so the same blocker can be removed later. Each
    /// new Add replaces it.
    /// </summary>
    private int screenBlockerID;
    private Clan curClan;

    /// <summary>
    /// Registers this panel with ClanController so DestroyClanPanels closes it after a successful
    /// join.
    /// </summary>
    public void Init(Clan clan)
    {
        if (clan == null)
        {
            Debug.LogError("Clan should not be null in init for - Info Panel");
        }

        curClan = clan;
        Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
        SetFonts();

        // label updates
        clanLeaderHeader.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_Leader") + ClanModel.GetClanRoleSprite(ClanRole.Leader);

        // checking whether to show the join button or the "okay" button
        bool result = (Singleton<ClanModel>.instance.myClan == null && clan.clanMembers.Count < ServerVarsModel.clanMaxMembers && !(Singleton<PlayerModel>.instance.GetMaxStageReached() < clan.stageRequirement));
        if (!result)
        {
            // The Okay variant also swaps the button sprite. The Join variant keeps the prefab's
            // sprite.
            joinButton.GetComponent<tk2dSprite>().SetSprite("buttonBlueSmall");
            joinButtonText.text = LocalizationModel.GetLocalizedString("OKAY");
            joinButton.OnClick += OkButtonPressed;
        }
        else
        {
            joinButtonText.text = LocalizationModel.GetLocalizedString("JOIN");
            joinButton.OnClick += JoinButtonPressed;
        }

        if (clan != null)
        {
            clanNameText.text = curClan.name;

            clanMemberListButton.OnClick += () =>
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
                Singleton<PanelModel>.instance.CreateClanMemberListPanel(clan.clanID, true, false);
            };

            StringBuilder memberSB = new StringBuilder();
            memberSB.Append(curClan.MemberCount).Append("/").Append(ServerVarsModel.clanMaxMembers).Append(" ").Append(LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL"));
            clanMemberCountText.text = memberSB.ToString();
            clanDescText.text = curClan.description;
            // Descriptions of 94 or more characters get size 21, 55 to 93 get 26, and shorter ones
            // keep the prefab size.
            if (clanDescText.text.Length >= 94)
                clanDescText.fontSize = 21;
            else if (clanDescText.text.Length >= 55)
                clanDescText.fontSize = 26;

            clanQuestText.text = curClan.score.ToString();
            clanLeaderText.text = curClan.leaderName;
            // Leader names longer than 15 characters are shrunk to size 38.
            if (clanLeaderText.text.Length > 15)
                clanLeaderText.fontSize = 38;
            // A requirement of 0 is shown as the localized NONE.
            clanReqText.text = curClan.stageRequirement == 0 ? LocalizationModel.GetLocalizedString("NONE") : curClan.stageRequirement.ToString();
            clanPrivacyText.text = curClan.isPrivateClan ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC");
            clanCodeText.text = curClan.clanID;
            clanIconSprite.SetSprite(GHTool.GetEnumString(curClan.clanIconID));
            clanFlagSprite.SetSprite("CountryFlag_" + clan.countryCode);
        }
    }

    private void SetFonts()
    {
        Language curLang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(clanQuestText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(clanMemberCountText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(clanLeaderHeader, curLang);
        Singleton<LocalizationModel>.instance.SetFont(clanReqText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(clanPrivacyText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(clanCodeText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(joinButtonText, curLang);
    }

    private void JoinButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

        // test for password panel:
        if (curClan.isPrivateClan)
        {
            // private
            System.Action<PanelScript> createClanPasswordPanel = delegate(PanelScript passwordPs)
            {
                PanelScript panel = Singleton<PanelModel>.instance.CreateClanPasswordPanel();
                // canvas
                Transform uibox = panel.transform.transform.FindChild("Panel").FindChild("MainContent").FindChild("CodeInputField").FindChild("UIBox");
                uibox.GetComponent<Canvas>().worldCamera = Singleton<HUD>.instance.HUDCamera;

                // input field
                InputField inputField = uibox.FindChild("InputField").GetComponent<InputField>();
                if (inputField != null)
                {
                    EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
                    inputField.Select();
                    inputField.ActivateInputField();
                }

                // Confirming adds the blocker and joins with whatever text was typed.
                panel.yesButtonDelegate += delegate (PanelScript a)
                {
                    screenBlockerID = ScreenBlocker.Add();
                    JoinClan(inputField.text);
                };
            };

            if (Singleton<AccountModel>.instance.displayName == LocalizationModel.GetLocalizedString("SWORDMASTER"))
            {
                Singleton<PanelModel>.instance.CreateConfirmationPanel("SCREEN_NAME", "CLAN_JOIN_CHANGE_SCREEN_NAME", delegate(PanelScript confirmationPanelScript)
                {
                    Singleton<PanelModel>.instance.CreatePlayerPanel(createClanPasswordPanel, createClanPasswordPanel);   
                }, createClanPasswordPanel, null);
            }
            else
            {
                createClanPasswordPanel(null);
            }
        }
        else
        {
            // not private
            System.Action<PanelScript> joinClanAction = delegate(PanelScript ps)
            {
                screenBlockerID = ScreenBlocker.Add();
                JoinClan();
            };
            
            if (Singleton<AccountModel>.instance.displayName == LocalizationModel.GetLocalizedString("SWORDMASTER"))
            {
                Singleton<PanelModel>.instance.CreateConfirmationPanel("SCREEN_NAME", "CLAN_JOIN_CHANGE_SCREEN_NAME", delegate(PanelScript ps)
                {

                    Singleton<PanelModel>.instance.CreatePlayerPanel(joinClanAction, joinClanAction);
                }, joinClanAction);
            }
            else
            {
                joinClanAction(null);
            }
        }
    }

    /// <summary>
    /// The stage is checked again before the request. On failure the blocker added by the caller is
    /// removed, and an alert shows the reached stage next to the required one.
    /// </summary>
    private void JoinClan(string password="")
    {        
        if (Singleton<PlayerModel>.instance.GetMaxStageReached() >= curClan.stageRequirement)
        {   
            Singleton<ClanController>.instance.ClanJoin(curClan.clanID, Join_Callback, curClan, password);
        }
        else
        {
            ScreenBlocker.Remove(screenBlockerID);
            
            StringBuilder sb = new StringBuilder();
            sb.Append(LocalizationModel.GetLocalizedString("REACHED_STAGE")); sb.Append(": ");
            sb.AppendLine(Singleton<PlayerModel>.instance.GetMaxStageReached().ToString());
            sb.Append(GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_REQUIRED_STAGE"), curClan.stageRequirement));
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", sb.ToString(), null, null);
        }
    }

    private void OkButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        DestroyPanel();     
    }

    /// <summary>
    /// The blocker is removed whether or not the join worked. A failed join leaves this panel open.
    /// </summary>
    private void Join_Callback(bool success)
    {
        ScreenBlocker.Remove(screenBlockerID);
        if (success)
        {
            Singleton<PanelModel>.instance.CreateClanChatPanel();
            Singleton<ClanController>.instance.DestroyClanPanels();
        }
    }

    
}
