/*
 * Runs the clan member list panel in two modes chosen by Init. With no clan code it shows the
 * player's own clan from ClanModel and follows its change events; with a code it asks
 * ClanController for that clan and its members and fills each part when its callback returns.
 * PopulateClanData fills the header and footer, and PopulateMemberData sorts members by score,
 * rebuilds one list item per member and sets the count. The panel also moves a scroll indicator,
 * handles leaving the own clan, and closes when the own clan is gone.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClanMemberListPanelScript : PanelScript {
    [Header("Top Text")]
    public TextMesh clanNameText;
    public Text clanDescriptionText;
    public TextMeshPro clanQuestText;
    public TextMeshPro memberCountNameText;
    public tk2dSprite clanIcon;

    [Header("Bottom Text")]
    public tk2dUIItem leaveClanButton;
    public TextMeshPro clanRegionText;
    public tk2dSprite flagIcon;
    public TextMeshPro clanCodeText;
    public TextMeshPro requiredStageText;

    [Header("Scroll List")]
    public Canvas canvas;
    public GameObject canvasContainer;
    public ScrollRect scrollRect;
    public RectTransform scrollListContent;
    public GameObject listItemPrefab;
    public ClanMemberListItemScript clanMemberListItemPrefab;

    public tk2dUIItem bigButtonTop;
    public tk2dUIItem bigButtonBottom;

    public TextMeshPro clanContributionsPerWeekText;

    public GameObject scrollIndicator;

    //private variables
    private Vector2 scrollBarPos = new Vector2(-5.7f, 4.38f);
    /// <summary>
    /// Set through SetParentPanel and closed together with this panel after a successful leave.
    /// </summary>
    PanelScript parentPanel;
    /// <summary>
    /// Null means own-clan mode; a non-null value is a clan to look up.
    /// </summary>
    string clanCode;
    Clan clan;
    /// <summary>
    /// Always filled through ToList, so sorting it never reorders the clan's own member dictionary.
    /// </summary>
    List<ClanMember> members;
    private bool showKickPromoteDemoteButtons;

    private void Start() {
        canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
        bigButtonTop.OnClick += BigCloseButtonHandler;
        bigButtonBottom.OnClick += BigCloseButtonHandler;
        // Both subscriptions are removed in OnDestroy, and ClanChangedDelegate is also removed in
        // DestroyPanel.
        Singleton<ClanModel>.instance.ClanChangedDelegate += ClanChangeHandler;
        Singleton<ClanModel>.instance.CurrClanMemberNumberChanged += CurrClanMemberNumberChangedHandler;
        leaveClanButton.OnClick += LeaveClan;
        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    protected override void OnDestroy() {
        Singleton<PetController>.instance.LoadPetCustomization(Singleton<PetModel>.instance.currentPet);
        base.OnDestroy();
        Singleton<ClanModel>.instance.ClanChangedDelegate -= ClanChangeHandler;
        Singleton<ClanModel>.instance.CurrClanMemberNumberChanged -= CurrClanMemberNumberChangedHandler;
    }

    /// <summary>
    /// Blanks the header and footer so a looked-up clan shows nothing stale while it loads. Label
    /// prefixes stay with empty values, and the flag stays hidden until PopulateClanData shows it.
    /// </summary>
    private void SetBlank() {
        clanNameText.text = string.Empty;
        clanDescriptionText.text = string.Empty;
        memberCountNameText.text = string.Empty;
        clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": ";
        clanCodeText.text = LocalizationModel.GetLocalizedString("CLAN_CODE") + ": ";
        requiredStageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_REQUIRED_STAGE"), string.Empty);
        flagIcon.gameObject.SetActive(false);
        clanRegionText.text = string.Empty;
    }

    /// <summary>
    /// Each frame, own-clan mode closes the panel once ClanModel has no clan. The indicator's y is
    /// lerped across scrollBarPos by verticalNormalizedPosition, so 0.5 gives -5.7 + 0.5 * 10.08 =
    /// -0.66.
    /// </summary>
    private void Update() {
        if (clanCode == null && Singleton<ClanModel>.instance.myClan == null) {
            DestroyPanel();
        }

		//Scroll Indicator position Check
		scrollIndicator.transform.localPosition = new Vector3(scrollIndicator.transform.localPosition.x, Mathf.Lerp(scrollBarPos.x, scrollBarPos.y, scrollRect.verticalNormalizedPosition), scrollIndicator.transform.localPosition.z);
    } // end Update

    public override void UpdateLanguage(Language language) {
        base.UpdateLanguage(language);
        Singleton<LocalizationModel>.instance.SetFont(memberCountNameText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanQuestText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanCodeText, language);
        Singleton<LocalizationModel>.instance.SetFont(requiredStageText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanRegionText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanContributionsPerWeekText, language);
    }

    /// <summary>
    /// Acts only in own-clan mode and ignores a null clan, rebuilding the list from the new clan's
    /// members. The sound plays on every call, even when nothing changes.
    /// </summary>
    private void ClanChangeHandler(Clan clan) {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
        if(this.clanCode == null && clan != null) {
            //my clan changed
            this.clan = clan;
            members = clan.clanMembers.Values.ToList();
            ClearMemberList();
            PopulateMemberList();
        }
    }

    private void CurrClanMemberNumberChangedHandler(int num) {
        // Uses IsNullOrEmpty, so an empty code counts as own-clan mode here, unlike the null
        // checks elsewhere.
        if (string.IsNullOrEmpty(this.clanCode) && Singleton<ClanModel>.instance.myClan != null) {
            if (Singleton<ClanModel>.instance.myClan.clanMembers != null) {
                this.members = Singleton<ClanModel>.instance.myClan.clanMembers.Values.ToList();
                PopulateMemberList();
            }
        }
    }

    /// <summary>
    /// In own-clan mode this reads ClanModel.myClan.clanMembers directly, so the own clan must
    /// already be loaded. The leave button is hidden for a looked-up clan, and also whenever
    /// forceHideLeaveClanButton is set.
    /// </summary>
    public void Init(string clanCode = null, bool forceHideLeaveClanButton = false, bool showKickPromoteDemoteButtons  = false) {
        this.clanCode = clanCode;
        this.showKickPromoteDemoteButtons = showKickPromoteDemoteButtons;
        clanContributionsPerWeekText.text = "/" + LocalizationModel.GetLocalizedString("WEEK");
        // Runs before either branch, so a looked-up clan shows empty labels until its callbacks
        // fill them.
        SetBlank();
        if (this.clanCode != null) {
            leaveClanButton.gameObject.SetActive(false);
            GetAllInfo(clanCode);
        } else {
            clan = Singleton<ClanModel>.instance.myClan;
            members = Singleton<ClanModel>.instance.myClan.clanMembers.Values.ToList();
            PopulateMemberList();
        }
        if (forceHideLeaveClanButton) {
            leaveClanButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The two requests are independent and each callback fills only its own part, so they may
    /// return in either order. A null clan from ClanFind leaves the header blank because
    /// PopulateClanData checks for it.
    /// </summary>
    void GetAllInfo(string clanCode) {
        Singleton<ClanController>.instance.ClanFind(clanCode, (retClan) => {
            clan = retClan;
            PopulateClanData();
        });
        Singleton<ClanController>.instance.ClanGetMembersByCode(clanCode, (clanMembers) => {
            members = clanMembers.Values.ToList();
            PopulateMemberData();
        });
    }

    void ClearMemberList() {
        if(scrollListContent != null && scrollListContent.transform != null) {
            // Unity's Destroy takes effect at the end of the frame, so children are not removed
            // from the transform while this loop runs.
            foreach (Transform child in scrollListContent.transform) {
                if (child != null) {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Highest score first; equal scores compare equal.
    /// </summary>
    static int MemberSorter(ClanMember mem1, ClanMember mem2) {
        // The arguments are swapped for descending order. List.Sort is not stable, so members with
        // equal scores have no set order.
        return mem2.score.CompareTo(mem1.score);
    }

    /// <summary>
    /// Own-clan mode calls both parts together, since clan and members are both set. A looked-up
    /// clan calls each part from its own callback.
    /// </summary>
    private void PopulateMemberList() {
        PopulateClanData();
        PopulateMemberData();
    }

    private void PopulateClanData() {
        if (clan != null) {
            clanIcon.SetSprite(clan.clanIconID.ToString());
            clanNameText.text = clan.name;
            clanDescriptionText.text = clan.description;
            // Name size is 45 above 13 characters and 55 for 11 to 13. Description size is 24
            // above 110 and 26 for 82 to 110. Shorter text keeps the prefab's size.
            if (clanNameText.text.Length > 13) {
                clanNameText.fontSize = 45;
            } else if (clanNameText.text.Length > 10) {
                clanNameText.fontSize = 55;
            }
            if (clanDescriptionText.text.Length > 110) {
                clanDescriptionText.fontSize = 24;
            } else if (clanDescriptionText.text.Length > 81) {
                clanDescriptionText.fontSize = 26;
            }

            clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + clan.score.ToString();
            clanCodeText.text = LocalizationModel.GetLocalizedString("CLAN_CODE") + ": " + clan.clanID;
            requiredStageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_REQUIRED_STAGE"), clan.stageRequirement.ToString());

            flagIcon.gameObject.SetActive(true);

            // A null or empty country code marks a global clan with the EARTH flag; otherwise the
            // localized country name and that country's flag are used.
            if (string.IsNullOrEmpty(clan.countryCode)) {
                clanRegionText.text = LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_GLOBAL_CLAN");
                flagIcon.SetSprite("CountryFlag_EARTH");
            } else {
                clanRegionText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_LOCAL_CLAN"), LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + clan.countryCode));
                flagIcon.SetSprite("CountryFlag_" + clan.countryCode);
            }

            // Must follow the region text update, because the flag's position depends on that
            // text's length.
            RepositionFlagIcon();
        }
    }

    private void PopulateMemberData() {
        if(members != null) {
            // Old rows are cleared after sorting, so every call rebuilds the whole list.
            members.Sort(MemberSorter);

            ClearMemberList();

            for (int i = 0; i < members.Count; i++) {
                var member = members[i];
                GameObject memberItemGO = Instantiate(listItemPrefab);
                ClanMemberListItemScript memberItem = memberItemGO.GetComponent<ClanMemberListItemScript>();
                // Odd indexes (2nd, 4th, ... rows) get the alternate background colors.
                memberItem.Init(member, i % 2 == 1, showKickPromoteDemoteButtons);
                // With worldPositionStays false, the prefab keeps its local values under the
                // content. Scale and position are then reset; Vector3.one plus forward * -1.1
                // gives (1, 1, -0.1).
                memberItem.transform.SetParent(scrollListContent, false);
                memberItem.transform.localScale = Vector3.one;
                memberItem.transform.localPosition = Vector3.one + (Vector3.forward * -1.1f);
            }
            // Exactly one member takes the singular label; zero and two or more take the plural.
            memberCountNameText.text = members.Count + " " + (members.Count == 1 ? LocalizationModel.GetLocalizedString("CLAN_MEMBER_LABEL") : LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL"));
        }
    }

    private void LeaveClan() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1);
        // Leaving needs own-clan mode with the own clan, the player and the member map all loaded;
        // otherwise a generic error shows.
        if (Singleton<ClanModel>.instance.myClan != null && clanCode == null && Singleton<ClanModel>.instance.player != null && Singleton<ClanModel>.instance.myClan.clanMembers != null) {
            // A leader may leave only when alone in the clan. With 2 or more members, the alert
            // shows instead.
            if(Singleton<ClanModel>.instance.player.clanRole == ClanRole.Leader && Singleton<ClanModel>.instance.myClan.clanMembers.Count > 1) {
                Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_LABEL", GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_LEADER_CANNOT_LEAVE"), LocalizationModel.GetLocalizedString("CLAN_ROLE_Leader")));
            } else {
                Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_LABEL", "CLAN_MEMBER_LIST_CONFIRMATION_LEAVE", (script) => {
                    // Nothing happens here on failure. On success, the parent panel set through
                    // SetParentPanel is closed first, then this one.
                    Singleton<ClanController>.instance.ClanLeave((success) => {
                        if (success) {
                            Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_MEMBER_LIST_SUCCESSFUL_LEAVE_TITLE", "CLAN_MEMBER_LIST_SUCCESSFUL_LEAVE");
                            if(parentPanel != null) {
                                parentPanel.DestroyPanel();
                            }
                            DestroyPanel();
                        }
                    });
                });
            }
        } else {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
        }
    }

    private void RepositionFlagIcon() {
        // Estimated width of one region text character; scripts with wider glyphs get larger
        // values.
        float perCharacter = 0.17f;
        Language currLang = LocalizationModel.currentLanguage;
        if (currLang == Language.ChineseSimp || 
            currLang == Language.ChineseTrad || 
            currLang == Language.Japanese) {
            perCharacter = 0.34f;
        } else if (currLang == Language.Korean) {
            perCharacter = 0.28f;
        } else if (currLang == Language.Norwegian ||
            currLang == Language.Danish ||
            currLang == Language.French ||
            currLang == Language.German ||
            currLang == Language.Portuguese ||
            currLang == Language.Spanish ||
            currLang == Language.Turkish ||
            currLang == Language.Italian ||
            currLang == Language.Swedish) {
            perCharacter = 0.2f;
        } else if(currLang == Language.Russian) {
            perCharacter = 0.22f;
        }
        Vector3 tempPos = clanRegionText.transform.localPosition;
        // The flag goes to the text's x plus the estimated text width minus 4.2, capped at 0.13.
        // With the 0.17 default and the text at x 0, 20 characters put the flag at 3.4 - 4.2 =
        // -0.8, while 30 characters give 0.9, which is capped to 0.13.
        tempPos.x += clanRegionText.text.Length * perCharacter - 4.2f;
        if (tempPos.x > 0.13f) {
            tempPos.x = 0.13f;
        }
        // The flag keeps its own y, while z comes from the region text.
        tempPos.y = flagIcon.transform.localPosition.y;
        flagIcon.transform.localPosition = tempPos;
    }

    public void SetParentPanel(PanelScript ps) {
        parentPanel = ps;
    }

    public override void DestroyPanel() {
        // Drops the clan change subscription before the base teardown; OnDestroy removes it again
        // along with the member count subscription.
        Singleton<ClanModel>.instance.ClanChangedDelegate -= ClanChangeHandler;
        base.DestroyPanel();
    }
}
