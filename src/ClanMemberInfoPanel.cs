//ClanMemberInfoPanel.cs
using UnityEngine;
using System.Collections;
using TMPro; 

/// <summary>
/// Profile panel for one clan member. It fills the player, pet, clan and stat fields from a
/// ClanMember and offers a one-time report action. Kick, promote and demote buttons appear only
/// when the viewer outranks that member, and every clan action ends in ReturnAction, which closes
/// the panel.
/// </summary>
public class ClanMemberInfoPanel : PanelScript {
    [Header("TopBar")]
    public tk2dSprite flagSprite;

    [Header("Backgrounds")]
    public tk2dSlicedSprite background;

    [Header("Info Strip Stats")]
    public PlayerLWFSprite clanPlayer;
    public DungeonPlayerAnimationStateHandler clanPlayerStateHandler;
    public ClanMemberInfoPetLWF petLwf;
    public tk2dSprite avatarSprite;
    public TextMesh playerNameText;
    public TextMeshPro reportText;
    public tk2dUIItem reportPlayerButton;

    [Header("Clan Stats")]
    public tk2dSprite clanIconSprite;
    public TextMesh clanNameText;
    public TextMeshPro clanRoleText;

    [Header("Bottom Stats")]
    public TextMeshPro totalClanQuestsText;
    public TextMeshPro tournamentsJoinedText;
    public TextMeshPro highestTournamentRankText;
    public TextMeshPro stageText;
    public TextMeshPro artifactsText;

    [Header("Buttons")]
    public tk2dUIItem kickButton;
    public tk2dUIItem demoteButton;
    public tk2dUIItem promoteButton;

    private ClanMemberListPanelScript parentPanelScript;
    private int screenBlockerId;
    private GameObject currentPetPrefab;

