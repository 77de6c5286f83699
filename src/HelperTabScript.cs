/*
 * Builds and runs the helper tab: a scroll list of helper rows, a header showing total helper DPS,
 * a gold counter, badges for unread story and newly collected helper weapons, and a sliding bar
 * for choosing how many upgrades a purchase buys. Awake subscribes handlers to singleton events
 * and OnDestroy removes the same set. On game load the list is cleared and filled once; after
 * that, gold changes add rows as helpers become affordable. The multiplier bar slides via named
 * coroutines, with isMultiplierMoving blocking overlapping slides and a cooldown hiding the bar on
 * its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HelperTabScript : Singleton<HelperTabScript> {
	public GameObject content;
	/// <summary>
	/// Static, so the unread-story state outlives this instance; Awake uses it to set the badge on
	/// a new tab.
	/// </summary>
	public static bool isUnreadStory = false;
	public GameObject listItemPrefab;

	/// <summary>
	/// IDs of the helpers currently shown as rows; AddHelperListItem checks it to skip duplicates,
	/// and ClearScrollList empties it.
	/// </summary>
	private List<HelperID> containedHelperInfos;
	/// <summary>
	/// Seconds the multiplier bar stays open before MultiplierBarCooldown hides it.
	/// </summary>
	public float multiplierBarCooldown = 5f;
	/// <summary>
	/// Upgrade cost of the cheapest unowned helper the player could not afford at the last
	/// Populate; CheckGold repopulates only once gold reaches it. It stays double.MaxValue when no
	/// such helper exists.
	/// </summary>
	private double lowestPurchaseCost;

	/// <summary>
	/// True only after a show slide has finished, and false again after a hide slide finishes; the
	/// x1/x10/x100/Max handlers ignore taps unless it is true.
	/// </summary>
	private bool isMultiplierShowing;
	/// <summary>
	/// True while a show or hide slide runs; pressMultiplierButton ignores taps until it clears.
	/// </summary>
	private bool isMultiplierMoving;

	public TMPro.TextMeshPro helperTabHeader;
	public TMPro.TextMeshPro coinText; 

	public GameObject multiplierBar;
	public Vector3 multiplierBarShowPosition;
	public Vector3 multiplierBarHidePosition;
	public float timeToMoveMultiplierBar;

	public tk2dUIItem x1Button;
	public tk2dUIItem x10Button;
	public tk2dUIItem x100Button;
	public tk2dUIItem maxButton;
	public tk2dUIItem multiplierButton;	
	public tk2dSprite x1ButtonSprite;
	public tk2dSprite x10ButtonSprite;
	public tk2dSprite x100ButtonSprite;
	public tk2dSprite maxButtonSprite;

	public TMPro.TextMeshPro x1ButtonText;
	public TMPro.TextMeshPro x10ButtonText;
	public TMPro.TextMeshPro x100ButtonText;
	public TMPro.TextMeshPro maxButtonText;
	public TMPro.TextMeshPro mulitplierText;

	public tk2dUIItem storyButton;
	public GameObject storyNewIcon;

	public tk2dUIItem statsButton;

	public tk2dUIItem helperWeaponPanelButton;
	public GameObject newHelperWeaponIcon;


	//all helper panel list items, whether they are contained in the scrollview or not
	private Dictionary<HelperID,HelperPanelListItem> allHelperListItems = new Dictionary<HelperID,HelperPanelListItem>(GHComparers.HelperIDComparer);

	void Awake () {
		InstanceController.RegisterInstance(this);
		// Start hidden so the first tap on the multiplier button runs the show slide from the hide
		// position.
		multiplierBar.transform.localPosition = multiplierBarHidePosition;
		containedHelperInfos = new List<HelperID>();
		//event registrations

		Singleton<GameController>.instance.GameLoadedDelegate += PopulateOnStartup;
		// GameLoadedDelegate handlers are added in this order, so the list is filled before the
		// bar, header and coin text are set.
		Singleton<GameController>.instance.GameLoadedDelegate += SetMultiplierBar;
		Singleton<GameController>.instance.GameLoadedDelegate += SetTabHeaderText;
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;

		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
		Singleton<PlayerModel>.instance.GoldChangedDelegate += CheckGold;
		statsButton.OnClick += StatsButtonClick;

		x1Button.OnClick+=pressX1Button;
		x10Button.OnClick+=pressX10Button;
		x100Button.OnClick+=pressX100Button;
		maxButton.OnClick+=pressMaxButton;
		multiplierButton.OnClick+=pressMultiplierButton;
		Singleton<HelperWeaponController>.instance.newlyCollectedWeaponsChangedDelegate += newHelperWeaponIconSet;
		Singleton<HelperModel>.instance.AllHelperDPSChangedDelegate+=SetTabHeaderText;
		helperWeaponPanelButton.OnClick += OpenHelperWeaponPanel;
		Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += SetMultiplierBar;

		Singleton<HelperModel>.instance.UpdateNewIconStoryDelegate += UpdateNewIconStory;
		storyButton.OnClick += StoryButtonHandler;

		// newHelperWeaponIconSet(0) below hides the weapon badge until HelperWeaponController
		// reports its real count.
		storyNewIcon.SetActive(isUnreadStory);
		newHelperWeaponIconSet(0);
	}

	void Start() {
		LanguageChanged( LocalizationModel.currentLanguage );
	}

	/// <summary>
	/// The singletons outlive this tab, so every subscription made in Awake is removed here.
	/// </summary>
	void OnDestroy() {
		ClearScrollList();
		//stop listening for events
		Singleton<GameController>.instance.GameLoadedDelegate -= PopulateOnStartup;
		Singleton<GameController>.instance.GameLoadedDelegate -= SetMultiplierBar;
		Singleton<GameController>.instance.GameLoadedDelegate -= SetTabHeaderText;
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;

		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
		Singleton<PlayerModel>.instance.GoldChangedDelegate -= CheckGold;
		x1Button.OnClick-=pressX1Button;
		x10Button.OnClick-=pressX10Button;
		x100Button.OnClick-=pressX100Button;
		maxButton.OnClick-=pressMaxButton;
		multiplierButton.OnClick-=pressMultiplierButton;
		Singleton<HelperModel>.instance.AllHelperDPSChangedDelegate-=SetTabHeaderText;
		Singleton<HelperWeaponController>.instance.newlyCollectedWeaponsChangedDelegate -= newHelperWeaponIconSet;
		helperWeaponPanelButton.OnClick -= OpenHelperWeaponPanel;
		Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= SetMultiplierBar;
		Singleton<HelperModel>.instance.UpdateNewIconStoryDelegate -= UpdateNewIconStory;

		statsButton.OnClick -= StatsButtonClick;
		storyButton.OnClick -= StoryButtonHandler;
	}

	//this gets called only once, currently at start. It populates and formats the scroll list the first time, after this point the scroll list gets repopulated as necessary by other event handlers
	private void PopulateOnStartup() {
		ClearScrollList();
		Populate();
	}

	private void ClearScrollList() {
		//get rid of any list items from last time
		HelperPanelListItem[] oldListItems = content.GetComponentsInChildren<HelperPanelListItem>();
		for(int i=0;i<oldListItems.Length;++i) {
			Destroy(oldListItems[i].gameObject);
		}
		containedHelperInfos.Clear();
	}

	/// <summary>
	/// Matches the HelperInfo-taking signature of AllHelperDPSChangedDelegate; the argument is
	/// ignored because the header shows the total over all helpers.
	/// </summary>
	private void SetTabHeaderText(HelperInfo notUsed) {
		SetTabHeaderText();
	}

	private void SetTabHeaderText() {
		helperTabHeader.text = GHTool.ShowDoubleInShortString(Singleton<HelperModel>.instance.GetAllHelperDPS()) + " <color=#9E9E9E>" + (LocalizationModel.GetLocalizedString("HELPER_DPS")) + "</color>";
	}

	private void GameLoadedHandler() {
		// Gold is floored before formatting so the counter shows whole coins.
		coinText.text = "<sprite=\"textSprites\" index=9> " + GHTool.ShowDoubleInShortString(System.Math.Floor(Singleton<PlayerModel>.instance.gold));
		SetTabHeaderText();
	}

	/// <summary>
	/// Reapplies the current language's font to every label and rebuilds the localized texts. The
	/// switch sets only the "BUY" label for the stored upgrade amount; button tints are left as
	/// they are.
	/// </summary>
	private void LanguageChanged( Language arg ) {
		Singleton<LocalizationModel>.instance.SetFont(helperTabHeader);
		Singleton<LocalizationModel>.instance.SetFont(coinText);
		Singleton<LocalizationModel>.instance.SetFont(x1ButtonText);
		Singleton<LocalizationModel>.instance.SetFont(x10ButtonText);
		Singleton<LocalizationModel>.instance.SetFont(x100ButtonText);
		Singleton<LocalizationModel>.instance.SetFont(maxButtonText);
		Singleton<LocalizationModel>.instance.SetFont(mulitplierText);
		SetTabHeaderText();
		maxButtonText.text = LocalizationModel.GetLocalizedString("MAX");
		switch (Singleton<OptionsController>.instance.upgradeAmount) {
		case UpgradeAmount.Upgrade1:
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x1";
			break;
		case UpgradeAmount.Upgrade10:
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x10";
			break;
		case UpgradeAmount.Upgrade100:
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x100";
			break;
		case UpgradeAmount.UpgradeMax:
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " " + LocalizationModel.GetLocalizedString("MAX");
			break;
		}    
	}

	/// <summary>
	/// Adds rows without clearing the list first; AddHelperListItem drops IDs that are already
	/// shown. Example with 100 gold and unowned helpers costing 50, 200 and 300 in sorted order: 50
	/// gets a row, 200 becomes lowestPurchaseCost, and 300 is skipped. A single 200 row is then
	/// appended as a preview. Because the test is &lt;=, a later helper with the same cost replaces
	/// an earlier one.
	/// </summary>
	private void Populate() {
		//this is all the helpers, some of which might not be displayed
		List<HelperInfo> sortedHelperInfos = Singleton<HelperModel>.instance.GetAllHelperInfosSorted();	
		//keep track of lowest unpurchased helper that player can't afford - we will add one of these to the scroll list at the end so player can see what their next investment could be
		HelperInfo lowestPriceNotPurchasedInfo = null;
		lowestPurchaseCost = double.MaxValue;

		for(int i=0;i<sortedHelperInfos.Count;++i) {
			//helper is purchased or can be bought already
			if(sortedHelperInfos[i].level > 0 || (sortedHelperInfos[i].GetUpgradeCost(1) <= Singleton<PlayerModel>.instance.gold)) {
				AddHelperListItem(sortedHelperInfos[i].ID);
			} else if(sortedHelperInfos[i].level == 0 && sortedHelperInfos[i].GetUpgradeCost(1) <= lowestPurchaseCost) {
				lowestPurchaseCost = sortedHelperInfos[i].GetUpgradeCost(1);
				lowestPriceNotPurchasedInfo = sortedHelperInfos[i];
			}
		}

		//show the lowest priced helper that player can't buy right now
		if(lowestPriceNotPurchasedInfo != null) {
			AddHelperListItem(lowestPriceNotPurchasedInfo.ID);
		}
	}


	//checks to see if amount of gold has exceeded the cost of the lowest helper not purchased
	//if so, populate so that this helper will show up in scroll  list
	private void CheckGold(double goldAmount) {
		coinText.text = "<sprite=\"textSprites\" index=9> " + GHTool.ShowDoubleInShortString(goldAmount, true);
		if(goldAmount < lowestPurchaseCost) {
			return;
		}

		Populate();
	}

	/// <summary>
	/// The row is created from the prefab, bound to the helper, and given the tab's story badge. It
	/// is parented without keeping world position, and z is forced to 0 so it sits in the content's
	/// plane.
	/// </summary>
	private void AddHelperListItem(HelperID h) {
		//make sure this hasn't already been added
		if(containedHelperInfos.Contains(h)) {
			return;
		}

		containedHelperInfos.Add(h);

		HelperPanelListItem inst = Instantiate(listItemPrefab).GetComponent<HelperPanelListItem>();
		inst.Initialize(h);	
		inst.storyNewIcon = storyNewIcon;
		inst.gameObject.transform.SetParent(content.transform,false);
		inst.gameObject.transform.localPosition = new Vector3(inst.gameObject.transform.localPosition.x,inst.gameObject.transform.localPosition.y,0);

		// Indexer assignment, so re-adding an ID after ClearScrollList replaces the earlier entry.
		allHelperListItems[h] = inst;
	}

	/// <summary>
	/// Returns null for a helper whose row was never created.
	/// </summary>
	public HelperPanelListItem GetHelperListItem(HelperID helperID) {
		if(allHelperListItems.ContainsKey(helperID)) {
			return allHelperListItems[helperID];
		}

		return null;
	}

	private void newHelperWeaponIconSet(int numWeapons) {
		if(numWeapons > 0) {
			newHelperWeaponIcon.SetActive(true);
		} else {
			newHelperWeaponIcon.SetActive(false);
		}
	}


	private void OpenHelperWeaponPanel() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		// After the panel opens, clearing the newly collected list fires
		// newlyCollectedWeaponsChangedDelegate with 0, which hides the badge.
		PanelModel.instance.CreateHelperWeaponPanel();
		Singleton<HelperWeaponController>.instance.ClearNewlyCollectedWeapons();
	}

	private void StatsButtonClick() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		PanelModel.instance.CreateStatsPanel();
	}

	private void StoryButtonHandler() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		// Cleared on the static flag as well, so a recreated tab also starts without the badge.
		isUnreadStory = false;
		storyNewIcon.SetActive(false);
		PanelModel.instance.CreateLoreBookPanel(string.Empty);
	}

	private void UpdateNewIconStory() {
		isUnreadStory = true;
		storyNewIcon.SetActive(true);
	}


	/// <summary>
	/// Resets all four button sprites to the unselected tint, then highlights the one for amt and
	/// rewrites the "BUY" label. The choice is stored through OptionsController, and an open bar is
	/// closed.
	/// </summary>
	void pressNumUpgradesButton(UpgradeAmount amt) {
		x1ButtonSprite.color = new Color(27f/255f,42f/255f,46f/255f);
		x10ButtonSprite.color = new Color(27f/255f,42f/255f,46f/255f);
		x100ButtonSprite.color = new Color(27f/255f,42f/255f,46f/255f);
		maxButtonSprite.color = new Color(27f/255f,42f/255f,46f/255f);
		switch (amt) {
		case UpgradeAmount.Upgrade1:
			x1ButtonSprite.color = new Color(93/255f, 114f/255f, 118f/255f);
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x1";
			break;
		case UpgradeAmount.Upgrade10:
			x10ButtonSprite.color = new Color(93/255f, 114f/255f, 118f/255f);
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x10";
			break;
		case UpgradeAmount.Upgrade100:
			x100ButtonSprite.color = new Color(93/255f, 114f/255f, 118f/255f);
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " x100";
			break;
		case UpgradeAmount.UpgradeMax:
			mulitplierText.text = LocalizationModel.GetLocalizedString("BUY") + " " + LocalizationModel.GetLocalizedString("MAX");
			maxButtonSprite.color = new Color(93/255f, 114f/255f, 118f/255f);
			break;
		}
		Singleton<OptionsController>.instance.SetNumUpgrades(amt);
		if (isMultiplierShowing)
			StartCoroutine("HideMultiplierBar");
	}

	/// <summary>
	/// On load and on UpgradeAmountChangedDelegate, restores the highlight and label from the
	/// stored upgrade amount.
	/// </summary>
	private void SetMultiplierBar() {
		pressNumUpgradesButton(Singleton<OptionsController>.instance.upgradeAmount);
	}

	public void pressMultiplierButton() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		// only allow one transition at a time please...
		if (isMultiplierMoving)
			return;
		
		// Named StartCoroutine calls are used so HideMultiplierBar can stop MultiplierBarCooldown
		// by name.
		if (isMultiplierShowing)
			StartCoroutine("HideMultiplierBar");
		else
			StartCoroutine("ShowMultiplierBar");
	}

	/// <summary>
	/// Counts down with frame deltas and then starts the hide slide. HideMultiplierBar stops this
	/// timer, so a manual hide does not trigger a second one later.
	/// </summary>
	IEnumerator MultiplierBarCooldown() {
		float timeLeft = multiplierBarCooldown;
		while (timeLeft > 0) {
			timeLeft-=Time.deltaTime;
			yield return null;
		}
		StartCoroutine("HideMultiplierBar");
	}

	IEnumerator ShowMultiplierBar() {
		// The auto-hide timer starts together with the slide, so its countdown includes the slide
		// time.
		StartCoroutine("MultiplierBarCooldown");
		isMultiplierMoving = true;
		
		// display multiplier bar!
		if (!isMultiplierShowing) {
			float frac = 0f;
			while (frac < 1) {
				// Progress grows by frame time over timeToMoveMultiplierBar. Example: 0.25 s at 60
				// fps is about 15 frames. Vector3.Lerp clamps frac above 1, and the line after the
				// loop snaps to the exact end position.
				frac += (Time.deltaTime)/timeToMoveMultiplierBar;
				multiplierBar.transform.localPosition = Vector3.Lerp(multiplierBarHidePosition,multiplierBarShowPosition,frac);
				yield return null;
			}
			yield return null;
			multiplierBar.transform.localPosition = multiplierBarShowPosition;
			// Set only after the slide, so the option buttons stay inactive while the bar is
			// moving.
			isMultiplierShowing = true;
		}
		
		isMultiplierMoving = false;
		yield return null;
	}

	IEnumerator HideMultiplierBar() {
		// Stops any pending auto-hide when the bar is hidden by a tap or a selection.
		StopCoroutine("MultiplierBarCooldown");
		isMultiplierMoving = true;
		
		// hide multiplier bar!
		if (isMultiplierShowing) {
			float frac = 0f;
			while (frac < 1) {
				frac += (Time.deltaTime)/timeToMoveMultiplierBar;
				multiplierBar.transform.localPosition = Vector3.Lerp(multiplierBarShowPosition,multiplierBarHidePosition,frac);
				yield return null;
			}
			yield return null;
			multiplierBar.transform.localPosition = multiplierBarHidePosition;
			isMultiplierShowing = false;
		}
		
		isMultiplierMoving = false;
		yield return null;
	}

	// these are tied to the button presses for the various x1, x10, x100, Max buttons functions
	public void pressX1Button() {
		// Taps on these buttons do nothing while the bar is hidden or still sliding in.
		if (isMultiplierShowing) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
			pressNumUpgradesButton(UpgradeAmount.Upgrade1);
		}
	}

	public void pressX10Button() {
		if (isMultiplierShowing) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
			pressNumUpgradesButton(UpgradeAmount.Upgrade10);
		}
	}

	public void pressX100Button() {
		if (isMultiplierShowing) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
			pressNumUpgradesButton(UpgradeAmount.Upgrade100);

		}
	}

	public void pressMaxButton() {
		if (isMultiplierShowing) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
			pressNumUpgradesButton(UpgradeAmount.UpgradeMax);
		}
	}

	/// <summary>
	/// Deactivating the object stops its coroutines, so a slide cut off midway could leave
	/// isMultiplierMoving true and block pressMultiplierButton. This puts the bar back to a hidden,
	/// idle state.
	/// </summary>
	private void InstantHideMultiplierBar() {
		multiplierBar.transform.localPosition = multiplierBarHidePosition;
		isMultiplierMoving = false;
		isMultiplierShowing = false;
	}

	void OnDisable() {
		InstantHideMultiplierBar();
	}	
}
