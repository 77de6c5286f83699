/*
 * Drives one row of the helper list. After Initialize binds the row to a helper's info, it draws
 * the name, icon, level and DPS, the buy button's label, cost and color, and the skill slot icons.
 * It redraws them when gold, DPS, language or the upgrade amount change through singleton events.
 * The buy button does one of three things in priority order: unlock the first buyable skill,
 * evolve at an evolve level, or level up when gold covers the cost. An unhired, affordable helper
 * adds to the helper tab's notification badge, tracked by canHire. Two coroutine animations give
 * feedback: a fading blink after a purchase and a rising multiplier badge when an improvement
 * lands.
 */
using UnityEngine;
using System.Linq;
using GameHelper;
using TMPro;
using System.Collections;

public class HelperPanelListItem : MonoBehaviour {
    [Header("General")]
    public HelperSkillSlot[] helperSkillSlots;
    public tk2dUIItem listItemButton;
    public TextMeshPro nameText;
    public TextMeshPro dpsText;
    public TextMeshPro levelText;
    public TextMeshPro costButtonText;
    public TextMeshPro buttonPromptText;
    public tk2dSprite buttonSprite;
    public tk2dSprite helperSprite;
    public tk2dSlicedSprite helperSpriteBorder;
    public tk2dUIItem buyButton;
    public tk2dSpriteCollectionData collection;
    public GameObject newIcon;
    public GameObject storyNewIcon;

    [Header("Blinking Animation")]
    public tk2dSprite blinkSprite;
    public tk2dSprite iconBlinkSprite;
    public tk2dSlicedSprite buttonBlinkSprite;

    [Header("Improvement Animation")]
    public GameObject improvementContainer;
    public tk2dSprite arrowSprite;
    public TextMeshPro improvementAmountText;
    public TextMeshPro improvementDPSLabel;

    [Header("Improvement Progress Fill")]
    public tk2dSlicedSprite slicedSprite;

    //Variables
    private bool canHire = false;

    /// <summary>
    /// Set by Initialize; the event handlers subscribed in Awake read it, so Initialize must run
    /// before those events reach this row.
    /// </summary>
    public HelperInfo info { get; private set;}

    //------------------------------------------------------------------------------------
    void Awake() {
        // Each subscription here is removed in OnDestroy, so the singleton models stop calling
        // this row once it is destroyed.
        buyButton.OnRelease += OnBuyButtonPressed;
        Singleton<HelperModel>.instance.HelperImprovementChangedDelegate += HelperImprovementChanged;
        listItemButton.OnClick += SpawnHelperInfoPanel;
        Singleton<HelperModel>.instance.HelperDPSChangedDelegate += UpdateDPS;
        Singleton<HelperModel>.instance.HelperDPSPercentageChangedDelegate += UpdateDPS;
        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += UpgradeAmountChangedHandler;
        Singleton<PlayerModel>.instance.GoldChangedDelegate += FormatBuyButton;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
    }

    void OnDestroy() {
        buyButton.OnRelease -= OnBuyButtonPressed;
        listItemButton.OnClick -= SpawnHelperInfoPanel;
        Singleton<HelperModel>.instance.HelperDPSChangedDelegate -= UpdateDPS;
        Singleton<HelperModel>.instance.HelperDPSPercentageChangedDelegate -= UpdateDPS;
        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= UpgradeAmountChangedHandler;
        Singleton<PlayerModel>.instance.GoldChangedDelegate -= FormatBuyButton;
        Singleton<HelperModel>.instance.HelperImprovementChangedDelegate -= HelperImprovementChanged;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    void Start() {}

    //------------------------------------------------------------------------------------
    private void SpawnHelperInfoPanel() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<PanelModel>.instance.CreateHelperInfoPanel(info.ID, null);
    }

    private void OnEnable() {
        // Coroutines stop when the row is disabled, so a badge caught mid-animation would stay
        // visible; hiding it here clears that when the row is shown again.
        if(improvementContainer != null)
            improvementContainer.SetActive(false);
    }

