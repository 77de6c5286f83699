/*
 * Drives the in-game heads-up display. Awake hooks button clicks and subscribes handlers to model
 * events for gold, diamonds, relics, language, helper weapons, shop, stage and tutorial changes.
 * When the game-loaded event fires, GameLoadedHandler pushes the current values through those same
 * handlers, rescales and repositions elements for the camera aspect, and schedules a coin icon
 * reposition for the next frame. Show and hide methods move elements with GHTool.MoveUI and play a
 * sound only once the game is loaded. The diamond and relic counters keep their visibility in
 * flags and can hide themselves through a named coroutine that restarts on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using MovementEffects;

public class HUD : Singleton<HUD> {

	public Camera HUDCamera;
	public GameObject topLeftAnchor;
	public GameObject topAnchor;
	public GameObject bottomAnchor;
	public GameObject bottomBarAnchor;
	public TMP_Text stagingText;
	public TMP_Text languageText;
	public tk2dUIItem testButton;
	public tk2dUIItem manaPotionButton;
	public tk2dUIItem inactiveGoldButton;
	public tk2dUIItem cheaterGoldButton;
	public ButtonTrailPS inactiveGoldButtonTrailPS;
	public tk2dUIItem optionsButton;
	public tk2dUIItem clanButton;
	public ClanButtonScript clanButtonScript;
	public TextMeshPro clanMessagesNumber;
	public tk2dUIItem dailyRewardButton;
	public DailyRewardButton dailyRewardButtonScript;
	public tk2dUIItem helperWeaponsButton;
	public TextMeshPro helperWeaponCountText;
	public tk2dUIItem eggsButton;
	public tk2dUIItem tournamentButton;
	public tk2dUIItem shopButton;
	public CircleCountScript shopNewIcon;
	public tk2dUIItem reconnectButton;
	public TextMeshPro reconnectButtonText;
	public GameObject coinCounterGO;
	public tk2dSprite coinSprite;
	public tk2dTextMesh coinText;
	public tk2dSprite diamondSprite;
	public tk2dUIItem diamondCounterButton;
	public TextMeshPro diamondText;
	public tk2dSprite relicSprite;
	public tk2dUIItem relicCounterButton;
	public TextMeshPro relicText;
	public TMP_Text logText;
	public GameObject activeSkillButtonsGO;
	public GameObject fairyRewardBarLayoutGroupGO;
	/// <summary>
	/// Horizontal gap in local units between the left edge of the gold text and the coin icon;
	/// GoldChangedHandler subtracts it when placing the icon.
	/// </summary>
	private float COIN_ICON_GAP = 0.7f;
	public GameObject manaPotionPrefab;
	public GameObject manaStripPrefab;
	/// <summary>
	/// Filled once in Awake from the children of activeSkillButtonsGO, keyed by each button's
	/// activeSkillID; if two buttons share an ID, the later one overwrites the earlier.
	/// </summary>
	public Dictionary<ActiveSkillID, ActiveSkillButton> allActiveSkillButtons = new Dictionary<ActiveSkillID, ActiveSkillButton>(GHComparers.ActiveSkillIDComparer);
	/// <summary>
	/// Lets the show path of ShowDiamondCounter skip the move and sound when the counter is already
	/// out; the hide path ignores it and always moves.
	/// </summary>
	private bool isDiamondCounterShowing = false;
	private bool isRelicCounterShowing = false;

	//Events
	public Action<Vector3> CoinIconPosChangedDelegate;
	/// <summary>
	/// Raised from the MoveUI completion callback of ShowInactiveGoldButton with the shown flag, so
	/// listeners hear about it after the move ends rather than when it starts.
	/// </summary>
	public Action<bool> InactiveGoldButtonMovedDelegate;
	
	/// <summary>
	/// Wires every click and model event before anything else runs; GameLoadedHandler is reached
	/// only through the GameLoadedDelegate subscription made here.
	/// </summary>
	void Awake() {
		if (GameModel.isTestMode) {
			testButton.gameObject.SetActive(true);
		} else {
			testButton.gameObject.SetActive(false);
		}
		stagingText.gameObject.SetActive(false);
		languageText.gameObject.SetActive(false);

		//Hook Events
		Singleton<PlayerModel>.instance.ManaPotionAvailableDelegate += delegate {
			GHTool.MoveUI(manaPotionButton.gameObject, true, ignoreTimeScale:true);
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
			}
		};
		// Collecting the potion and moving the button out happen together, so one tap consumes the
		// potion and the button leaves.
		manaPotionButton.OnClick += delegate {
			Singleton<PlayerModel>.instance.CollectManaPotionLocal();
			GHTool.MoveUI(manaPotionButton.gameObject, false, ignoreTimeScale:true);
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
			}
		};
		inactiveGoldButton.OnClick += delegate {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.Sparkle, AudioGroupEnum.SoundEffects);
			Singleton<InactiveGameplayModel>.instance.CollectInactiveGold();
		};
		optionsButton.OnClick += delegate {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Singleton<PanelModel>.instance.CreateOptionsPanel();
		};
		helperWeaponsButton.OnClick += delegate {
			Singleton<HelperWeaponController>.instance.CollectAllWeapons();
		};
		cheaterGoldButton.OnClick += delegate {
			Singleton<PanelModel>.instance.CreateSmallConfirmationPanel(LocalizationModel.GetLocalizedString("BONUS_InactiveGold"), LocalizationModel.GetLocalizedString("CHEATER_INACTIVE_GOLD"), null, null, true);
		};
		// Taps do nothing while ServerVarsModel.shopCurrentlyActive is false; opening the shop
		// also clears the new-items icon.
		shopButton.OnClick += delegate {
			if (ServerVarsModel.shopCurrentlyActive) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
				Singleton<PanelModel>.instance.CreateShopPanel();

				if (shopNewIcon != null && shopNewIcon.gameObject.activeSelf) {
					shopNewIcon.gameObject.SetActive(false);
				}
			}
		};
		// The new-items icon starts hidden and appears only when ShopListUpdatedHandler decides
		// the list is new.
		if (shopNewIcon != null) {
			shopNewIcon.gameObject.SetActive(false);	
		}
		reconnectButton.OnClick += delegate {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
			Singleton<TournamentModel>.instance.UpdateProgress(Singleton<StageLogicController>.instance.currentStage);
		};
		// From here on, HUD reacts to model changes; the initial values arrive later through
		// GameLoadedHandler, which calls these same handlers.
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
		Singleton<PlayerModel>.instance.DiamondChangedDelegate += DiamondChangedHandler;
		Singleton<PlayerModel>.instance.RelicChangedDelegate += RelicChangedHandler;
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChangedHandler;
		Singleton<HelperWeaponController>.instance.weaponsToCollectCountChangedDelegate += ShowHelperWeaponsButton;
		Singleton<ShopModel>.instance.ShopNewItemsDelegate += ShopListUpdatedHandler;
		Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;
		Singleton<TutorialModel>.instance.TutorialCompleteDelegate += TutorialCompletedHandler;

		// Worked values: at 16:9 (aspect ≈ 1.778) the y is about -1.6 × 1.778 + 2.9 ≈ 0.055; at
		// 4:3 (≈ 1.333) it is about 0.767, so wider screens place the skill buttons lower.
		float activeSkillYPos = -1.6f * Singleton<HUD>.instance.HUDCamera.aspect + 2.9f; //This formula fits its position just under the stats display when aspect is 4:3,3:2,16:10, and 16:9
		activeSkillButtonsGO.transform.localPosition = new Vector3(activeSkillButtonsGO.transform.localPosition.x, activeSkillYPos, activeSkillButtonsGO.transform.localPosition.z);

		logText.gameObject.SetActive(false);

		// Passing true includes inactive children, so skill buttons that are hidden at startup are
		// still registered for GetActiveSkillButton.
		ActiveSkillButton[] sButtons = activeSkillButtonsGO.GetComponentsInChildren<ActiveSkillButton>(true);
		for (int index = 0; index < sButtons.Length; index++) {
			allActiveSkillButtons[sButtons[index].activeSkillID] = sButtons[index];
		}
	}

	/// <summary>
	/// Replays the current model state through the normal handlers so the HUD matches saved data.
	/// Calling StageChangedHandler here also starts the daily reward timer and may open the rate or
	/// merch panel for the loaded stage.
	/// </summary>
	private void GameLoadedHandler() {
		LanguageChangedHandler(LocalizationModel.currentLanguage);
		GoldChangedHandler(Singleton<PlayerModel>.instance.gold);
		DiamondChangedHandler(Singleton<PlayerModel>.instance.Diamonds);
		RelicChangedHandler(Singleton<PlayerModel>.instance.relics);
		ShowHelperWeaponsButton(Singleton<HelperWeaponController>.instance.GetWeaponsToCollectCount());
		HUDResizeAndRepos();
		StageChangedHandler(StageType.Main);
		ShowStageUnlockedButtons();

		// The coin icon is placed again one frame later by UpdateCoinIconPosition.
		StartCoroutine(UpdateCoinIconPosition());
	}

	/// <summary>
	/// Each ConvertBaseOnAspect call pairs the value authored in the scene with a second value for
	/// the same property, and the result replaces it. The inputs are read from the current
	/// transforms, so running this a second time would feed already converted values back in;
	/// GameLoadedHandler is the only caller.
	/// </summary>
	private void HUDResizeAndRepos () {
		float origWidth = 1f;
		float targetWidth = 0.8f;

		// With origWidth 1 and targetWidth 0.8, the same factor is applied uniformly to every
		// listed button and the coin counter.
		float scaleModifier = GHTool.ConvertBaseOnAspect(origWidth, targetWidth); //Apply 4:3 ratio to this GameObject
		coinCounterGO.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		reconnectButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		optionsButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		clanButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		shopButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		tournamentButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		dailyRewardButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		inactiveGoldButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		cheaterGoldButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		manaPotionButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		eggsButton.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
		fairyRewardBarLayoutGroupGO.transform.localPosition = new Vector3(fairyRewardBarLayoutGroupGO.transform.localPosition.x, GHTool.ConvertBaseOnAspect(fairyRewardBarLayoutGroupGO.transform.localPosition.y, 6.16f), fairyRewardBarLayoutGroupGO.transform.localPosition.z);
		

		clanButton.transform.localPosition = new Vector3(GHTool.ConvertBaseOnAspect(clanButton.transform.localPosition.x, 1.634f), clanButton.transform.localPosition.y, clanButton.transform.localPosition.z);
		shopButton.transform.localPosition = new Vector3(shopButton.transform.localPosition.x, GHTool.ConvertBaseOnAspect(shopButton.transform.localPosition.y, -1.508f), shopButton.transform.localPosition.z);
		coinCounterGO.transform.localPosition = new Vector3(coinCounterGO.transform.localPosition.x, GHTool.ConvertBaseOnAspect(coinCounterGO.transform.localPosition.y, -2.33f), coinCounterGO.transform.localPosition.z);

		// Both the in and out positions are converted so the button keeps its height whichever way
		// MoveUI sends it; Reposition then applies the new values.
		UILocationInfo locationInfo = tournamentButton.GetComponent<UILocationInfo>();
		locationInfo.Pos_IN = new Vector2(locationInfo.Pos_IN.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_IN.y, -2.64f));
		locationInfo.Pos_OUT = new Vector2(locationInfo.Pos_OUT.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_OUT.y, -2.64f));
		locationInfo.Reposition();

		locationInfo = dailyRewardButton.GetComponent<UILocationInfo>();
		locationInfo.Pos_IN = new Vector2(locationInfo.Pos_IN.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_IN.y, -4.73f));
		locationInfo.Pos_OUT = new Vector2(locationInfo.Pos_OUT.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_OUT.y, -4.73f));
		locationInfo.Reposition();

		locationInfo = inactiveGoldButton.GetComponent<UILocationInfo>();
		locationInfo.Pos_IN = new Vector2(locationInfo.Pos_IN.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_IN.y, -6.72f));
		locationInfo.Pos_OUT = new Vector2(locationInfo.Pos_OUT.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_OUT.y, -6.72f));
		locationInfo.Reposition();
		
		// Uses the same -6.72 value as the inactive gold button, so the two share one vertical
		// slot.
		locationInfo = cheaterGoldButton.GetComponent<UILocationInfo>();
		locationInfo.Pos_IN = new Vector2(locationInfo.Pos_IN.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_IN.y, -6.72f));
		locationInfo.Pos_OUT = new Vector2(locationInfo.Pos_OUT.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_OUT.y, -6.72f));
		locationInfo.Reposition();

		locationInfo = manaPotionButton.GetComponent<UILocationInfo>();
		locationInfo.Pos_IN = new Vector2(locationInfo.Pos_IN.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_IN.y, -8.748f));
		locationInfo.Pos_OUT = new Vector2(locationInfo.Pos_OUT.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_OUT.y, -8.748f));
		locationInfo.Reposition();
		
		locationInfo = eggsButton.GetComponent<UILocationInfo>();
		locationInfo.Pos_IN = new Vector2(locationInfo.Pos_IN.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_IN.y, -10.81f));
		locationInfo.Pos_OUT = new Vector2(locationInfo.Pos_OUT.x, GHTool.ConvertBaseOnAspect(locationInfo.Pos_OUT.y, -10.81f));
		locationInfo.Reposition();
	}

	/// <summary>
	/// The font is set before the text so the reconnect label renders with the font
	/// LocalizationModel assigns for the current language.
	/// </summary>
	private void LanguageChangedHandler(Language language) {
		Singleton<LocalizationModel>.instance.SetFont(reconnectButtonText);
		reconnectButtonText.text = LocalizationModel.GetLocalizedString("RECONNECT");
	}

	private void ShopListUpdatedHandler() {
		// The exclamation appears only on a new day, so a shop list update on the same day leaves
		// the icon as it is.
		if (shopNewIcon != null && Singleton<PlayerModel>.instance.isNewDay) {
			shopNewIcon.gameObject.SetActive(true);
			shopNewIcon.ShowExclamation();
		}
	}

	/// <summary>
	/// The coin text font follows the background theme of the current stage, looked up as
	/// SwordMaster. Every stage change also restarts the daily reward timer, checks the rate-game
	/// milestones and opens the merch panel when the stage is listed in
	/// ServerVarsModel.merchStages.
	/// </summary>
	private void StageChangedHandler(StageType stageType) {
		BackgroundType bgType = Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(Singleton<StageLogicController>.instance.currentStage, CharacterType.SwordMaster);
		tk2dFontData bgFont = BackgroundModel.GetFontForBackground(bgType);
		coinText.font = bgFont;

		dailyRewardButtonScript.StartDailyRewardTimer();
		ShowRateGamePanel();
		if (ServerVarsModel.merchStages.Contains(Singleton<StageLogicController>.instance.currentStage)) {
			Singleton<PanelModel>.instance.CreateMerchPanel();
		}
	}

	/// <summary>
	/// Prompts only on the exact stages 50, 200 and 400, and never again once hasRatedGame is true;
	/// passing a milestone without stopping on it gives no prompt.
	/// </summary>
	private void ShowRateGamePanel () {
		if(!Singleton<PlayerModel>.instance.hasRatedGame){
			int currentStageCounter = Singleton<StageLogicController>.instance.currentStage;
			if (currentStageCounter == 50){
				Singleton<PanelModel>.instance.CreateRateGamePanel();
			}else if(currentStageCounter == 200){
				Singleton<PanelModel>.instance.CreateRateGamePanel();
			}else if(currentStageCounter == 400){
				Singleton<PanelModel>.instance.CreateRateGamePanel();
			}
		}
	}

	/// <summary>
	/// The trail rotation follows the final state once the move finishes. When hiding, it is also
	/// stopped immediately, so the trail does not keep spinning while the button leaves.
	/// </summary>
	public void ShowInactiveGoldButton(bool showButton) {
		Action onCompleteCallback = delegate {
			inactiveGoldButtonTrailPS.SetTrailIsRotating(showButton);
			if(InactiveGoldButtonMovedDelegate != null){
				InactiveGoldButtonMovedDelegate(showButton);
			}
		};

		GHTool.MoveUI(inactiveGoldButton.gameObject, showButton, onCompleteCallback: onCompleteCallback);
		if (!showButton) {
			inactiveGoldButtonTrailPS.SetTrailIsRotating(false);
		}
		if (GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
		}
	}

	public void ShowCheaterGoldButton(bool showButton) {
		// isShowing is updated at once, before any movement completes.
		CheaterGoldButtonScript cheaterScript = cheaterGoldButton.GetComponent<CheaterGoldButtonScript>();
		cheaterScript.isShowing = showButton;
		// The object is activated before it moves in so the move is visible; on hide, it is
		// deactivated only in the completion callback so the move out can play first.
		if(showButton){
			cheaterGoldButton.gameObject.SetActive(showButton);
			GHTool.MoveUI(cheaterGoldButton.gameObject, showButton);
		}else{
			Action onCompleteCallback = delegate {
				cheaterGoldButton.gameObject.SetActive(showButton);
			};
			GHTool.MoveUI(cheaterGoldButton.gameObject, showButton, onCompleteCallback:onCompleteCallback);
		}
		if (GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
		}
	}
	
	/// <summary>
	/// A positive timeToHide restarts the named HideDiamondCounter coroutine, so the hide time
	/// counts from the latest call. For example, ShowDiamondCounter(true, 3) followed two seconds
	/// later by another call with 3 hides the counter three seconds after the second call. The
	/// default -1 leaves any pending hide running.
	/// </summary>
	public void ShowDiamondCounter(bool isShow, float timeToHide = -1) {
		if(isShow){
			if(!isDiamondCounterShowing){
				GHTool.MoveUI(diamondCounterButton.gameObject, true);
				if (GameController.isGameLoaded) {
					Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
				}
				isDiamondCounterShowing = true;
			}
		}else{
			GHTool.MoveUI(diamondCounterButton.gameObject, false);
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
			}
			isDiamondCounterShowing = false;
		}

		if (timeToHide > 0) {
			// StopCoroutine with a string matches only coroutines started by name, which is why
			// StartCoroutine below also uses the name.
			StopCoroutine("HideDiamondCounter");
			StartCoroutine("HideDiamondCounter", timeToHide);
		}
	}

	/// <summary>
	/// Mirrors ShowDiamondCounter for the relic counter, with its own flag and its own named hide
	/// coroutine.
	/// </summary>
	public void ShowRelicCounter(bool isShow, float timeToHide = -1) {
		if(isShow){
			if(!isRelicCounterShowing){
				GHTool.MoveUI(relicCounterButton.gameObject, true);
				if (GameController.isGameLoaded) {
					Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
				}
				isRelicCounterShowing = true;
			}
		}else{
			GHTool.MoveUI(relicCounterButton.gameObject, false);
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
			}
			isRelicCounterShowing = false;
		}

		if (timeToHide > 0) {
			StopCoroutine("HideRelicCounter");
			StartCoroutine("HideRelicCounter", timeToHide);
		}
	}

	/// <summary>
	/// Started and stopped only by its string name in ShowDiamondCounter; renaming the method
	/// breaks both calls without a compile error.
	/// </summary>
	IEnumerator HideDiamondCounter(float timeToHide) {
		yield return new WaitForSeconds(timeToHide);
		ShowDiamondCounter(false);
	}

	/// <summary>
	/// Started and stopped only by its string name in ShowRelicCounter.
	/// </summary>
	IEnumerator HideRelicCounter(float timeToHide) {
		yield return new WaitForSeconds(timeToHide);
		ShowRelicCounter(false);
	}

	/// <summary>
	/// Moves the reconnect button in every time it is called, since no visibility flag is kept, and
	/// plays the sound each time once the game is loaded.
	/// </summary>
	public void ShowReconnectButton() {
		GHTool.MoveUI(reconnectButton.gameObject, true);
		if (GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
		}
	}

	public void HideReconnectButton() {
		GHTool.MoveUI(reconnectButton.gameObject, false);
		if (GameController.isGameLoaded) {
			Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
		}
	}

	/// <summary>
	/// Exactly zero moves the button out; any other count, including a negative one, moves it in.
	/// In both cases the count text is rewritten and the sound plays once the game is loaded.
	/// </summary>
	public void ShowHelperWeaponsButton(int numWeapons) {
		if (numWeapons == 0) {
			GHTool.MoveUI(helperWeaponsButton.gameObject, false);
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
			}
			helperWeaponCountText.text = numWeapons.ToString();
		} else {
			GHTool.MoveUI(helperWeaponsButton.gameObject, true);
			if (GameController.isGameLoaded) {
				Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice1, AudioGroupEnum.SoundEffects);
			}
			helperWeaponCountText.text = numWeapons.ToString();
		}
	}

	/// <summary>
	/// Only activates buttons; a tutorial completion event never hides anything.
	/// </summary>
	private void TutorialCompletedHandler(TutorialID tutorialCompletedID){
		if(tutorialCompletedID == TutorialID.Clan){
			clanButton.gameObject.SetActive(true);
		}
		if(tutorialCompletedID == TutorialID.Shop){
			shopButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Called from GameLoadedHandler to restore button visibility from saved tutorial progress.
	/// </summary>
	public void ShowStageUnlockedButtons () {
		ShowClanButton();
		ShowShopButton();
	}

	public void ShowClanButton() {
		// Test mode shows the clan button whatever the tutorial status is.
		if (GameModel.isTestMode || Singleton<TutorialModel>.instance.GetTutorialStatus(TutorialID.Clan) == TutorialStatus.Completed) {
			clanButton.gameObject.SetActive(true);
		} else {
			clanButton.gameObject.SetActive(false);
		}
	}

	public void ShowShopButton() {
		// Test mode shows the shop button whatever the tutorial status is.
		if (GameModel.isTestMode || Singleton<TutorialModel>.instance.GetTutorialStatus(TutorialID.Shop) == TutorialStatus.Completed) {
			shopButton.gameObject.SetActive(true);
		} else {
			shopButton.gameObject.SetActive(false);
		}
	}

	private void GoldChangedHandler(double amount) {
		// The amount is floored before formatting, so a fractional gold value never shows.
		coinText.text = GHTool.ShowDoubleInShortString(Math.Floor(amount));
		//Update Coin Position
		float iconXPos = coinText.transform.localPosition.x - (coinText.GetComponent<MeshRenderer>().bounds.size.x / 2.0f) - COIN_ICON_GAP;

		float iconXDif = Mathf.Abs(iconXPos - coinSprite.transform.localPosition.x);
		// Moves of 0.15 units or less are ignored, which keeps the icon from jittering and the
		// event from firing on tiny width changes.
		if (iconXDif > 0.15f) {
			coinSprite.transform.localPosition = new Vector3(iconXPos, coinSprite.transform.localPosition.y, coinSprite.transform.localPosition.z);
			if (CoinIconPosChangedDelegate != null) {
				CoinIconPosChangedDelegate(coinSprite.transform.position);
			}
		}
	}

	private void DiamondChangedHandler(int amount) {
		diamondText.text = amount + string.Empty;
	}

	private void RelicChangedHandler(double amount) {
		relicText.text = GHTool.ShowDoubleInShortString(amount);
	}

	IEnumerator UpdateCoinIconPosition() {
		//Called at the idle of Game Loaded
		//This is to circumvent a bug of TextMeshPro that 2nd frame calculates incorrect font extents
		yield return null;
		GoldChangedHandler(Singleton<PlayerModel>.instance.gold);
	}

	/// <summary>
	/// Any type other than relic or diamond pulses the coin sprite; the pulse coroutine is passed
	/// to Timing.KillCoroutines before a new one is run.
	/// </summary>
	public void PulseResourceSprite (DroppedItemType droppedItemType) {
		tk2dSprite resourceSprite = coinSprite;
		if (droppedItemType == DroppedItemType.relic) {
			resourceSprite = relicSprite;
		} else if (droppedItemType == DroppedItemType.diamond) {
			resourceSprite = diamondSprite;
		}
		Timing.KillCoroutines(_PulseSpriteHelper(resourceSprite.gameObject));
		Timing.RunCoroutine(_PulseSpriteHelper(resourceSprite.gameObject));
	}

	/// <summary>
	/// Scales the object to 1.2 over 0.1 s, waits, then returns it to Vector3.one over another 0.1
	/// s, for a 0.2 s pulse in total.
	/// </summary>
	private IEnumerator<float> _PulseSpriteHelper (GameObject pulseGO) {
		Vector3 SCALE = new Vector3(1.2f, 1.2f, 1.2f);
		float DUR = 0.1f;
		GHTool.ScaleTo(pulseGO, SCALE, DUR, 0);
		yield return Timing.WaitForSeconds(DUR);
		GHTool.ScaleTo(pulseGO, Vector3.one, DUR, 0);
		yield return Timing.WaitForSeconds(DUR);
	}

	/// <summary>
	/// Spawns one bottle that flies from startPosition to the world position of MenuBar's
	/// tab6TabButton.
	/// </summary>
	public void SpawnManaBottle (Vector3 startPosition) {
		GameObject manaBottleGO = Instantiate(manaPotionPrefab);
		ManaBottleDroppedItem manaBottle = manaBottleGO.GetComponent<ManaBottleDroppedItem>();
		manaBottle.Fly(startPosition, Singleton<MenuBar>.instance.tab6TabButton.transform.position);
	}

	/// <summary>
	/// The strip count is 100 times the missing share of the mana cap, clamped to 3..15, and each
	/// strip carries amount / count, so together they deliver the full amount. For example, cap
	/// 100, mana 90 and amount 50 give 10 strips of 5 each; a full bar gives 0, which is raised to
	/// 3.
	/// </summary>
	public void SpawnManaStrips (Vector3 startPosition, float amount) {
		if (Singleton<PlayerModel>.instance.currentManaCap >= 0f) {
			int numOfStrips = (int) (100 * ((Singleton<PlayerModel>.instance.currentManaCap - Singleton<PlayerModel>.instance.currentMana) / Singleton<PlayerModel>.instance.currentManaCap));
			numOfStrips = Mathf.Clamp(numOfStrips, 3, 15);
			for (int i = 0; i < numOfStrips; i++) {
				GameObject manaStripGO = Instantiate(manaStripPrefab);
				ManaStripDroppedItem manaStrip = manaStripGO.GetComponent<ManaStripDroppedItem>();
				manaStrip.Init(amount / numOfStrips);
				// Each strip starts at the mana bar's depth, so it flies in the plane of its
				// target.
				startPosition.z = Singleton<StatsDisplayScript>.instance.manaBarWhiteSprite.transform.position.z;
				manaStrip.Fly(startPosition, Singleton<StatsDisplayScript>.instance.manaBarWhiteSprite.transform.position);
			}
		}
	}

	/// <summary>
	/// Returns null for any ID that Awake did not find among the child skill buttons.
	/// </summary>
	public ActiveSkillButton GetActiveSkillButton (ActiveSkillID skillID) {
		if (allActiveSkillButtons.ContainsKey(skillID)) {
			return allActiveSkillButtons[skillID];
		} else {
			return null;
		}
	}
}
