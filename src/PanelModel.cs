/*
 * Builds the HUD's popup panels. Every Create method funnels into the full CreatePanel overload.
 * That overload instantiates a prefab at the HUD's position and parents it to the HUD. It
 * registers the panel in the shared depth stack through AddPanel, wires the yes, no and close
 * callbacks, sets the title, description and default button labels, and resizes the panel. Each
 * wrapper then takes its panel-specific script from the new object, applies its own labels or Init
 * call, and returns that script. The panel list is static, so every PanelModel instance shares one
 * stack. The skill tree panel is cached and reused, and the dungeon panel is gated by a pending
 * server request.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PanelModel : Singleton<PanelModel>
{
	/// <summary>
	/// Not assigned in this class. CreateAlertPanel, CreateUnrecoverableErrorPanel and
	/// CreateConfirmationPanel read it and expect an AlertPanelScript on it.
	/// </summary>
	public GameObject alertPanelPrefab;
	/// <summary>
	/// Not assigned in this class. CreateLoadingPanel reads it and expects a LoadingPanelScript on
	/// it.
	/// </summary>
	public GameObject loadingPanelPrefab;
	TestButtonPanelScript testButtonsPanelScript;
	/// <summary>
	/// Holds the one skill tree panel CreateSkillTreePanel reuses. It is public, so it can also be
	/// set or cleared from outside.
	/// </summary>
	public SkillTreePanelScript skillTreePanel;
	/// <summary>
	/// Panels in the order they were added, oldest first. Entries go null in Unity's sense once
	/// their object is destroyed, and stay in the list until the next AddPanel compacts it.
	/// </summary>
	protected static List<GameObject> allPanels = new List<GameObject>();
	/// <summary>
	/// Stays false while a dungeon contributions request from CreateClanDungeonPanel is pending, so
	/// repeated calls do not stack requests or panels.
	/// </summary>
	private bool canCreatePanel = true;
	
	/// <summary>
	/// Convenience overload that centres the panel on the HUD with empty texts and no callbacks. It
	/// still gets the default OKAY/CANCEL labels.
	/// </summary>
	public GameObject CreatePanel(GameObject iPanelPrefab)
	{
		return CreatePanel(iPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
	}
	
	/// <summary>
	/// Every other creation path ends here. The returned GameObject is already parented,
	/// depth-sorted, labelled and resized, so callers only need to fetch their specific component
	/// and initialise it.
	/// </summary>
	public GameObject CreatePanel(GameObject iPanelPrefab, Vector2 iPosition, string iTitle = "", string iDescription = "", System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iNoButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		// The Vector2 offset becomes a Vector3 with z 0, so z starts at the HUD's z. AddPanel
		// overwrites it two steps later.
		Vector3 position = Singleton<HUD>.instance.transform.position + (Vector3)iPosition;		
		GameObject panel = Instantiate(iPanelPrefab, position, Quaternion.identity);
		// SetParent with its default keeps the world position computed above, so the offset stays
		// relative to where the HUD sits in the world.
		panel.transform.SetParent(Singleton<HUD>.instance.transform);
		// Registration has to happen after instantiation so the panel receives its stacking z
		// immediately. That is before any caller can read its position.
		AddPanel(panel);
		// A component derived from PanelScript satisfies this lookup, which is how alert, loading
		// and other subclasses work here. A prefab with no such component yields null, and the
		// next line throws.
		PanelScript panelScript = panel.GetComponent<PanelScript>();
		// Adding a null delegate leaves the existing invocation list unchanged, so omitted
		// callbacks are harmless. Any callbacks the prefab already carried are kept.
		panelScript.yesButtonDelegate+=iYesButtonDelegate;
		panelScript.closeButtonDelegate+=iCloseButtonDelegate;
		panelScript.noButtonDelegate+=iNoButtonDelegate;
		
		panelScript.SetTitle(iTitle);
		panelScript.SetDescription(iDescription);
		
		// Default labels for every panel. Wrappers such as CreateConfirmationPanel or
		// CreateUnrecoverableErrorPanel relabel the buttons after this call returns.
		panelScript.SetYesButtonText("OKAY");
		panelScript.SetNoButtonText("CANCEL");
		
		// Runs after the title and description are set, so sizing sees the final texts passed in
		// here.
		panelScript.AutoResizePanel();
		return panel;
	}
	
	/// <summary>
	/// Appends the panel and rebuilds the stack in one pass. Each surviving entry gets z =
	/// PANEL_BASE_Z - PANEL_DELTA_Z * its index among survivors. Example: the list holds [A,
	/// destroyed, B] and C is added. A gets BASE, B gets BASE - DELTA, and C gets BASE - 2*DELTA,
	/// so the gap left by the destroyed entry closes. The newest panel always ends with the largest
	/// offset from the base.
	/// </summary>
	public static void AddPanel(GameObject panel)
	{
		allPanels.Add(panel);
		List<GameObject> validPanels = new List<GameObject>();
		for (int i = 0; i < allPanels.Count; i++)
		{
			// Unity's overloaded null test also catches objects that were destroyed but are still
			// referenced, so closed panels drop out here.
			if (allPanels[i] != null)
			{
				var pos = allPanels[i].transform.position;
				// Uses the count of survivors so far as the index, which keeps the depths
				// contiguous even when destroyed entries are skipped.
				pos.z = GHConst.PANEL_BASE_Z - GHConst.PANEL_DELTA_Z * validPanels.Count;
				allPanels[i].transform.position = pos;
				validPanels.Add(allPanels[i]);
			}
		}
		// Replaces the list with the compacted copy, so later counts, including GetCurrentPanelZ,
		// only include panels alive at this point.
		allPanels = validPanels;
	}
	
	/// <summary>
	/// Returns the z that the next added panel would get, as long as no panel was destroyed since
	/// the last AddPanel. Destroyed entries still count until a compaction. Example: with two
	/// entries the result is PANEL_BASE_Z - 2 * PANEL_DELTA_Z.
	/// </summary>
	public static float GetCurrentPanelZ()
	{
		return GHConst.PANEL_BASE_Z - GHConst.PANEL_DELTA_Z * allPanels.Count;
	}
	
	/// <summary>
	/// A single-button alert: no "no" callback is passed, the no button is hidden, and yes reads
	/// OKAY. Closing runs iCloseButtonDelegate if one is given.
	/// </summary>
	public AlertPanelScript CreateAlertPanel(string iTitle = "", string iDescription = "", System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject panel = CreatePanel(alertPanelPrefab, Vector2.zero, iTitle, iDescription, iYesButtonDelegate, null, iCloseButtonDelegate);
		AlertPanelScript panelScript = panel.GetComponent<AlertPanelScript>();
                		
		panelScript.SetYesButtonText("OKAY");
		panelScript.HideNoButton();
		
		return panelScript;
	}

	/// <summary>
	/// The only button quits the application. Application.Quit does nothing in the editor, so there
	/// the panel simply stays open.
	/// </summary>
	public AlertPanelScript CreateUnrecoverableErrorPanel(string iTitle = "", string iDescription = "")
	{
		GameObject panel = CreatePanel(alertPanelPrefab, Vector2.zero, iTitle, iDescription, delegate(PanelScript p){ Application.Quit();}, null, null);
		AlertPanelScript panelScript = panel.GetComponent<AlertPanelScript>();

		panelScript.SetYesButtonText("QUIT");
		panelScript.HideNoButton();
		// Blocks closing, so quitting is the only way to leave the panel.
		panelScript.MakePanelNotClosable();
		return panelScript;
	}

	/// <summary>
	/// Loads its prefab from Resources on every call. If the path is missing, the cast gives null
	/// and Instantiate inside CreatePanel fails.
	/// </summary>
	public ScrollTextPanelScript CreateScrollTextPanel(string iTitle = "", string iDescription = "", System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject scrollTextPanelPrefab = Resources.Load("Prefabs/ScrollTextPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(scrollTextPanelPrefab, Vector2.zero, iTitle, iDescription, iYesButtonDelegate, null, iCloseButtonDelegate);
		ScrollTextPanelScript panelScript = panel.GetComponent<ScrollTextPanelScript>();
                		
		panelScript.SetYesButtonText("OKAY");
		panelScript.HideNoButton();
		
		return panelScript;
	}
	
	/// <summary>
	/// No "no" callback can be supplied. The no button stays visible with the default CANCEL label
	/// unless hideNo is true, and yes keeps OKAY from CreatePanel.
	/// </summary>
	public AlertPanelScript CreateSmallConfirmationPanel(string iTitle = "", string iDescription = "", System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null, bool hideNo = false)
	{
		GameObject prefab = Resources.Load("Prefabs/SmallConfirmationPanel") as GameObject;
		GameObject panel = CreatePanel(prefab, Vector2.zero, iTitle, iDescription, iYesButtonDelegate, null, iCloseButtonDelegate);
		
		AlertPanelScript panelScript = panel.GetComponent<AlertPanelScript>();
		if (hideNo)
		{
			panelScript.HideNoButton();
		}
		return panelScript;
	}
	
	/// <summary>
	/// The two-choice version of the alert prefab. Both buttons keep their callbacks and are
	/// relabelled YES/NO, overriding the OKAY/CANCEL defaults.
	/// </summary>
	public AlertPanelScript CreateConfirmationPanel(string iTitle = "", string iDescription = "", System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iNoButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject panel = CreatePanel(alertPanelPrefab, Vector2.zero, iTitle, iDescription, iYesButtonDelegate, iNoButtonDelegate, iCloseButtonDelegate);
		AlertPanelScript panelScript = panel.GetComponent<AlertPanelScript>();
                		
		panelScript.SetYesButtonText("YES");
		panelScript.SetNoButtonText("NO");
		
		return panelScript;
	}
	
	/// <summary>
	/// Passes the WWW request straight to the panel's Init after the usual setup. What the panel
	/// does with the request lives in LoadingPanelScript.
	/// </summary>
	public LoadingPanelScript CreateLoadingPanel(WWW request, string iTitle = "", string iDescription = "", System.Action<PanelScript> iYesButtonDelegate = null, System.Action<PanelScript> iNoButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject panel = CreatePanel(loadingPanelPrefab, Vector2.zero, iTitle, iDescription, iYesButtonDelegate, iNoButtonDelegate, iCloseButtonDelegate);
		LoadingPanelScript panelScript = panel.GetComponent<LoadingPanelScript>();
		panelScript.Init(request);
		
		return panelScript;
	}
		
	/// <summary>
	/// The title argument is passed to SetTitle as given. The description is left empty.
	/// </summary>
	public OptionsPanelScript CreateOptionsPanel()
    {
		GameObject optionsPanelPrefab = Resources.Load("Prefabs/OptionsPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(optionsPanelPrefab, Vector2.zero, "OPTIONS", string.Empty, null, null, null);
		OptionsPanelScript panelScript = panel.GetComponent<OptionsPanelScript>();
		return panelScript;
	}
	
	public SupportPanelScript CreateSupportPanel()
	{
		GameObject supportPanelPrefab = Resources.Load("Prefabs/SupportPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(supportPanelPrefab, Vector2.zero, "SUPPORT", "SUPPORT_DESC", null, null, null);
		SupportPanelScript panelScript = panel.GetComponent<SupportPanelScript>();

		return panelScript;
	}

	/// <summary>
	/// closeAction is a plain Action handed to the panel's Init, not registered as the PanelScript
	/// close delegate. It runs only when BankPanelScript invokes it.
	/// </summary>
	public BankPanelScript CreateBankPanel(Action closeAction)
	{
		GameObject prefab = Resources.Load("Prefabs/BankPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(prefab, Vector2.zero, "BANK", string.Empty, null, null, null);
		BankPanelScript panelScript = panel.GetComponent<BankPanelScript>();
		panelScript.Init(closeAction);
		
		return panelScript;
	}

	public PromptAccountPanelScript CreatePromptAccountPanel()
	{
		GameObject promptAccountPanelPrefab = Resources.Load("Prefabs/PromptAccountPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(promptAccountPanelPrefab, Vector2.zero, "PROMPT_ACCOUNT_TITLE", "PROMPT_ACCOUNT_DESC", null, null, null);
		PromptAccountPanelScript panelScript = panel.GetComponent<PromptAccountPanelScript>();
		
		return panelScript;
	}
	
	public MerchPanelScript CreateMerchPanel()
    {
		GameObject merchPanelPrefab = Resources.Load("Prefabs/MerchPanelPrefab") as GameObject;
		// Uses the short overload, so the panel gets empty texts and no callbacks.
		GameObject panel = CreatePanel(merchPanelPrefab);
		MerchPanelScript panelScript = panel.GetComponent<MerchPanelScript>();

		return panelScript;
	}
	
	public RequestSupportPanelScript CreateRequestSupportPanel()
	{
		GameObject requestSupportPanelPrefab = Resources.Load("Prefabs/RequestSupportPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(requestSupportPanelPrefab, Vector2.zero, "REQUEST_SUPPORT", "REQUEST_SUPPORT_DESC", null, null, null);
		RequestSupportPanelScript panelScript = panel.GetComponent<RequestSupportPanelScript>();
		
		return panelScript;
	}
	
	public LanguageSelectPanelScript CreateLanguageSelectPanel()
	{
		GameObject languageSelectPanelPrefab = Resources.Load("Prefabs/LanguageSelectPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(languageSelectPanelPrefab, Vector2.zero, "LANGUAGE", string.Empty, null, null, null);
		LanguageSelectPanelScript panelScript = panel.GetComponent<LanguageSelectPanelScript>();

		return panelScript;
	}
	
	public RateGamePanelScript CreateRateGamePanel()
	{
		GameObject rateGamePanelPrefab = Resources.Load("Prefabs/RateGamePanelPrefab") as GameObject;
		GameObject panel = CreatePanel(rateGamePanelPrefab, Vector2.zero, "RATE", string.Empty, null, null, null);
		RateGamePanelScript panelScript = panel.GetComponent<RateGamePanelScript>();
		
		return panelScript;
	}
	
	public TutorialPanelScript CreateTutorialPanel()
	{
		GameObject tutorialPanelPrefab = Resources.Load("Prefabs/TutorialPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(tutorialPanelPrefab, Vector2.zero, "TUTORIAL", string.Empty, null, null, null);
		TutorialPanelScript panelScript = panel.GetComponent<TutorialPanelScript>();
		
		return panelScript;
	}
	
	/// <summary>
	/// InitPanel runs only after CreatePanel has parented and stacked the panel, so initialisation
	/// sees it in place on the HUD.
	/// </summary>
	public StatsPanelScript CreateStatsPanel()
	{
		GameObject statsPanelPrefab = Resources.Load("Prefabs/StatsPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(statsPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		StatsPanelScript panelScript = panel.GetComponent<StatsPanelScript>();

		panelScript.InitPanel();

		return panelScript;
	}
	
	public StartupMessagePanelScript CreateStartupMessagePanel()
	{
		GameObject startupMessagePanelPrefab = Resources.Load("Prefabs/StartupMessagePanelPrefab") as GameObject;
		GameObject panel = CreatePanel(startupMessagePanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		StartupMessagePanelScript panelScript = panel.GetComponent<StartupMessagePanelScript>();
		
		return panelScript;
	}
	
	/// <summary>
	/// The close callback goes through CreatePanel. Initialize then fills the panel for the given
	/// helper.
	/// </summary>
	public HelperInfoPanel CreateHelperInfoPanel(HelperID ID, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject helperInfoPanelPrefab = Resources.Load("Prefabs/HelperInfoPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(helperInfoPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		HelperInfoPanel panelScript = panel.GetComponent<HelperInfoPanel>();

		panelScript.Initialize(ID);
		
		return panelScript;
	}
	
	/// <summary>
	/// Only a close callback is wired here. Any confirm behaviour comes from the panel script
	/// itself.
	/// </summary>
	public ConfirmDiscoverArtifactPanelScript CreateConfirmDiscoverArtifactPanel(System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject confirmDiscoverArtifactPanelPrefab = Resources.Load("Prefabs/ConfirmDiscoverArtifactPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(confirmDiscoverArtifactPanelPrefab, Vector2.zero, "ARTIFACTS", string.Empty, null, null, iCloseButtonDelegate);
		ConfirmDiscoverArtifactPanelScript panelScript = panel.GetComponent<ConfirmDiscoverArtifactPanelScript>();
		
		return panelScript;
	}
	
	/// <summary>
	/// Same pattern as the helper panel: create, then Initialize with the artifact ID.
	/// </summary>
	public ArtifactInfoPanel CreateArtifactInfoPanel(ArtifactID ID, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject artifactInfoPanelPrefab = Resources.Load("Prefabs/ArtifactInfoPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(artifactInfoPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		ArtifactInfoPanel panelScript = panel.GetComponent<ArtifactInfoPanel>();
		panelScript.Initialize(ID);
		
		return panelScript;
	}
	
	/// <summary>
	/// Two separately named salvage panels from different prefabs. This one and the next differ
	/// only in prefab path and component type.
	/// </summary>
	public EquipmentSalvagePanel CreateEquipmentSalvagePanel(System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject equipmentSalvagePanelPrefab = Resources.Load("Prefabs/EquipmentSalvagePanel") as GameObject;
		GameObject panel = CreatePanel(equipmentSalvagePanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		EquipmentSalvagePanel panelScript = panel.GetComponent<EquipmentSalvagePanel>();
		return panelScript;
	}
	public SalvageEquipmentPanelScript CreateSalvageEquipmentPanel(System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject salvageEquipmentPanelPrefab = Resources.Load("Prefabs/SalvageEquipmentPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(salvageEquipmentPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		SalvageEquipmentPanelScript panelScript = panel.GetComponent<SalvageEquipmentPanelScript>();
		return panelScript;
	}
	
	/// <summary>
	/// The amount, purchase type and item name are passed unchanged to Initialize after creation.
	/// </summary>
	public FundingPanelScript CreateFundingPanel(int amountNeeded, PurchaseType purchaseType, string itemName)
	{
		GameObject fundingPanelPrefab = Resources.Load("Prefabs/FundingPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(fundingPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		FundingPanelScript panelScript = panel.GetComponent<FundingPanelScript>();
		
		panelScript.Initialize(amountNeeded, purchaseType, itemName);
		
		return panelScript;
	}
	
	/// <summary>
	/// Initialize receives the skill ID after the panel is stacked, and the close callback is wired
	/// by CreatePanel.
	/// </summary>
	public ActiveSkillPanelScript CreateActiveSkillPanel(ActiveSkillID skillID, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject activeSkillPanelPrefab = Resources.Load("Prefabs/ActiveSkillPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(activeSkillPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		ActiveSkillPanelScript panelScript = panel.GetComponent<ActiveSkillPanelScript>();
		panelScript.Initialize(skillID);
		
		return panelScript;
	}

	/// <summary>
	/// Accepts only the four listed rewards. Any other value opens an internal-error alert and
	/// returns null, so callers must handle a null result.
	/// </summary>
	public FairyPanelScript CreateFairyPanel(FairyReward fairyReward, System.Action<PanelScript> yesButtonDelegate, System.Action<PanelScript> noButtonDelegate )
	{
		if(fairyReward == FairyReward.VideoAdsCoins ||
		   fairyReward == FairyReward.VideoAdsDiamonds ||
		   fairyReward == FairyReward.VideoAdsManaRefill ||
		   fairyReward == FairyReward.ActiveSkillHandMidas)
		{
			GameObject fairyPanelPrefab = Resources.Load("Prefabs/FairyPanelPrefab") as GameObject;
			// The yes and no callbacks go to this panel. InitFairyPanelScript then configures it
			// for the chosen reward.
			GameObject panel = CreatePanel(fairyPanelPrefab, Vector2.zero, string.Empty, string.Empty, yesButtonDelegate, noButtonDelegate, null);
			FairyPanelScript panelScript = panel.GetComponent<FairyPanelScript>();
			
			panelScript.InitFairyPanelScript(fairyReward);
			
			return panelScript;
		} else {
			CreateAlertPanel("Internal Error", "fairy reward is not a video reward but calling the Video Reward Panel");
			return null;
		}
	}
	
	/// <summary>
	/// Creates the panel once and caches it. Later calls reactivate its mainContainer instead of
	/// instantiating, so they skip CreatePanel. That means no restacking through AddPanel, and the
	/// iCloseButtonDelegate of later calls is not attached. If the cached object was destroyed,
	/// Unity's null test is true and a new panel is built.
	/// </summary>
	public SkillTreePanelScript CreateSkillTreePanel(int startingSkillIndex = 0, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		if(skillTreePanel == null)
		{
			GameObject skillTreePanelPrefab = Resources.Load("Prefabs/SkillTreePanel") as GameObject;
			GameObject panel = CreatePanel(skillTreePanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
            skillTreePanel = panel.GetComponent<SkillTreePanelScript>();
        } else {
            skillTreePanel.mainContainer.SetActive(true);
        }
        // Runs on both the new and the reused path, so the starting skill index is applied on
        // every call.
        skillTreePanel.Init(startingSkillIndex);
        return skillTreePanel;
    }

	public ClanMainPanelScript CreateClanMainPanel()
	{
		// Vector3.zero converts implicitly to the Vector2 parameter. The clan panels therefore use
		// the same centred placement as the Vector2.zero callers.
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanMainPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanMainPanelScript panelScript = panel.GetComponent<ClanMainPanelScript>();
		
		return panelScript;
	}

	public ClanInfoPanel CreateClanInfoPanel(Clan clan)
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanInfoPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanInfoPanel panelScript = panel.GetComponent<ClanInfoPanel>();
		panelScript.Init(clan);
		
		return panelScript;
	}

	public ClanMemberInfoPanel CreateMemberInfoPanel(ClanMember clanMember, bool showKickPromoteDemoteButtons = false)
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanMemberInfoPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanMemberInfoPanel panelScript = panel.GetComponent<ClanMemberInfoPanel>();
		// The flag that shows the kick, promote and demote buttons is forwarded to Init. Its
		// default of false hides them unless a caller opts in.
		panelScript.Init(clanMember, showKickPromoteDemoteButtons);
		
		return panelScript;
	}

	public ClanMemberListPanelScript CreateClanMemberListPanel(string clanCode = null, bool forceHideLeaveClanButton = false, bool showKickPromoteDemoteButtons = false)
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanMemberListPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanMemberListPanelScript panelScript = panel.GetComponent<ClanMemberListPanelScript>();
		// A null clanCode is forwarded as is. How Init treats it is decided by
		// ClanMemberListPanelScript.
		panelScript.Init(clanCode, forceHideLeaveClanButton, showKickPromoteDemoteButtons);
		
		return panelScript;
	}

	public ClanSearchPanel CreateClanSearchPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanSearchPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanSearchPanel panelScript = panel.GetComponent<ClanSearchPanel>();
		
		return panelScript;
	}

	public ClanFindPanel CreateClanFindPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanFindPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanFindPanel panelScript = panel.GetComponent<ClanFindPanel>();
		
		return panelScript;
	}

	public ClanChatPanel CreateClanChatPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanChatPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanChatPanel panelScript = panel.GetComponent<ClanChatPanel>();
		
		return panelScript;
	}

	public ClanCreatePanel CreateClanCreatePanel(bool isSetting)
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanCreatePanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanCreatePanel panelScript = panel.GetComponent<ClanCreatePanel>();
		// isSetting is forwarded to Init, so the same prefab serves both of the panel's modes.
		panelScript.Init(isSetting);

		return panelScript;
	}

	/// <summary>
	/// The panel is built only inside the server callback, so this method returns whatever
	/// panelScript holds at return time. If the response arrives after the method returns, the
	/// caller gets null and the panel appears later. Calls made while a request is pending do
	/// nothing and also return null.
	/// </summary>
	public ClanDungeonPanel CreateClanDungeonPanel()
	{
		ClanDungeonPanel panelScript = null;
		if (canCreatePanel == true)
		{
			canCreatePanel = false;
			ServerAPI.DungeonContributions(delegate (ServerResponse response)
			{
				// Reopens the gate on every response, success or failure. On failure no panel is
				// created and nothing is shown here.
				canCreatePanel = true;
				if (response.IsSuccess == true)
				{
					GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanDungeonPanel") as GameObject, Vector3.back * 50f, string.Empty, string.Empty, null, null, null);
					panelScript = panel.GetComponent<ClanDungeonPanel>();
					// The server response is handed to the panel, so the panel is filled from the
					// fetched contributions.
					panelScript.InitPanel(response);
				}
			}, null);
		}
		return panelScript;
	}

	public ClanChooseIconPanelScript CreateClanChooseIconPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanChooseIconPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanChooseIconPanelScript panelScript = panel.GetComponent<ClanChooseIconPanelScript>();
		
		return panelScript;
	}

	public PanelScript CreateClanMessagePanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanMessagePanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		// Message and password panels have no specific script type here, so the base PanelScript
		// is returned.
		PanelScript panelScript = panel.GetComponent<PanelScript>();
		
		return panelScript;
	}

	public PanelScript CreateClanPasswordPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanPasswordPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		PanelScript panelScript = panel.GetComponent<PanelScript>();
		
		return panelScript;
	}

	public ClanLeaderboardPanel CreateClanLeaderboardPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ClanPrefabs/ClanLeaderboardPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanLeaderboardPanel panelScript = panel.GetComponent<ClanLeaderboardPanel>();
		
		return panelScript;
	}

	public TournamentJoinPanelScript CreateTournamentJoinPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/TournamentJoinPanelPrefab") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		TournamentJoinPanelScript panelScript = panel.GetComponent<TournamentJoinPanelScript>();
		
		return panelScript;
	}

	public TournamentLeaderboardPanelScript CreateTournamentLoaderboardPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/TournamentLeaderboardPanelPrefab") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		TournamentLeaderboardPanelScript panelScript = panel.GetComponent<TournamentLeaderboardPanelScript>();
		
		return panelScript;
	}

	public TournamentAllRewardsPanelScript CreateTournamentAllRewardsPanel(System.Action<PanelScript> onPanelClose = null)
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/TournamentAllRewardsPanelPrefab") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		TournamentAllRewardsPanelScript panelScript = panel.GetComponent<TournamentAllRewardsPanelScript>();

		// Attaching the callback after CreatePanel has the same effect as passing it as the close
		// delegate. A null value changes nothing.
		panelScript.closeButtonDelegate += onPanelClose;

		return panelScript;
	}

	public ShopPanelScript CreateShopPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/ShopPanelPrefab") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		ShopPanelScript panelScript = panel.GetComponent<ShopPanelScript>();
		// Init is called with no arguments right after creation. The shop panel sets up its own
		// contents.
		panelScript.Init();

		return panelScript;
	}
	
	public HelperWeaponPanelScript CreateHelperWeaponPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/HelperWeaponPanel") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		HelperWeaponPanelScript panelScript = panel.GetComponent<HelperWeaponPanelScript>();
		panelScript.Init();

		return panelScript;
	}

	public DailyRewardPanelScript CreateDailyRewardPanel(System.Action onCollectAction = null)
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/DailyRewardPanelPrefab") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		DailyRewardPanelScript panelScript = panel.GetComponent<DailyRewardPanelScript>();

		// onCollectAction is a plain Action passed to Init, separate from the PanelScript button
		// delegates.
		panelScript.Init(onCollectAction);
		return panelScript;
	}
	
	public PetInfoPanelScript CreatePetInfoPanel(PetID ID, System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject petInfoPanelPrefab = Resources.Load("Prefabs/PetPrefabs/PetScrollList/PetInfoPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(petInfoPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		PetInfoPanelScript panelScript = panel.GetComponent<PetInfoPanelScript>();
		
		// Uses the nested PetPrefabs resource path, and the panel is filled through Initialize
		// with the pet ID.
		panelScript.Initialize(ID);
		
		return panelScript;
	}

	public PrestigePanelScript CreatePrestigePanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/PrestigePanelPrefab") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		PrestigePanelScript panelScript = panel.GetComponent<PrestigePanelScript>();
		
		return panelScript;
	}

	public PrestigeWarningPanelScript CreatePrestigeWarningPanel()
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/PrestigeWarningPanelPrefab") as GameObject, Vector3.zero, string.Empty, string.Empty, null, null, null);
		PrestigeWarningPanelScript panelScript = panel.GetComponent<PrestigeWarningPanelScript>();
		
		return panelScript;
	}

	/// <summary>
	/// The same callback is attached to both close and yes, so either button runs it once. The
	/// description is replaced by a rich-text string: a coloured, larger localized title, a line
	/// break, then the smaller localized body.
	/// </summary>
	public AlertPanelScript CreateBossBattleFailedPanel(System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject bossBattleFailedPanelPrefab = Resources.Load("Prefabs/BossBattleFailedPanel") as GameObject;
		GameObject panel = CreatePanel(bossBattleFailedPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		AlertPanelScript panelScript = panel.GetComponent<AlertPanelScript>();
		panelScript.closeButtonDelegate+=iCloseButtonDelegate;
		panelScript.yesButtonDelegate+=iCloseButtonDelegate;
		string message = "<#ffa030>" +"<size=4>" + LocalizationModel.GetLocalizedString("BOSS_TUTORIAL_TITLE") + "\n</color>" + "<size=3.2>" + LocalizationModel.GetLocalizedString("BOSS_TUTORIAL_DESC");
		panelScript.SetDescription(message);
		
		return panelScript;
	}
	
	public AlertPanelScript CreateInactiveGoldPanel(System.Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject inactiveGoldPanelPrefab = Resources.Load("Prefabs/InactiveGoldPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(inactiveGoldPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		AlertPanelScript panelScript = panel.GetComponent<AlertPanelScript>();
		// The same pattern as the boss panel: close and yes both run the given callback, and the
		// texts come from the prefab.
		panelScript.closeButtonDelegate+=iCloseButtonDelegate;
		panelScript.yesButtonDelegate+=iCloseButtonDelegate;

		return panelScript;
	}
	
	public LoreBookScript CreateLoreBookPanel(string selectedHelperId = "")
	{
		GameObject loreBookPanelPrefab = Resources.Load("Prefabs/LoreBookPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(loreBookPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		LoreBookScript panelScript = panel.GetComponent<LoreBookScript>();
		// An empty selectedHelperId is the default and is passed unchanged to InitPanel.
		panelScript.InitPanel(selectedHelperId);
		
		return panelScript;
	}

	/// <summary>
	/// iSaveSuccessButtonDelegate is not a button delegate of CreatePanel. It goes to the panel's
	/// Init together with forceInput, and only the close callback is wired the usual way.
	/// </summary>
	public PlayerPanelScript CreatePlayerPanel(System.Action<PanelScript> iSaveSuccessButtonDelegate = null, System.Action<PanelScript> iCloseButtonDelegate = null, bool forceInput = false)
	{
		GameObject panel = CreatePanel(Resources.Load("Prefabs/PlayerPanel") as GameObject, Vector2.zero, string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		PlayerPanelScript playerPanelScript = panel.GetComponent<PlayerPanelScript>();
		playerPanelScript.Init(iSaveSuccessButtonDelegate, forceInput);

		// Adjusted after Init, in the HUD's local space. The vertical offset and the uniform scale
		// each come from GHTool.ConvertBaseOnAspect given two figures, so the layout depends on
		// the screen aspect.
		panel.transform.localPosition += new Vector3(0, GHTool.ConvertBaseOnAspect(3.5f, 2.84f), 0);
		float scale = GHTool.ConvertBaseOnAspect(1f, 0.7f);
		panel.transform.localScale = new Vector3(scale, scale, scale);

		return playerPanelScript;
	}

	public ShopItemInfoPanelScript CreateShopItemInfoPanel(ShopItemInfo shopItemInfo, tk2dSpriteCollectionData collection)
	{
		GameObject shopItemInfoPanelPrefab = Resources.Load("Prefabs/ShopItemInfoPrefab") as GameObject;
		GameObject panel = CreatePanel(shopItemInfoPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		ShopItemInfoPanelScript panelScript = panel.GetComponent<ShopItemInfoPanelScript>();
		// The sprite collection goes to Init together with the item info, so the panel can draw
		// the item from it.
		panelScript.Init(shopItemInfo, collection);

		return panelScript;
	}

	public ShopChestInfoPanelScript CreateShopChestInfoPanel(int chestIndex, int cost, ShopChestInfo shopChestInfo)
	{
		GameObject shopChestInfoPanelPrefab = Resources.Load("Prefabs/ShopChestInfoPanelPrefab") as GameObject;
		GameObject panel = CreatePanel(shopChestInfoPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
		ShopChestInfoPanelScript panelScript = panel.GetComponent<ShopChestInfoPanelScript>();
		// The chest index, cost and chest info are passed unchanged to Init after creation.
		panelScript.Init(chestIndex, cost, shopChestInfo);

		return panelScript;
	}
}