    private void LanguageChanged(Language l) {
        // Fonts are reapplied and every language-dependent text is rebuilt, since the prompts and
        // labels come from localized strings.
        Singleton<LocalizationModel>.instance.SetFont(nameText);
        Singleton<LocalizationModel>.instance.SetFont(dpsText);
        Singleton<LocalizationModel>.instance.SetFont(levelText);
        Singleton<LocalizationModel>.instance.SetFont(costButtonText);
        Singleton<LocalizationModel>.instance.SetFont(buttonPromptText);

        Singleton<LocalizationModel>.instance.SetFont(improvementAmountText);
        Singleton<LocalizationModel>.instance.SetFont(improvementDPSLabel);

        nameText.text = LocalizationModel.GetLocalizedString("HELPERNAME_" + GHTool.GetEnumString(info.ID));
        SetHelperIcon();
        SetHelperStats();
        FormatBuyButton();
    }

    public void Initialize(HelperID helperID) {
        Singleton<LocalizationModel>.instance.SetFont(nameText);
        Singleton<LocalizationModel>.instance.SetFont(dpsText);
        Singleton<LocalizationModel>.instance.SetFont(levelText);
        Singleton<LocalizationModel>.instance.SetFont(costButtonText);
        Singleton<LocalizationModel>.instance.SetFont(buttonPromptText);

        Singleton<LocalizationModel>.instance.SetFont(improvementAmountText);
        Singleton<LocalizationModel>.instance.SetFont(improvementDPSLabel);

        // Fetched before anything else because every following step reads info.
        info = Singleton<HelperModel>.instance.GetHelperInfo(helperID);

        for (int i = 0; i < info.helperSkills.Count && i < helperSkillSlots.Length; i++) {
            helperSkillSlots[i].Initialize(info.helperSkills[i].skillID);
        }

        nameText.text = LocalizationModel.GetLocalizedString("HELPERNAME_" + GHTool.GetEnumString(info.ID));
        // Starts hidden; FormatBuyButton below turns it on, and raises the notification count, if
        // the helper is unhired and affordable.
        newIcon.SetActive(false);
        SetHelperIcon();
        SetHelperStats();
        FormatBuyButton();
        UpdateHelperSkillSlots();
        UpdateImprovement();
    }