    /// <summary>
    /// Must be called with a non-null member; on null it shows an error alert and returns before
    /// touching any field. The pet loads one frame later through LoadPetCustomization, while
    /// everything else is filled synchronously, ending with the player model's customization.
    /// </summary>
    public void Init(ClanMember clanMember, bool showKickPromoteDemoteButtons) {
        if (clanMember == null) {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
            return;
        }
        // The report button is hidden when the member's playerID equals the viewer's own
        // supportCode, so players cannot report themselves.
        if (clanMember.playerID != Singleton<AccountModel>.instance.supportCode) {
            reportPlayerButton.gameObject.SetActive(true);
            // A null reportedPlayers list counts as not reported. A member already in the list
            // gets the REPORTED label and a disabled button instead of a click handler.
            if (Singleton<PlayerModel>.instance.reportedPlayers != null && Singleton<PlayerModel>.instance.reportedPlayers.Contains(clanMember.playerID)) {
                reportText.text = LocalizationModel.GetLocalizedString("REPORTED");
                reportPlayerButton.enabled = false;
            } else {
                reportText.text = LocalizationModel.GetLocalizedString("REPORT_PLAYER");
                // The closure captures clanMember, so the click passes this member's playerID to
                // reportPlayer, which asks for confirmation before sending.
                reportPlayerButton.OnClick += () => {
                    reportPlayer(clanMember.playerID);
                };
            }
        } else {
            reportPlayerButton.gameObject.SetActive(false);
        }

        SetFonts();

        flagSprite.SetSprite("CountryFlag_" + clanMember.countryCode);
        playerNameText.text = clanMember.playerName;
        stageText.text = clanMember.stageCount.ToString();
        artifactsText.text = clanMember.artifactCount.ToString();
        // PetID.Invalid means there is no pet to show, so the pet view is hidden instead of
        // loaded.
        if (clanMember.highestPetID != PetID.Invalid) {
            StartCoroutine(LoadPetCustomization(clanMember.highestPetID));
        } else {
            petLwf.gameObject.SetActive(false);
        }

        // A null or empty clan name deactivates the clan icon, name and role objects instead of
        // filling them.
        if (!string.IsNullOrEmpty(clanMember.clanName)) {
            clanIconSprite.SetSprite(clanMember.clanIconID.GetEnumString());
            clanNameText.text = clanMember.clanName;
            // The role label is the localized string for "CLAN_ROLE_" plus the role's enum string,
            // with ClanModel's role sprite text appended after it.
            clanRoleText.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_" + clanMember.clanRole.GetEnumString()) + ClanModel.GetClanRoleSprite(clanMember.clanRole);
        } else {
            clanIconSprite.gameObject.SetActive(false);
            clanNameText.gameObject.SetActive(false);
            clanRoleText.gameObject.SetActive(false);
        }
        avatarSprite.SetSprite(AvatarModel.GetAvatarSpriteString(clanMember.avatarID));
        // Long names shrink in two steps: more than 14 characters sets size 29, 13 or 14
        // characters sets 36, and 12 or fewer keeps the prefab size. A 13-letter name gets 36.
        if (playerNameText.text.Length > 14) {
            playerNameText.fontSize = 29;
        } else if (playerNameText.text.Length > 12) {
            playerNameText.fontSize = 36;
        }
        // The clan name uses the same two-step shrink with sizes 23 and 27. It reads the text even
        // when the clan fields were hidden above.
        if (clanNameText.text.Length > 14) {
            clanNameText.fontSize = 23;
        } else if (clanNameText.text.Length > 12) {
            clanNameText.fontSize = 27;
        }
        totalClanQuestsText.text = clanMember.totalQuestCount.ToString();
        tournamentsJoinedText.text = clanMember.totalTournamentsCount.ToString();
        // A rank of 0 is treated as no tournament ranking and shows the localized not-applicable
        // text; rank 3 shows "#3".
        highestTournamentRankText.text = clanMember.highestTournamentRank == 0 ? LocalizationModel.GetLocalizedString("NOT_APPLICABLE") : "#" + clanMember.highestTournamentRank.ToString();

        // Kick, Promote and Demote BUTTONS
        kickButton.gameObject.SetActive(false);
        // All three buttons start hidden and are switched on only inside the permission check
        // below.
        promoteButton.gameObject.SetActive(false);
        demoteButton.gameObject.SetActive(false);
        // buttonsNeeded records whether the action row is shown, which decides the background
        // resize at the end.
        bool buttonsNeeded = false;
        // Permission relies on ClanRole ordering: the viewer's role must compare strictly greater
        // than the member's, so equal ranks get no buttons. The caller's flag and a non-null
        // myClan are also required.
        if (showKickPromoteDemoteButtons && Singleton<ClanModel>.instance.myClan != null
            && clanMember.playerID != Singleton<ClanModel>.instance.player.playerID
            && Singleton<ClanModel>.instance.player.clanRole > clanMember.clanRole
            ) { // is in my clan, is not me, my role id > the members role id
            // show kick button if the player has permission
            kickButton.gameObject.SetActive(true);
            kickButton.OnClick += () => {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                // Kicking is confirmed first. Only the confirm callback blocks the screen and
                // sends ClanKickMember, whose result goes to KickAction; both other callbacks just
                // close the confirmation panel.
                Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_KICK",
                                                                       GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_KICK_CONFIRMATION"), clanMember.playerName),
                                                                       script => {
                                                                           // The blocker id is kept in a field so ReturnAction
                                                                           // can remove it when the reply arrives.
                                                                           screenBlockerId = ScreenBlocker.Add(15f, true);
                                                                           Singleton<ClanController>.instance.ClanKickMember(clanMember.playerID, KickAction);
                                                                       },
                                                                       (iPanelScript) => { iPanelScript.DestroyPanel(); },
                                                                       (iPanelScript) => { iPanelScript.DestroyPanel(); });
            };

            // show promote button if the player has permission
            promoteButton.gameObject.SetActive(true);
            promoteButton.OnClick += () => {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                // A Leader promoting a CoLeader gets an extra confirmation before the request.
                // Every other promotion is sent at once, with the same blocker and the
                // PromoteAction callback.
                if (Singleton<ClanModel>.instance.player.clanRole == ClanRole.Leader && clanMember.clanRole == ClanRole.CoLeader) {
                    Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_PROMOTE", "CLAN_LEADER_PROMOTE_CONFRIM",
                                                                           a => { screenBlockerId = ScreenBlocker.Add(15f, true); Singleton<ClanController>.instance.ClanPromoteMember(clanMember.playerID, PromoteAction); },
                                                                           a => { a.DestroyPanel(); }, null);
                } else {
                    screenBlockerId = ScreenBlocker.Add(15f, true);
                    Singleton<ClanController>.instance.ClanPromoteMember(clanMember.playerID, PromoteAction);    
                }
            };

            // Initiate members get no demote button. With only two buttons shown, kick and promote
            // are moved to x -1.8 and 1.8, keeping their y and z.
            if (clanMember.clanRole != ClanRole.Initiate) {
                // show demote button if the player has permission
                demoteButton.gameObject.SetActive(true);
                demoteButton.OnClick += () => {
                    Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                    screenBlockerId = ScreenBlocker.Add(15f, true);
                    Singleton<ClanController>.instance.ClanDemoteMember(clanMember.playerID, DemoteAction);
                };
            } else {
                kickButton.gameObject.transform.localPosition = new Vector3(-1.8f, kickButton.gameObject.transform.localPosition.y, kickButton.gameObject.transform.localPosition.z);
                promoteButton.gameObject.transform.localPosition = new Vector3(1.8f, promoteButton.gameObject.transform.localPosition.y, promoteButton.gameObject.transform.localPosition.z);
            }
            buttonsNeeded = true;
        }

        // Without buttons, the background is moved up by 0.45 with zero-duration tween values and
        // its height set to 880.
        if (!buttonsNeeded) {
            GHTool.MoveToLocal(background.gameObject, background.transform.localPosition + new Vector3(0.0f, 0.45f, 0.0f), 0.0f, 0.0f, LeanTweenType.linear);
            background.dimensions = new Vector2(background.dimensions.x, 880.0f);
        }

        // ClanController applies the member's character appearance to the panel's player sprite
        // and animation handler.
        Singleton<ClanController>.instance.LoadClanMemberCustomization(clanMember, clanPlayer, clanPlayerStateHandler);
    }

    /// <summary>
    /// Waits for the end of the frame, destroys any pet instance from an earlier call, then
    /// instantiates the pet prefab found under Prefabs/PetPrefabs/Pets by the pet's enum string.
    /// Its PetCustomizationPrefab skin is copied onto petLwf, which then loops Idle. The instance
    /// stays in currentPetPrefab until DestroyPanel removes it.
    /// </summary>
    private IEnumerator LoadPetCustomization(PetID petID) {
        yield return new WaitForEndOfFrame();

        if (currentPetPrefab != null) {
            Destroy(currentPetPrefab );
        }

        currentPetPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/PetPrefabs/Pets/" + petID.GetEnumString()));
        if (currentPetPrefab != null) {
            PetCustomizationPrefab petCustomization  = currentPetPrefab.GetComponent<PetCustomizationPrefab>();
            if (petCustomization != null) {
                petLwf.PetInitSkin(petCustomization.petSkin);
                petLwf.petLwfSprite.PlayAnimation(PetAnimations.Idle, LWFAnimationClipType.Loop);
            }
        }
    }
     
    /// <summary>
    /// Applies the current language's font to the six TextMeshPro stat fields; reportText and the
    /// TextMesh name fields are left unchanged.
    /// </summary>
    private void SetFonts() {
        Language lang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(stageText, lang);
        Singleton<LocalizationModel>.instance.SetFont(artifactsText, lang);
        Singleton<LocalizationModel>.instance.SetFont(clanRoleText, lang);
        Singleton<LocalizationModel>.instance.SetFont(totalClanQuestsText, lang);
        Singleton<LocalizationModel>.instance.SetFont(tournamentsJoinedText, lang);
        Singleton<LocalizationModel>.instance.SetFont(highestTournamentRankText, lang);
    }

    public void SetClanMemberListPanel(ClanMemberListPanelScript panelScript) {
        parentPanelScript = panelScript;
    }

    // kick member
    private void KickAction(bool success){
        // Each result handler only supplies the localization key that is shown when its request
        // fails.
        ReturnAction(success, "CLAN_KICK_ERROR");
    }

    // promote member
    private void PromoteAction(bool success) {
        ReturnAction(success, "CLAN_PROMOTE_ERROR");
    }

    // demote member
    private void DemoteAction(bool success) {
        ReturnAction(success, "CLAN_DEMOTE_ERROR");
    }

    /// <summary>
    /// Asks for confirmation, then sends ServerAPI.ReportCheater. Only a successful response adds
    /// the id to reportedPlayers, relabels the button REPORTED and disables it, so reopening the
    /// panel for this member keeps it disabled. A failed response leaves the button active.
    /// </summary>
    private void reportPlayer(string playerId) {
        Singleton<PanelModel>.instance.CreateSmallConfirmationPanel(LocalizationModel.GetLocalizedString("REPORT_PLAYER"), LocalizationModel.GetLocalizedString("REPORT_PLAYER_DESC"),
                script => {
                    ServerAPI.ReportCheater(playerId, response => {
                        if (response.IsSuccess) {
                            Singleton<PlayerModel>.instance.reportedPlayers.Add(playerId);
                            reportText.text = LocalizationModel.GetLocalizedString("REPORTED");
                            reportPlayerButton.enabled = false;
                        }
                    }, null);
                }, null, false);
    }

    /// <summary>
    /// Shared completion for kick, promote and demote. It removes the screen blocker taken before
    /// the request, alerts with the given key on failure, and closes this panel whether or not the
    /// action succeeded.
    /// </summary>
    private void ReturnAction(bool success, string message) {
        ScreenBlocker.Remove(screenBlockerId);
        if (!success) {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", message);
        }
        DestroyPanel();
    }

    /// <summary>
    /// Removes the pet instance this panel created, then reloads the customization of PetModel's
    /// current pet through PetController before the base close.
    /// </summary>
    public override void DestroyPanel() {
        if (currentPetPrefab != null) {
            Destroy(currentPetPrefab);
        }
        Singleton<PetController>.instance.LoadPetCustomization(Singleton<PetModel>.instance.currentPet);
        base.DestroyPanel();
    }
}