    private void OnBuyButtonPressed() {
        // Presses before Initialize do nothing.
        if(info == null)
            return;

        // Same order FormatBuyButton uses for hired helpers: a buyable skill first, then evolving
        // at either evolve level, then a normal level-up.
        if (info.GetListOfBuyableSkills().Count > 0) {
            int skillId = info.GetListOfBuyableSkills()[0].skillID;
            if (Singleton<HelperModel>.instance.UnlockHelperSkill(skillId)) {
                // Finds the slot whose skill was just bought so it redraws as unlocked.
                for (int i = 0; i < info.helperSkills.Count && i < helperSkillSlots.Length; i++) {
                    if (helperSkillSlots[i].info.skillID == skillId) {
                        helperSkillSlots[i].Unlock();
                    }
                }
                SetHelperStats();
                UpdateHelperSkillSlots();
                FormatBuyButton();
                Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects, 1f);
                // Started by name so that StopCoroutine with the same name can cancel a blink
                // still running; true flashes the whole row.
                StopCoroutine("BlinkBackground");
                StartCoroutine("BlinkBackground", true);
            } else {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            }
        }
        else if (info.level == ServerVarsModel.helperEvolveLevel1 || info.level == ServerVarsModel.helperEvolveLevel2) {
            if (Singleton<HelperModel>.instance.UpgradeHelper(info.ID)) {
                // The icon is redrawn because its sprite name includes evolvedLevel.
                SetHelperIcon();
                FormatBuyButton();
                UpdateHelperSkillSlots();
                SetHelperStats();
                Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects, 1f);
                StopCoroutine("BlinkBackground");
                StartCoroutine("BlinkBackground", true);
                Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects, 1f);
            }
        }
        else if (info.upgradeCost <= Singleton<PlayerModel>.instance.gold) {
            // Read before UpgradeHelper raises the level; a first hire is the only level-up that
            // redraws the icon, from dimmed to full color.
            bool isHelperFirstUnlocked = info.level <= 0;

            if(Singleton<HelperModel>.instance.UpgradeHelper(info.ID)) {

                if(isHelperFirstUnlocked) {
                    SetHelperIcon();
                }

                SetHelperStats();
                FormatBuyButton();
                UpdateHelperSkillSlots();
                StopCoroutine("BlinkBackground");
                // false blinks only the button and icon.
                StartCoroutine("BlinkBackground", false);

                // A hire removes this row's badge contribution, since the helper is no longer
                // unhired.
                if(canHire) {
                    Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabHelper);
                    if(newIcon != null)
                        newIcon.SetActive(false);
                    canHire = false;
                    HelperTabScript.isUnreadStory = true;
                }

				// Tried on every successful upgrade; on success the achievement progress is set to
				// the total count of unlocked stories, not incremented.
				if (Singleton<HelperModel>.instance.helperStoryUnlocked != null && info != null) {
					if(Singleton<HelperModel>.instance.UnlockHelperStory(info.ID)) {
                        Singleton<AchievementModel>.instance.SetProgress(AchievementType.UnlockHeroes, Singleton<HelperModel>.instance.helperStoryUnlocked.Count);
						if(storyNewIcon != null)
							storyNewIcon.SetActive(true);
					}
				}

                Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects, 1f);
            }
            else
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        } else {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        }

        // Runs after every press, even a failed one, so the progress bar matches the current
        // level.
        UpdateImprovement();
    }

    /// <summary>
    /// Sets the progress bar width from how far the level lies between the previous and next
    /// improvement requirements; levels of 0 or below leave the bar as it is.
    /// </summary>
    private void UpdateImprovement() {
        if(info.level > 0) {
            float prevLevel = info.GetHelperPreviousImprovementLevelRequirement();
            float percentage = 0;

            // A level below the previous requirement counts from 0 instead.
            if((float)info.level < prevLevel)
                prevLevel = 0;

            // A negative previous requirement leaves percentage at 0. Example: previous 25, next
            // 50, level 30 gives (30 - 25) / 25 = 0.2.
            if(prevLevel >= 0) {
                float maxLevel = info.GetHelperImprovementLevelRequirement();
                float range = maxLevel - prevLevel;

                // A range of zero or less keeps percentage at 0 instead of dividing by zero or
                // going negative.
                if(range > 0)
                    percentage = ((float)info.level - prevLevel) / (info.GetHelperImprovementLevelRequirement() - prevLevel);
            }

            // Width runs from 10.3 at 0% to 108.3 at 100%; the 0.2 example gives 10.3 + 19.6 =
            // 29.9.
            slicedSprite.dimensions = new Vector2(10.3f + 98f * percentage * 1f, 7.637501f);
        }
    }

    /// <summary>
    /// Flashes white and fades out over 0.5 s. isBlinkWhole true shows only the row-wide sprite at
    /// 0.3 alpha; false shows only the button and icon sprites at 0.7 alpha.
    /// </summary>
    private IEnumerator BlinkBackground(bool isBlinkWhole = false) {
        Color whiteWithWeakAlpha = new Color(1f, 1f, 1f, 0.3f);
        Color whiteWithAlpha = new Color(1f, 1f, 1f, 0.7f);
        Color whiteNoAlpha = new Color(1f, 1f, 1f, 0f);

        buttonBlinkSprite.color = whiteWithAlpha;
        iconBlinkSprite.color = whiteWithAlpha;
        blinkSprite.color = whiteWithWeakAlpha;

        buttonBlinkSprite.gameObject.SetActive(!isBlinkWhole);
        iconBlinkSprite.gameObject.SetActive(!isBlinkWhole);
        blinkSprite.gameObject.SetActive(isBlinkWhole);
        // Colors and visibility are set first, and the fade starts a frame later.
        yield return new WaitForEndOfFrame();

        float colorFadeTime = 0.5f;
        float timer = 0f;

        while(timer < colorFadeTime) {
            blinkSprite.color = Color.Lerp(whiteWithWeakAlpha, whiteNoAlpha, timer / colorFadeTime);
            buttonBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer / colorFadeTime);
            iconBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer / colorFadeTime);
            yield return null;
            // Time is added after the yield, so the first faded frame uses t = 0.
            timer += Time.deltaTime;
        }

        blinkSprite.color = Color.clear;
    }
    
    /// <summary>
    /// The animation runs only for a real multiplier above 1, on a row that is shown (a coroutine
    /// cannot start on an inactive one). StopAllCoroutines also ends any
    /// blink, so the two animations never overlap.
    /// </summary>
    private void HelperImprovementChanged(HelperID id, double amount) {
        if(id == info.ID && amount > 1 && gameObject.activeInHierarchy) {
            StopAllCoroutines();
            StartCoroutine(ImprovementAnimation(amount));
        }
    }

    private IEnumerator ImprovementAnimation(double value) {
        // Cancelling the container and arrow tweens first lets a restarted animation begin from
        // its reset values instead of competing with an older tween.
        LeanTween.cancel(improvementContainer);
        LeanTween.cancel(arrowSprite.gameObject);
        // Dimmed to the same gray a level 0 icon uses, then faded back to white below.
        helperSprite.color = new Color(83f/ 255f, 84f/255f, 83f/ 255f);
        arrowSprite.color = Color.white;
        improvementAmountText.color = new Color(43f / 255f, 184f / 255f, 243f / 255f);
        improvementDPSLabel.color = Color.white;
        // Spaces from the short number format are removed so the badge reads as one piece after
        // the x.
        improvementAmountText.text = "x" + GHTool.ShowDoubleInShortString(value).Replace(" ",string.Empty);
        yield return new WaitForEndOfFrame();

        improvementContainer.SetActive(true);
        // The badge grows from 0.7 to 1.5 scale over 0.5 s, while the arrow, reset to 0.2 up with
        // its depth kept, rises 0.3 over 1.5 s.
        improvementContainer.transform.localScale = Vector3.one * 0.7f;
        LeanTween.scale(improvementContainer, Vector3.one * 1.5f, 0.5f).setEase(LeanTweenType.easeInOutCubic);
        arrowSprite.transform.localPosition = Vector3.up * 0.2f + Vector3.forward * arrowSprite.transform.localPosition.z;
        LeanTween.moveLocal(arrowSprite.gameObject, arrowSprite.transform.localPosition + Vector3.up * 0.3f, 1.5f);

        // The fade starts after 0.75 s and lasts 0.75 s, so it overlaps the second half of the
        // arrow's rise.
        yield return new WaitForSeconds(0.75f);

        float colorFadeTime = 0.75f;
        float timer = 0f;
        while(timer < colorFadeTime) {
            helperSprite.color = Color.Lerp(new Color(83f/ 255f, 84f/255f, 83f/ 255f), Color.white, timer/ colorFadeTime);

            Color alphaColor = Color.Lerp(Color.white, Color.clear, timer / colorFadeTime);
            arrowSprite.color = alphaColor;
            improvementAmountText.color = Color.Lerp(new Color(43f / 255f, 184f / 255f, 243f / 255f), Color.clear, timer / colorFadeTime);
            improvementDPSLabel.color = alphaColor;

            yield return null;
            timer += Time.deltaTime;
        }

        // Final values are set directly because the lerp loop can end before t reaches 1.
        helperSprite.color = Color.white;
        improvementContainer.SetActive(false);
    }

    /// <summary>
    /// Both DPS events share this handler; the reference check stops other helpers' changes from
    /// redrawing this row.
    /// </summary>
    private void UpdateDPS(HelperInfo info, double dmg) {
        if(info == this.info) {
            FormatBuyButton();
            SetHelperStats();
        }
    }

    /// <summary>
    /// Matches the gold-changed event's signature; the amount is ignored because the button rereads
    /// gold itself.
    /// </summary>
    private void FormatBuyButton(double gold) {
        FormatBuyButton();
    }

    private void SetHelperStats() {
        // The level is wrapped in a blue color tag and put into the {0} slot of the localized
        // template.
        levelText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}",
            "<#52B8F0>" + info.level + "</color>");
        string percentageStr = string.Empty;
        if (info.level > 0) {
            // dpsPercent is treated as a fraction: below 0.01 shows (<1%), otherwise it is
            // truncated, so 0.256 becomes (25%). Level 0 shows no share.
            if (info.dpsPercent < 0.01) {
                percentageStr = "(<1%)";
            } else {
                percentageStr = "(" + (int) (info.dpsPercent*100) + "%)";
            }
        }
        dpsText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("DPS_AMOUNT"), "{0}",
            "<#FFFFFF>" + GHTool.ShowDoubleInShortString(info.currentDPS, true) + " " + percentageStr + "</color>");
        dpsText.text += Singleton<HelperModel>.instance.getHelperTypeIcon(info);
    }

    private void SetHelperIcon() {
        // Level 0 draws the icon dimmed and collapses the progress bar; any other level draws it
        // in full color.
        if(info.level == 0) {
            helperSprite.color = new Color(83f/ 255f, 84f/255f, 83f/ 255f);
            slicedSprite.dimensions = new Vector2(0f, 0f);
        } else {
            helperSprite.color = new Color(1f, 1f, 1f);
        }

        // The name joins the helper ID's enum string and evolvedLevel, so each evolve stage needs
        // its own sprite in the collection.
        helperSprite.SetSprite(GHTool.GetEnumString(info.ID) + "_" + info.evolvedLevel);
    }

    /// <summary>
    /// Leaves unlocked slots untouched, hides every locked slot, then shows only the locked slot
    /// with the lowest required level.
    /// </summary>
    private void UpdateHelperSkillSlots() {
        int nextSkillUnlockLevel = int.MaxValue;
        int helperSlotIndex = -1;

        for(int i = 0; i < info.helperSkills.Count && i < helperSkillSlots.Length; i++) {

            if(helperSkillSlots[i].info.isUnlocked)
                continue;

            helperSkillSlots[i].Hide();

            // Strict less-than keeps the earliest slot on a tie: requirements 50, 10, 10 show slot
            // 1.
            if(helperSkillSlots[i].info.requiredLevel < nextSkillUnlockLevel) {
                helperSlotIndex = i;
                nextSkillUnlockLevel = helperSkillSlots[i].info.requiredLevel;
            }
        }

        if(helperSlotIndex != -1) {
            helperSkillSlots[helperSlotIndex].Show();
        }
        else {
            // With no locked slot left, slot 0 is shown, which needs at least one slot in the
            // array.
            helperSkillSlots[0].Show();
        }
    }

    private void UpgradeAmountChangedHandler() {
        // Deferred 0.1 s by method name, so renaming DelayedUpgradeAmountChangedHandler would
        // break this call without a compile error.
        Invoke("DelayedUpgradeAmountChangedHandler", 0.1f);
    }

    private void DelayedUpgradeAmountChangedHandler() {
        // info refreshes its upgrade amounts before the button reads upgradeLevel, upgradeDamage
        // and upgradeCost.
        info.RefreshUpgradeUIAmounts();
        FormatBuyButton();
    }

    /// <summary>
    /// Picks the button label, cost and sprite from the helper state: hire, skill unlock, evolve or
    /// level-up; gray marks a cost above current gold.
    /// </summary>
    private void FormatBuyButton() {

        if(!costButtonText.gameObject.activeSelf)
            costButtonText.gameObject.SetActive(true);

        // Unhired: the prompt shows the hire DPS gain, plus the level count when more than one
        // level is selected.
        if (info.level <= 0) {
            if(Singleton<OptionsController>.instance.upgradeAmount == UpgradeAmount.Upgrade1) {
                buttonPromptText.text = LocalizationModel.GetLocalizedString("HIRE") + "\n+" + 
                    GHTool.ShowDoubleInShortString(info.upgradeDamage) + " " + LocalizationModel.GetLocalizedString("DPS");
            } else {
                buttonPromptText.text = LocalizationModel.GetLocalizedString("HIRE") + " " +
                    GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), info.upgradeLevel) + "\n+" + 
                    GHTool.ShowDoubleInShortString(info.upgradeDamage) + " " + LocalizationModel.GetLocalizedString("DPS");
            }
            
            costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.upgradeCost);

            // canHire changes the badge only when affordability flips, so repeated gold events do
            // not stack counts.
            if (Singleton<PlayerModel>.instance.gold < info.upgradeCost) {
                buttonSprite.SetSprite("grayButtonBig");
                if (canHire) {
                    Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabHelper);
                    newIcon.SetActive(false);
                    canHire = false;
                }
            } else {
                buttonSprite.SetSprite("goldButtonBig");
                if (canHire == false) {
                    Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabHelper);
                    newIcon.SetActive(true);
                    canHire = true;
                }
            }
        } else {
            // The first buyable skill is the one shown here and the one OnBuyButtonPressed buys.
            if (info.GetListOfBuyableSkills().Count > 0) {
                buttonPromptText.text = LocalizationModel.GetLocalizedString("UNLOCK_SKILL") + "\n" + LocalizationModel.GetLocalizedString("HELPERSKILL_NAME_" + info.GetListOfBuyableSkills()[0].skillID);
                costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.GetListOfBuyableSkills()[0].GetUnlockCost(),false);

                if(Singleton<PlayerModel>.instance.gold < info.GetListOfBuyableSkills()[0].GetUnlockCost()) {
                    buttonSprite.SetSprite("grayButtonBig");
                } else {
                    buttonSprite.SetSprite("goldButtonBig");
                }
            } else if(info.level == ServerVarsModel.helperEvolveLevel1 || info.level == ServerVarsModel.helperEvolveLevel2) {
                costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.upgradeCost);
                buttonPromptText.text = "Evolve";
                if(Singleton<PlayerModel>.instance.gold < info.upgradeCost) {
                    buttonSprite.SetSprite("grayButtonBig");
                } else {
                    buttonSprite.SetSprite("goldButtonBig");
                }
            } else {
                if(Singleton<OptionsController>.instance.upgradeAmount == UpgradeAmount.Upgrade1) {
                    buttonPromptText.text = LocalizationModel.GetLocalizedString("LEVEL_UP") + "\n+" + 
                        GHTool.ShowDoubleInShortString(info.upgradeDamage) + " " + LocalizationModel.GetLocalizedString("DPS");
                } else {
                    buttonPromptText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_UP_MULTIPLE"), info.upgradeLevel) + "\n+" + GHTool.ShowDoubleInShortString(info.upgradeDamage)
                    + " " + LocalizationModel.GetLocalizedString("DPS");
                }

                costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(info.upgradeCost);

                if(Singleton<PlayerModel>.instance.gold < info.upgradeCost) {
                    buttonSprite.SetSprite("grayButtonBig");
                } else {
                    // Affordable level-ups use the blue sprite; the other affordable actions use
                    // the gold one.
                    buttonSprite.SetSprite("buttonBlueBig");
                }
            }
        }
    }
}
