/*
 * Turns player taps into attacks on the current monster, drives the player's animation states, and
 * runs the timed effects of active skills, clan helpers, orbs and equipment looks. A tap flows
 * from PressPlayerButton through DoSwipeAttack, which either runs DoPlayerAttack or starts a
 * frenzy coroutine, and both end in AttackMonster on the current stage logic. When a skill turns
 * Active, OnActiveSkillStatusChanged snapshots its plain amount, enhanced amount and enhanced flag
 * into three dictionaries; when it goes OnCooldown they are removed, and the GetCached* readers
 * then return -1 or false. Update keeps a smoothed taps-per-second figure that gates frenzy, and
 * OnStateFinished picks the next animation from idle counters. Start must run before taps arrive,
 * because it configures the input limiter and subscribes to the state, skill and equipment events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class PlayerController : Singleton<PlayerController> {
    /// <summary>
    /// Invoked from DoSwipeAttack only when the normal attack path's AttackMonster call returns
    /// true; frenzy taps never raise it.
    /// </summary>
    public System.Action PlayerTapDelegate;

    /// <summary>
    /// Configured in Start with the server's taps-per-second and cooldown values; DoSwipeAttack
    /// asks it whether input is allowed before each attack and then bumps its count.
    /// </summary>
    public LimitInputScript limitTouchScript;
    public PlayerLWFSprite playerSprite;
    public PlayerLWFSprite clanPlayerSprite;
    public PlayerAnimationStateHandler stateHandler;
    public SwipingController swipingController;

    /// <summary>
    /// Compared with the smoothed playerTapsPerSecond in Update; each 0.1 s window strictly above
    /// it adds 0.1 to secondsComboTapping.
    /// </summary>
    public int comboTapsPerSecondRequired = 6;
    /// <summary>
    /// Counts down the 0.1 s sampling window in Update; its first value of 1 means the first sample
    /// is taken after one second.
    /// </summary>
    float tapTimer = 1f;
    /// <summary>
    /// Grown each frame by the IdleTimer coroutine and zeroed only when a non-idle state finishes;
    /// past 300 seconds OnStateFinished switches to the standing idle animations.
    /// </summary>
    float idleTimeElapsed = 0f;
    /// <summary>
    /// Number of idle-family states finished in a row; multiples of 20 and 50 select the rest
    /// animations.
    /// </summary>
    int idleCount = 0;
    /// <summary>
    /// Smoothed rate, updated every 0.1 s as the mean of its previous value and the latest window's
    /// rate.
    /// </summary>
    float playerTapsPerSecond;
    /// <summary>
    /// Cleared at the end of every 0.1 s window, so it holds at most one window of taps.
    /// </summary>
    int tapAccum = 0; // Taps since last counter increase
    /// <summary>
    /// Length of the current combo streak in seconds; frenzy needs it at 0.5 or more, and any slow
    /// window resets it to 0.
    /// </summary>
    float secondsComboTapping = 0;

    List<ActiveSkillID> currentActiveSkills = new List<ActiveSkillID>();
    /// <summary>
    /// Aura object created by SetAura at the player's position; it is destroyed before a new one is
    /// made, and stays null for the default aura.
    /// </summary>
    public GameObject currentAura {
        get; private set;
    }

    /// <summary>
    /// Checked first in DoSwipeAttack; when false, taps do nothing, not even counting toward the
    /// combo rate.
    /// </summary>
    bool canAttack = true;
    /// <summary>
    /// Wait in seconds before the shadow clone particles start in PlaySkillPS.
    /// </summary>
    public float shadowClonePSDelay = 0.15f;
    /// <summary>
    /// Wait before the first burst particle object is enabled; the second delay applies only when
    /// the burst talent is taken.
    /// </summary>
    public float burstSkillPSDelay1 = 0.15f;
    public float burstSkillPSDelay2 = 0.15f;

    /// <summary>
    /// Spawned at (0, 4, 0) when Hand of Midas activates while its enhanced flag is cached.
    /// </summary>
    public GameObject megaCoinPrefab;

    /// <summary>
    /// Stored by Prestige and invoked once, then cleared, when the "prestige" state callback fires.
    /// </summary>
    System.Action onPrestigeComplete;

    /// <summary>
    /// Snapshot of each active skill's plain amount taken at activation; an entry exists only while
    /// the skill is active, which DoSwipeAttack relies on to detect Hand of Midas.
    /// </summary>
    private Dictionary<ActiveSkillID, double> activeSkillAmt = new Dictionary<ActiveSkillID, double>(GHComparers.ActiveSkillIDComparer);
    /// <summary>
    /// Talent-based amount captured at the same moment as the plain amount, whether or not the
    /// talent is owned.
    /// </summary>
    private Dictionary<ActiveSkillID, double> enhancedSkillAmt = new Dictionary<ActiveSkillID, double>(GHComparers.ActiveSkillIDComparer);
    /// <summary>
    /// Whether the skill's talent level was at least 1 at activation, so later talent changes don't
    /// alter a running skill.
    /// </summary>
    private Dictionary<ActiveSkillID, bool> isSkillEnhanced = new Dictionary<ActiveSkillID, bool>(GHComparers.ActiveSkillIDComparer);

    [Header("Skill PS")]
    public ParticleSystem shadowClonePS;
    public GameObject burstSkillPS1;
    public GameObject burstSkillPS2;
    public ParticleSystem handOfMidasPS;
    public ParticleSystem frenzyPS;
    public GameObject fireswordPSContainer;
    public GameObject fireDemonPS;

    /// <summary>
    /// Moved to a random point on an arc and re-enabled on each lightning proc.
    /// </summary>
    public GameObject lightningCritPS;

    public TextMeshPro clanPlayerText;

    bool holdingButton = false;

    /// <summary>
    /// Seconds left for the clan helper; Update counts it down and hides the helper, and
    /// ClanPlayerLoop keeps attacking only while it is positive.
    /// </summary>
    float clanPlayerTimer = 0;
    /// <summary>
    /// Index into PlayerAnimationStateHandler.attackAnimations for the clan helper, advanced and
    /// wrapped after each animation finishes.
    /// </summary>
    int clanPlayerAttack = 0;
    /// <summary>
    /// Seconds left on the fire orb; zero means no orb is running, and Update ends the orb state
    /// when it reaches zero.
    /// </summary>
    float fireOrbTimer = 0;
    float waterOrbTimer = 0;

    /// <summary>
    /// Non-null while a frenzy loop runs, so DoSwipeAttack starts at most one; the loop sets it
    /// back to null when the streak ends.
    /// </summary>
    IEnumerator currentFrenzyAttack;
    /// <summary>
    /// Kept so the "shadow_clone_end" callback can stop the running clone loop.
    /// </summary>
    IEnumerator currentShadowClone;

    /// <summary>
    /// Makes the Init equipment action apply only once, even if Init is sent again.
    /// </summary>
    bool equipmentInited = false;

    /// <summary>
    /// The clan sprite is switched on here and switched off again at the end of Start, after the
    /// initial equipment pass.
    /// </summary>
    private void Awake() {
        clanPlayerSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets up the input limiter, subscribes to state, skill and equipment events, applies the
    /// starting equipment, hides the clan helper and frenzy particles, and starts the idle clock.
    /// </summary>
    void Start () {
        limitTouchScript.SetMaxInputsPerSec(ServerVarsModel.tapsPerSecond);
        limitTouchScript.SetCoolDownDuration(ServerVarsModel.tapCoolDown);

        stateHandler.OnStateFinished += OnStateFinished;
        stateHandler.OnCallbackTriggered += OnStateCallback;

        Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate += OnActiveSkillStatusChanged;

        Singleton<EquipmentModel>.instance.UpdatedLook += UpdateLookHandler;
        Singleton<EquipmentModel>.instance.UpdatedBackpack += UpdatedBackpackHandler;

        // The Init branch ignores its equipment argument, so null is passed; it applies every
        // equipped category or its default.
        UpdatedBackpackHandler(EquipmentAction.Init, null);

        clanPlayerSprite.gameObject.SetActive(false);
        clanPlayerSprite.animationCompleteDelegate += ClanPlayerAnimationFinished;

        // Started by name, so it runs for the life of this component.
        StartCoroutine("IdleTimer");
        frenzyPS.gameObject.SetActive(false);
    }

    /// <summary>
    /// Detaches from the state handler's finished and callback events.
    /// </summary>
    void OnDestroy() {
        stateHandler.OnStateFinished -= OnStateFinished;
        stateHandler.OnCallbackTriggered -= OnStateCallback;
    }

    /// <summary>
    /// Advances the clan helper, fire orb and water orb countdowns, then samples the tap rate in
    /// 0.1 s windows.
    /// </summary>
    void Update () {
        // When the countdown crosses zero, the helper's animation stops and both sprite and name
        // are hidden; ClanPlayerLoop sees the same zero and ends.
        if (clanPlayerTimer > 0) {
            clanPlayerTimer -= Time.deltaTime;

            if (clanPlayerTimer <= 0) {
                clanPlayerTimer = 0;
                clanPlayerSprite.Stop();
                clanPlayerSprite.gameObject.SetActive(false);
                clanPlayerText.gameObject.SetActive(false);
            }
        }

        // Clamping to 0 keeps the end state from being sent twice; the timer only runs again after
        // ActivateFireOrb sets it.
        if (fireOrbTimer > 0) {
            fireOrbTimer -= Time.deltaTime;
            if (fireOrbTimer <= 0) {
                fireOrbTimer = 0;
                stateHandler.DoState("end_fire_orb", true);
            }
        }

        // Same countdown as the fire orb, ending the water orb state once.
        if (waterOrbTimer > 0) {
            waterOrbTimer -= Time.deltaTime;
            if (waterOrbTimer <= 0) {
                waterOrbTimer = 0;
                stateHandler.DoState("end_water_orb", true);
            }
        }

        //********** Combo-tap tracking **********//
        tapTimer -= Time.deltaTime;
        // Runs once per 0.1 s window, taking one sample.
        if (tapTimer <= 0) {
            // tapAccum is taps in 0.1 s, so times 10 gives taps per second, averaged with the last
            // estimate. Example: estimate 4 and one tap gives (4 + 10) / 2 = 7, above the default
            // 6; an empty next window drops it to 3.5.
            playerTapsPerSecond = ((playerTapsPerSecond + tapAccum * 10) / 2);
            // tapTimer is zero or negative here, so the overshoot past zero is taken from the next
            // 0.1 s window, keeping the windows 0.1 s apart. Example: tapTimer -0.02 gives a next
            // window of 0.08.
            tapTimer = 0.1f + tapTimer;
            tapAccum = 0;
            // Strictly greater, so a rate of exactly 6 does not extend the streak.
            if (playerTapsPerSecond > comboTapsPerSecondRequired) {
                secondsComboTapping += 0.1f;
            }
            else {
                // One slow window ends the streak, which makes FrenzyAttackLoop exit at its next
                // tick.
                secondsComboTapping = 0;
            }
        }
    }

    #region saved active skill values
    /// <summary>
    /// Returns -1 when the skill has no cached entry, that is, when it is not active; callers test
    /// for &gt; 0, so -1 reads as absent.
    /// </summary>
    double GetCachedSkillAmount(ActiveSkillID activeSkill) {
        if (activeSkillAmt.ContainsKey(activeSkill)) {
            return activeSkillAmt[activeSkill];
        }
        return -1;
    }

    /// <summary>
    /// Same -1 convention for the talent-based amount; callers check GetCachedSkillEnhanced first.
    /// </summary>
    double GetCachedEnhancedAmount(ActiveSkillID activeSkill) {
        if (enhancedSkillAmt.ContainsKey(activeSkill)) {
            return enhancedSkillAmt[activeSkill];
        }
        return -1;
    }

    /// <summary>
    /// False when the skill is not active, so enhanced effects are off outside a skill's active
    /// time.
    /// </summary>
    bool GetCachedSkillEnhanced(ActiveSkillID activeSkill) {
        if (isSkillEnhanced.ContainsKey(activeSkill)) {
            return isSkillEnhanced[activeSkill];
        }
        return false;
    }
    #endregion


    /// <summary>
    /// On Began the attack is attempted and the tap particle plays at the touch point even if the
    /// limiter rejects the attack; Ended clears the hold flag.
    /// </summary>
    public void PressPlayerButton(int touchIndex, TouchType touchType, Vector3 position) {
        if (touchType == TouchType.Began) {
            if (Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.TapBoost)) {
                holdingButton = true;
            }

            DoSwipeAttack(false, position);

            TapPsQueue.PlayPs(position);
        }
        else if(touchType == TouchType.Ended) {
            holdingButton = false;
        }
    }

    /// <summary>
    /// Rejected taps do nothing. An accepted tap is counted for the limiter, the combo rate and the
    /// tap achievement, and one crit roll drives both the sound and the attack.
    /// </summary>
    public void DoSwipeAttack(bool fireSpecial = false, Vector3 position=new Vector3()) {
        if (canAttack && limitTouchScript.InputAllowed()) {
            limitTouchScript.IncrementTapCount();
            tapAccum++;

            Singleton<AchievementModel>.instance.AddProgress(AchievementType.TapCount, 1);

            bool fireMonsterAttack = false;
            bool isCritical = Singleton<PlayerModel>.instance.IsTapDamageCritical();
            PlayAttackSound(isCritical);
            // The second argument is 2 when the Midas amount exceeds 10, else the amount truncated
            // to an int: 7.9 gives 7, 0.5 gives 0, 25 gives 2.
            if (activeSkillAmt.ContainsKey(ActiveSkillID.HandOfMidas)) {
                double handOfMidasGold = GetCachedSkillAmount(ActiveSkillID.HandOfMidas);
                CoinsQueue.DropInGame(handOfMidasGold, handOfMidasGold > 10 ? 2 : (int)handOfMidasGold);
            }

            // Frenzy needs four things: not already in frenzy, shadow clone enabled on the
            // handler, the enhanced flag cached at activation, and a streak of at least 0.5 s;
            // otherwise the tap is a normal attack.
            if (stateHandler.CurrentState != "frenzy_attack" && stateHandler.ShadowCloneEnabled && GetCachedSkillEnhanced(ActiveSkillID.ShadowClone) && secondsComboTapping >= 0.5f ) {

                stateHandler.DoState("frenzy_attack", true);

                // Applies the enhanced amount as a tap damage bonus under the skill's bonus key;
                // it is removed by the "shadow_clone_end" callback or on cooldown while frenzy is
                // the current state.
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.TapDamage, GetCachedEnhancedAmount(ActiveSkillID.ShadowClone), GetActiveSkillBonusString(ActiveSkillID.ShadowClone), true);
                // Later frenzy taps only refresh the state and bonus; the running loop does the
                // attacking.
                if (currentFrenzyAttack == null) {
                    frenzyPS.gameObject.SetActive(true);
                    currentFrenzyAttack = FrenzyAttackLoop(Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.ShadowClone));
                    StartCoroutine(currentFrenzyAttack);
                }
            }
            else {
                fireMonsterAttack = DoPlayerAttack(isCritical);
            }

            // fireMonsterAttack stays false on the frenzy path, so only a normal attack can raise
            // PlayerTapDelegate.
            if (fireMonsterAttack && PlayerTapDelegate != null) {
                PlayerTapDelegate();
            }
        }
    }

    /// <summary>
    /// Picks plain or critical damage, adds the cached TapBoost amount when it is positive, attacks
    /// the monster, rolls for a lightning proc, then plays the attack states and reports the damage
    /// and mana to the player model.
    /// </summary>
    bool DoPlayerAttack(bool isCrit) {
        bool fireMonsterAttack = false;
        double damage = Singleton<PlayerModel>.instance.currentDamage;

        if (isCrit) {

            stateHandler.DoState("critical_attack", true);

            // Crit damage replaces the base value rather than scaling it, and the TapBoost bonus
            // is added on top as a flat amount.
            damage = Singleton<PlayerModel>.instance.GetCriticalDamage();
            if (GetCachedSkillAmount(ActiveSkillID.TapBoost) > 0) {
                damage += GetCachedSkillAmount(ActiveSkillID.TapBoost);
            }
            // The returned flag comes straight from AttackMonster and becomes the method's result.
            fireMonsterAttack = Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(damage, DamageType.TapCrit);
            CheckForLightningAttack();
            Singleton<AchievementModel>.instance.AddProgress(AchievementType.CriticalCount, 1);
        }
        else {
            if (GetCachedSkillAmount(ActiveSkillID.TapBoost) > 0) {
                damage += GetCachedSkillAmount(ActiveSkillID.TapBoost);
            }
            fireMonsterAttack = Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(damage, DamageType.Tap);
            CheckForLightningAttack();
        }

        // When the fire golem is on, its attack state plays in addition to the player's.
        if (stateHandler.IfritEnabled) {
            stateHandler.DoState("golem_player_attack", true);
        }

        stateHandler.DoState("attacking", true);

        // Increment the player's total damage.
        Singleton<PlayerModel>.instance.DoTapDamage(damage);
        // Giving the player mana per tap
        Singleton<PlayerModel>.instance.DoTapMana();
        return fireMonsterAttack;
    }

    /// <summary>
    /// Procs only while CritBoost is active and enhanced; the cached enhanced amount acts as the
    /// chance against Random.value, so 0.25 procs on about a quarter of calls. The hit deals a
    /// server-set fraction of the monster's current HP as crit damage.
    /// </summary>
    bool CheckForLightningAttack() {
        if (GetCachedSkillEnhanced(ActiveSkillID.CritBoost) && Random.value < GetCachedEnhancedAmount(ActiveSkillID.CritBoost)) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.LightningAttack, AudioGroupEnum.SoundEffects, 1f);

            Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(ServerVarsModel.critSkillLightningAmount * Singleton<MonsterModel>.instance.GetMonsterCurrentHP(), DamageType.TapCrit);

            //Fire PS

            float angleVariation = Random.Range(-30f, 30f);
            Vector3 v = new Vector3(0f, 1.5f);
            float radius = 9;

            lightningCritPS.transform.rotation = Quaternion.Euler(new Vector3(-180f, 0f, angleVariation / 5));
            lightningCritPS.transform.position = new Vector3(v.x + radius * Mathf.Sin((angleVariation / 360) * Mathf.PI), v.y + radius* Mathf.Cos((angleVariation / 360) * Mathf.PI) , 1f);

            // Switching off and then on replays the effect even if a previous proc left it active.
            lightningCritPS.gameObject.SetActive(false);
            lightningCritPS.gameObject.SetActive(true);

            Singleton<MainCamera>.instance.ShakeCamera(0.6f, 0.05f, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Crits add an extra sound; the swipe sound depends on whether TapBoost is active, and its
    /// pitch is randomized between 0.8 and 1.5 on each call.
    /// </summary>
    void PlayAttackSound(bool isCrit) {
        if (isCrit) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.MonsterDeath, AudioGroupEnum.SoundEffects, 1f);
        }
        if (Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.TapBoost)) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.FireSwordSwipe, AudioGroupEnum.SoundEffects, 1f).pitch = Random.Range(0.8f, 1.5f);
        }
        else {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.BladeSlice5, AudioGroupEnum.SoundEffects, 1f).pitch = Random.Range(0.8f, 1.5f);
        }
    }

    /// <summary>
    /// Computes the plain and enhanced amounts at the current levels and writes them, with the
    /// enhanced flag, into the three caches, overwriting older entries. The snapshot holds even if
    /// damage or gold change while the skill runs.
    /// </summary>
    void SaveCachedSkillAmount(ActiveSkillID activeSkill) {
        double activeSkillDamage = GetActiveSkillAmount(activeSkill, false);
        double enhancedSkillDamage = GetActiveSkillAmount(activeSkill, true);
        if (activeSkillAmt.ContainsKey(activeSkill)) {
            activeSkillAmt[activeSkill] = activeSkillDamage;
        }
        else {
            activeSkillAmt.Add(activeSkill, activeSkillDamage);
        }
        if (enhancedSkillAmt.ContainsKey(activeSkill)) {
            enhancedSkillAmt[activeSkill] = enhancedSkillDamage;
        }
        else {
            enhancedSkillAmt.Add(activeSkill, enhancedSkillDamage);
        }
        if (isSkillEnhanced.ContainsKey(activeSkill)) {
            isSkillEnhanced[activeSkill] = ShouldDoEnhancedSkill(activeSkill);
        }
        else {
            isSkillEnhanced.Add(activeSkill, ShouldDoEnhancedSkill(activeSkill));
        }

    }
    /// <summary>
    /// Removes all three entries, after which the readers return -1, -1 and false for this skill.
    /// </summary>
    void ClearCachedSkillAmount(ActiveSkillID activeSkill) {
        if (activeSkillAmt.ContainsKey(activeSkill)) {
            activeSkillAmt.Remove(activeSkill);
        }
        if (enhancedSkillAmt.ContainsKey(activeSkill)) {
            enhancedSkillAmt.Remove(activeSkill);
        }
        if (isSkillEnhanced.ContainsKey(activeSkill)) {
            isSkillEnhanced.Remove(activeSkill);
        }
    }

    public void SetCanAttack(bool canAttack) {
        this.canAttack = canAttack;
    }

    
    #region active skill handling
    /// <summary>
    /// Caching happens before the switch so each case and the particle coroutine read this
    /// activation's values; the CritBoost case's else branch runs for any status other than Active.
    /// </summary>
    void OnActiveSkillStatusChanged(ActiveSkillID activeSkill, SkillStatus status) {
        // before we process the skill, handle pre-processing.
        if (status == SkillStatus.Active) {
            SaveCachedSkillAmount(activeSkill);
        }
        else if (status == SkillStatus.OnCooldown) {
            ClearCachedSkillAmount(activeSkill);
        }

        // ok now we process the skills.
        switch (activeSkill) {
            // The streak is reset on activation, so frenzy needs a fresh half second of fast
            // tapping after the clone starts.
            case ActiveSkillID.ShadowClone: {
                if (status == SkillStatus.Active) {
                    secondsComboTapping = 0;


                    stateHandler.DoState("start_shadow", true);
                }
                else if (status == SkillStatus.OnCooldown) {
                    stateHandler.DoState("end_shadow", true);
                    // Only an ongoing frenzy has the tap damage bonus and state to undo here.
                    if (stateHandler.CurrentState == "frenzy_attack") {
                        Singleton<BonusModel>.instance.RemoveBonus(GetActiveSkillBonusString(activeSkill), true);
                        stateHandler.Interrupt(false);
                    }
                }
                break;
            }
            // Only the animation variant is chosen here; the strike damage is dealt later by the
            // "heavenly_strike_attack" and "heavenly_strike_enhanced" callbacks.
            case ActiveSkillID.BurstDamage: {
                if (status == SkillStatus.Active) {
                    if (Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.BurstSkillBoost) > 0) {
                        stateHandler.DoState("heavenly_strike_up", true);
                    }
                    else {
                        stateHandler.DoState("heavenly_strike", true);
                    }
                }
                break;
            }
            // Starts the power-up state, and the golem with its particles when the fire tap talent
            // is taken; an idle player is interrupted.
            case ActiveSkillID.TapBoost: {
                if (status == SkillStatus.Active) {
                    stateHandler.DoState("start_power_up", true);
                    if (Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.FireTapSkillBoost) > 0) {
                        stateHandler.DoState("start_golem", true);
                        fireDemonPS.SetActive(true);
                    }

                    if (stateHandler.CurrentState == "idle") {
                        stateHandler.Interrupt(false);
                    }
                }
                else if (status == SkillStatus.OnCooldown) {
                    stateHandler.DoState("end_power_up", true);
                    // Ending the golem depends on the handler's IfritEnabled flag rather than on
                    // the talent level.
                    if (stateHandler.IfritEnabled) {
                        stateHandler.DoState("end_golem", true);
                        fireDemonPS.SetActive(false);
                    }

                    if (stateHandler.CurrentState == "power_up_idle") {
                        stateHandler.Interrupt(false);
                    }
                }
                
                break;
            }
            // Mega coin gold is monster gold times the Midas talent level times a server
            // multiplier, and Init receives 20 times that. Example: gold 100, level 2, multiplier
            // 0.5 gives 100, so Init gets 2000.
            case ActiveSkillID.HandOfMidas: {
                if (status == SkillStatus.Active && GetCachedSkillEnhanced(activeSkill)) {
                    var megaCoin = Instantiate(megaCoinPrefab, new Vector3(0, 4, 0f), Quaternion.identity);
                    if (megaCoin != null) {
                        double monsterGold = 0;
                        if (ServerVarsModel.midasUseBaseGold) {
                            monsterGold = Singleton<MonsterModel>.instance.GetMonsterBaseGold();
                        }
                        else {
                            monsterGold = Singleton<MonsterModel>.instance.GetMonsterCurrentGold();
                        }

                        double megaCoinGold = monsterGold * Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.MidasSkillBoost) * ServerVarsModel.midasSkillCoinMult;
                        megaCoin.GetComponent<MegaCoinParentScript>().Init(GetCachedEnhancedAmount(activeSkill), megaCoinGold * 20);
                    }
                }
                break;
            }
            // The cached amount becomes a crit chance bonus; the fire orb always starts and the
            // water orb only with the crit talent, and both end the same way.
            case ActiveSkillID.CritBoost: {
                if (status == SkillStatus.Active) {
                    Singleton<BonusModel>.instance.ModifyBonus(BonusType.CritChance, GetCachedSkillAmount(activeSkill), GetActiveSkillBonusString(activeSkill), true);

                    if (Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.CritSkillBoost) > 0) {
                        stateHandler.DoState("start_water_orb", true);
                    }
                    stateHandler.DoState("start_fire_orb", true);

                }
                else {
                    Singleton<BonusModel>.instance.RemoveBonus(GetActiveSkillBonusString(activeSkill), true);
                    if (Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.CritSkillBoost) > 0) {
                        stateHandler.DoState("end_water_orb", true);
                    }
                    stateHandler.DoState("end_fire_orb", true);
                }
                break;
            }
        }
        // Every activation also starts the skill's particle coroutine, including skills with no
        // visuals.
        if (status == SkillStatus.Active) {
            StartCoroutine(PlaySkillPS(activeSkill));
        }
    }
    #endregion

    /// <summary>
    /// Picks a random top-ten clan member other than the local player and dresses the helper in
    /// their gear except Aura and Slash; with no one to pick, the helper still shows and attacks
    /// with its previous look.
    /// </summary>
    public void ShowClanPlayer(float duration, float attacksPerSecond) {
        List<string> playerNames = Singleton<ClanModel>.instance.myClan.GetTopTen();
        if (playerNames.Contains(Singleton<ClanModel>.instance.player.playerID)) {
            playerNames.Remove(Singleton<ClanModel>.instance.player.playerID);
        }
        if (playerNames.Count > 0) {
            // The upper bound of the integer Random.Range is exclusive, so the index is always
            // within the list.
            string id = playerNames[Random.Range(0, playerNames.Count)];
            ClanMember m = Singleton<ClanModel>.instance.myClan.GetMember(id);
            // An empty name hides the label rather than showing a blank one.
            if (m.playerName != string.Empty) {
                clanPlayerText.gameObject.SetActive(true);
                clanPlayerText.text = m.playerName;
            }
            else {
                clanPlayerText.gameObject.SetActive(false);
            }
            foreach (KeyValuePair<EquipmentCategory, EquipmentID> entry in m.equipment) {
                if (entry.Key == EquipmentCategory.Aura) {
                    continue;
                }
                else if (entry.Key == EquipmentCategory.Slash) {
                    continue;
                }
                else {
                    clanPlayerSprite.SetEquipment(entry.Key, entry.Value);
                }
            }
        }

        // Update counts this down and hides the helper at zero.
        clanPlayerTimer = duration;
        clanPlayerSprite.gameObject.SetActive(true);
        clanPlayerSprite.SetAnimationSpeed(4);
        clanPlayerSprite.PlayAnimation(PlayerAnimationStateHandler.attackAnimations[clanPlayerAttack]);

        // Started by name with the rate as its argument.
        StartCoroutine("ClanPlayerLoop", attacksPerSecond);
    }

    /// <summary>
    /// Attacks every 1 / attacksPerSecond seconds while the helper timer is positive, with a sound
    /// on every second attack; a rate of zero or less makes no attacks. Damage is average-crit
    /// player damage times the ClanQTEDamage bonus.
    /// </summary>
    IEnumerator ClanPlayerLoop(float attacksPerSecond) {
        if (attacksPerSecond <= 0) {
            yield break;
        }
        // Example: 4 attacks per second gives a 0.25 s wait, so a 3 s helper makes about 12
        // attacks.
        WaitForSeconds waitTime = new WaitForSeconds((1 / attacksPerSecond));
        int soundsPerAttack = 2;
        int soundTimer = 0;

        while (clanPlayerTimer > 0) {
            soundTimer++;
            if (soundTimer % soundsPerAttack == 0) {
                var sound = Singleton<AudioController>.instance.PlaySound(SoundEnum.BladeSlice5, AudioGroupEnum.SoundEffects, 1f);
                sound.pitch = Random.Range(1.6f, 2);
                sound.volume = 0.7f;
            }

            double damage = Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit() * Singleton<BonusModel>.instance.GetBonus(BonusType.ClanQTEDamage);
            Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(damage, DamageType.Tap);
            yield return waitTime;
        }
    }

    /// <summary>
    /// Wraps through the attack animations, for example 0, 1, 2, 0 with three of them.
    /// </summary>
    void ClanPlayerAnimationFinished(PlayerAnimations animation) {
        clanPlayerAttack = (clanPlayerAttack + 1) % PlayerAnimationStateHandler.attackAnimations.Length;
        clanPlayerSprite.PlayAnimation(PlayerAnimationStateHandler.attackAnimations[clanPlayerAttack]);
    }

    /// <summary>
    /// Calling again while the orb runs restarts the countdown with the new duration.
    /// </summary>
    public void ActivateFireOrb(float seconds) {
        fireOrbTimer = seconds;
        stateHandler.DoState("start_fire_orb", true);
    }

    public void ActivateWaterOrb(float seconds) {
        waterOrbTimer = seconds;
        stateHandler.DoState("start_water_orb", true);
    }

    /// <summary>
    /// A second call before the "prestige" callback replaces the first callback.
    /// </summary>
    public void Prestige(System.Action onComplete = null) {
        onPrestigeComplete = onComplete;
        stateHandler.DoState("prestige", true);
    }

    #region state and state callbacks
    /// <summary>
    /// Frenzy replays itself while its conditions hold. Otherwise idle-family finishes raise
    /// idleCount and other states reset the idle counters, and then TapBoost forces power_up_idle,
    /// or else long idling picks the standing animations and the count picks the rest ones.
    /// </summary>
    void OnStateFinished(string finishedState) {
        if (finishedState == "frenzy_attack" && stateHandler.ShadowCloneEnabled && secondsComboTapping >= 0.5f) {
            stateHandler.DoState("frenzy_attack", false);
        }
        else {
            if (IsStateIdleVariation(finishedState)) {
                idleCount++;
            }
            else {
                idleTimeElapsed = 0;
                idleCount = 0;
            }

            if (Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.TapBoost)) {
                stateHandler.SetNextState("power_up_idle", false, true);
            }
            else {
                // idleTimeElapsed is reset only when a non-idle state finishes, so after 300 s of
                // idling, idle moves to idle_stand and then stays in idle_stand_loop.
                if (finishedState == "idle" && idleTimeElapsed > 300f ) {
                    stateHandler.SetNextState("idle_stand", false, true);
                }
                else if ((finishedState == "idle_stand" || finishedState == "idle_stand_loop") && idleTimeElapsed > 300f ) {
                    stateHandler.SetNextState("idle_stand_loop", false, true);
                }
                else if (idleCount == 0) {
                    stateHandler.SetNextState("idle", false, true);
                }
                else if (idleCount % 50 == 0) {
                    stateHandler.SetNextState("idle_rest_2", false, true);
                }
                else if (idleCount % 20 == 0) {
                    stateHandler.SetNextState("idle_rest_1", false, true);
                }
                else {
                    stateHandler.SetNextState("idle", false, true);
                }
            }
        }
    }

    /// <summary>
    /// power_up_idle is not in this list, so finishing it resets the idle counters.
    /// </summary>
    bool IsStateIdleVariation(string finishedState) {
        if (finishedState == "idle" ||
         finishedState == "idle_stand" || finishedState == "idle_stand_loop" ||
         finishedState == "idle_rest_1" || finishedState == "idle_rest_2") {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Never ends; only OnStateFinished resets the clock it advances.
    /// </summary>
    IEnumerator IdleTimer() {
        idleTimeElapsed = 0;
        while (true) {
            idleTimeElapsed += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Unknown callback names are ignored.
    /// </summary>
    void OnStateCallback(string callbackAction) {
        // we call PlayerController functions here.
        switch (callbackAction) {
            case "shadow_clone_begin": {
                // now spawn our shadow clones.
                var totalSkillDamage = GetCachedSkillAmount(ActiveSkillID.ShadowClone);
                // The clone rate is the cached ShadowClone amount, and its damage is the
                // average-crit player damage taken at this moment.
                currentShadowClone = ShadowCloneAttackLoop(totalSkillDamage, Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit());
                StartCoroutine(currentShadowClone);
                break;
            }
            case "shadow_clone_end": {
                if (currentShadowClone != null) {
                    StopCoroutine(currentShadowClone);
                    currentShadowClone = null;
                }
                // Also removes the frenzy tap damage bonus, which shares this skill's bonus key.
                Singleton<BonusModel>.instance.RemoveBonus(GetActiveSkillBonusString(ActiveSkillID.ShadowClone), true);
                break;
            }
            case "heavenly_strike_attack": {
                // Uses the plain BurstDamage amount cached at activation.
                Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(GetCachedSkillAmount(ActiveSkillID.BurstDamage), DamageType.ActiveSkillHeavenlyStrike);
                Singleton<MainCamera>.instance.ShakeCamera(0.3f, 0.015f, false);
                break;
            }
            case "heavenly_strike_enhanced": {
                // The extra strike applies only if the burst talent was owned at activation.
                if (GetCachedSkillEnhanced(ActiveSkillID.BurstDamage)) {
                    Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(GetCachedEnhancedAmount(ActiveSkillID.BurstDamage), DamageType.ActiveSkillHeavenlyStrike);
                    Singleton<MainCamera>.instance.ShakeCamera(0.65f, 0.02f, false);
                }
                break;
            }
            case "golem_attack": {
                // The golem hits with the enhanced TapBoost amount cached at activation.
                if (GetCachedSkillEnhanced(ActiveSkillID.TapBoost)) {
                    Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(GetCachedEnhancedAmount(ActiveSkillID.TapBoost), DamageType.ActiveSkillFireGolem);
                }
                break;
            }
            case "prestige": {
                // Cleared after use, so one prestige triggers the callback once.
                if(onPrestigeComplete != null) {
                    onPrestigeComplete();
                    onPrestigeComplete = null;
                }
                break;
            }
        }
    }
    #endregion

    #region particle systems stuff
    /// <summary>
    /// BurstDamage shows one or two effects and hides both after 3 s; Hand of Midas and TapBoost
    /// visuals last the skill's base duration; ShadowClone plays its particles after a delay; the
    /// remaining skills show nothing.
    /// </summary>
    IEnumerator PlaySkillPS(ActiveSkillID skillID) {
        switch (skillID) {
            case ActiveSkillID.BurstDamage: {
                yield return new WaitForSeconds(burstSkillPSDelay1);

                burstSkillPS1.SetActive(true);
                if (Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.BurstSkillBoost) > 0) {
                    yield return new WaitForSeconds(burstSkillPSDelay2);
                    burstSkillPS2.SetActive(true);
                }
                yield return new WaitForSeconds(3f);
                burstSkillPS1.SetActive(false);
                burstSkillPS2.SetActive(false);
                break;
            }
            case ActiveSkillID.CritBoost: {
                break;
            }
            case ActiveSkillID.HandOfMidas: {
                handOfMidasPS.Play();
                yield return new WaitForSeconds(Singleton<ActiveSkillModel>.instance.GetSkillInfo(skillID).GetDuration(false));
                handOfMidasPS.Stop();
                break;
            }
            case ActiveSkillID.HelperBoost: {
                break;
            }
            case ActiveSkillID.SeventhSkill: {
                break;
            }
            case ActiveSkillID.ShadowClone: {
                yield return new WaitForSeconds(shadowClonePSDelay);
                shadowClonePS.Play();
                break;
            }
            case ActiveSkillID.TapBoost: {
                fireswordPSContainer.gameObject.SetActive(true);
                yield return new WaitForSeconds(Singleton<ActiveSkillModel>.instance.GetSkillInfo(skillID).GetDuration(false));
                fireswordPSContainer.gameObject.SetActive(false);
                break;
            }
        }
    }
    #endregion

    #region attack loops
    // attacks every 1 / attacksPerSecond. making two frame attack.
    // typical callsite: attacksPerSecond = Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.ShadowClone);
    IEnumerator FrenzyAttackLoop(double attacksPerSecond) {
        // A non-positive rate ends the loop before any attack.
        if (attacksPerSecond <= 0) {
            yield break;
        }
        int attackSoundsPerAttack = 5;
        Singleton<AudioController>.instance.PlaySound(SoundEnum.MagicSlice3, AudioGroupEnum.SoundEffects, 1f);
        // Each attack period is split into five ticks, with a swipe sound on every tick and an
        // attack on every fifth. Example: 2 attacks per second gives 0.1 s ticks and one attack
        // per 0.5 s.
        WaitForSeconds waitTimer = new WaitForSeconds((float)(1 / attacksPerSecond / attackSoundsPerAttack));
        int cycle = 0;

        while (true) {
            // Exits when the streak drops under 0.5 s or shadow clone is disabled, clearing the
            // reference so a later tap can start a new loop, and hiding the frenzy particles.
            if (secondsComboTapping < 0.5f || !stateHandler.ShadowCloneEnabled) {
                if (currentFrenzyAttack != null) {
                    currentFrenzyAttack = null;
                }
                frenzyPS.gameObject.SetActive(false);
                break;
            }
            // The sound's crit roll is separate from the attack's crit roll below.
            PlayAttackSound(Singleton<PlayerModel>.instance.IsTapDamageCritical());
            
            if (cycle == 0) {
                if (Singleton<PlayerModel>.instance.IsTapDamageCritical()) {
                    DoPlayerAttack(true);
                }
                else {
                    DoPlayerAttack(false);
                }
            }
            cycle++;
            cycle %= attackSoundsPerAttack;

            yield return waitTimer;
        }
    }

    /// <summary>
    /// Attacks repeatedly with clone damage until the ShadowClone cache entry is gone, which
    /// happens on cooldown, or until "shadow_clone_end" stops it.
    /// </summary>
    IEnumerator ShadowCloneAttackLoop(double attacksPerSecond, double attackDmg) {
        // cap shadow clone animations per second, since shadow clone amount scales too fast at the end of the game.
        if (attacksPerSecond > ServerVarsModel.maxShadowCloneAniPerSec) {
            // Capping keeps damage per second unchanged. Example: 40 per second with a cap of 10
            // becomes 10 per second at four times the damage.
            attackDmg = attackDmg * attacksPerSecond / ServerVarsModel.maxShadowCloneAniPerSec;
            attacksPerSecond = ServerVarsModel.maxShadowCloneAniPerSec;
        }

        if (attacksPerSecond <= 0) {
            yield break;
        }
        WaitForSeconds waitTimer = new WaitForSeconds((float)(1 / attacksPerSecond));

        // ClearCachedSkillAmount makes this read -1, which ends the loop at its next tick.
        while (GetCachedSkillAmount(ActiveSkillID.ShadowClone) > 0) {
            Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(attackDmg, DamageType.ActiveSkillShadowClone);
            yield return waitTimer;
        }
    }
    #endregion

    #region equipment stuff
    /// <summary>
    /// Equip applies the item; Hide applies the default look when the item is hidden and the item
    /// otherwise; Init applies each of Aura, Hat, Suit, Weapon and Slash once, falling back to the
    /// default when nothing is equipped or the item is hidden.
    /// </summary>
    private void UpdatedBackpackHandler(EquipmentAction iAction, EquipmentInfo iEquipment) {
        switch (iAction) {
            case EquipmentAction.Equip: {
                SetEquipment(iEquipment);
                break;
            }
            case EquipmentAction.Hide: {
                if (iEquipment.hidden) {
                    SetDefault(iEquipment.category);
                } else {
                    SetEquipment(iEquipment);
                }
                break;
            }
            case EquipmentAction.Init: {
                if (equipmentInited) break;
                equipmentInited = true;
                EquipmentInfo info;

                var aura = Singleton<EquipmentModel>.instance.GetEquippedInfo(EquipmentCategory.Aura);
                if (aura != null && !aura.hidden) {
                    SetEquipment(aura);
                }
                else {
                    SetDefault(EquipmentCategory.Aura);
                }

                info = Singleton<EquipmentModel>.instance.GetEquippedInfo(EquipmentCategory.Hat);
                if (info != null && !info.hidden) {
                    SetEquipment(info);
                }
                else {
                    SetDefault(EquipmentCategory.Hat);
                }

                info = Singleton<EquipmentModel>.instance.GetEquippedInfo(EquipmentCategory.Suit);
                if (info != null && !info.hidden) {
                    SetEquipment(info);
                }
                else {
                    SetDefault(EquipmentCategory.Suit);
                }

                info = Singleton<EquipmentModel>.instance.GetEquippedInfo(EquipmentCategory.Weapon);
                if (info != null && !info.hidden) {
                    SetEquipment(info);
                }
                else {
                    SetDefault(EquipmentCategory.Weapon);
                }

                info = Singleton<EquipmentModel>.instance.GetEquippedInfo(EquipmentCategory.Slash);
                if (info != null && !info.hidden) {
                    SetEquipment(info);
                } else {
                    SetDefault(EquipmentCategory.Slash);
                }
            
            
                break;
            }
        }
    }
    /// <summary>
    /// The new look argument is not used; the equipped info for the category is read again, and
    /// SetEquipment ignores a null result.
    /// </summary>
    private void UpdateLookHandler(EquipmentCategory iCategory, EquipmentID iNewLook) {
        SetEquipment(Singleton<EquipmentModel>.instance.GetEquippedInfo(iCategory));
    }
    /// <summary>
    /// Routes by category: Aura to SetAura, Slash to the state handler, everything else to the
    /// player sprite.
    /// </summary>
    private void SetEquipment(EquipmentInfo iEquipment) {
        if (iEquipment == null) {
            return;
        }

        if (iEquipment.category == EquipmentCategory.Aura) {
            SetAura(iEquipment.lookID);
        }
        else if (iEquipment.category == EquipmentCategory.Slash) {
            stateHandler.SetSlash(iEquipment.lookID);
        }
        else {
            playerSprite.SetEquipment(iEquipment);
        }
    }

    /// <summary>
    /// Same routing as SetEquipment, using each category's default look.
    /// </summary>
    private void SetDefault(EquipmentCategory iCategory) {
        if (iCategory == EquipmentCategory.Aura) {
            SetAura(EquipmentID.AuraDefault);
            return;
        }
        else if(iCategory == EquipmentCategory.Slash) {
            stateHandler.SetSlash(EquipmentID.SlashDefault);
            return;
        }
        playerSprite.SetDefaultEquipment(iCategory);
    }

    /// <summary>
    /// Replaces the aura object: the old one is destroyed first, the default aura leaves none, and
    /// any other look is loaded from Resources by its enum name and spawned at the player sprite's
    /// position without a parent.
    /// </summary>
    private void SetAura(EquipmentID auraName) {
        // destroyed the currently attached aura.
        if (currentAura != null) {
            Destroy(currentAura);
            currentAura = null;
        }

        if (auraName == EquipmentID.AuraDefault) {
            return;
        }

        var aura = (GameObject)Instantiate(Resources.Load("Prefabs/AuraPrefabs/" + auraName.ToString()), playerSprite.transform.position, Quaternion.identity);
        currentAura = aura;
    }
    #endregion

    #region utilies
    /// <summary>
    /// Maps each skill to the talent that enhances it; any skill not listed, such as SeventhSkill,
    /// maps to TalentID.None.
    /// </summary>
    public TalentID GetSkillTreeId(ActiveSkillID skillID) {
        TalentID skillTreeID = TalentID.None;
        switch (skillID) {
            case ActiveSkillID.BurstDamage: {
                skillTreeID = TalentID.BurstSkillBoost;
                break;
            }
            case ActiveSkillID.CritBoost: {
                skillTreeID = TalentID.CritSkillBoost;
                break;
            }
            case ActiveSkillID.HandOfMidas: {
                skillTreeID = TalentID.MidasSkillBoost;
                break;
            }
            case ActiveSkillID.HelperBoost: {
                skillTreeID = TalentID.HelperDmgSkillBoost;
                break;
            }
            case ActiveSkillID.ShadowClone: {
                skillTreeID = TalentID.CloneSkillBoost;
                break;
            }
            case ActiveSkillID.TapBoost: {
                skillTreeID = TalentID.FireTapSkillBoost;
                break;
            }
        }
        return skillTreeID;
    }

    /// <summary>
    /// The enhanced version applies once the mapped talent reaches level 1.
    /// </summary>
    public bool ShouldDoEnhancedSkill(ActiveSkillID skillID) {
        if (Singleton<SkillTreeModel>.instance.GetTalentLevel(GetSkillTreeId(skillID)) >= 1) {
            return true;
        }
        return false;
    }

    #region other
    /// <summary>
    /// Gives, for example, "ACTIVE_SKILL_ShadowClone"; adding and removing a bonus must use the
    /// same key.
    /// </summary>
    public string GetActiveSkillBonusString(ActiveSkillID skillID) {
        return "ACTIVE_SKILL_" + skillID.ToString();
    }

    // helper to not care about what to multiply for certain skills
    public double GetActiveSkillAmount(ActiveSkillID skillID, bool enhanced, int level) {
        // Amounts take three forms: scaled by average-crit player damage (BurstDamage, TapBoost,
        // enhanced Midas), scaled by monster gold (plain Midas), or raw values such as a crit
        // chance (CritBoost, HelperBoost, ShadowClone); unlisted skills give 0. Example: a burst
        // amount of 3 with average damage 1000 gives 3000.
        double activeSkillAmount = 0;

        switch (skillID) {
            case ActiveSkillID.BurstDamage: {
                if (enhanced) {
                    activeSkillAmount = Singleton<SkillTreeModel>.instance.GetTalentAmount(GetSkillTreeId(skillID), level) * Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit();
                }
                else {
                    activeSkillAmount = Singleton<ActiveSkillModel>.instance.GetSkillAmount(skillID, level) * Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit();
                }
                break;
            }
            case ActiveSkillID.CritBoost: {
                if (enhanced) {
                    activeSkillAmount = Singleton<SkillTreeModel>.instance.GetTalentAmount(GetSkillTreeId(skillID), level);
                }
                else {
                    activeSkillAmount = Singleton<ActiveSkillModel>.instance.GetSkillAmount(skillID, level);
                }
                break;
            }
            case ActiveSkillID.HandOfMidas: {
                if (enhanced) {
                    activeSkillAmount = Singleton<SkillTreeModel>.instance.GetTalentAmount(GetSkillTreeId(skillID), level) * Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit();
                }
                else if (ServerVarsModel.midasUseBaseGold) {
                    activeSkillAmount = Singleton<ActiveSkillModel>.instance.GetSkillAmount(skillID, level) * Singleton<MonsterModel>.instance.GetMonsterBaseGold();
                }
                else {
                    activeSkillAmount = Singleton<ActiveSkillModel>.instance.GetSkillAmount(skillID, level) * Singleton<MonsterModel>.instance.GetMonsterCurrentGold();
                }
                break;
            }
            case ActiveSkillID.HelperBoost: {
                if (enhanced) {
                    activeSkillAmount = Singleton<SkillTreeModel>.instance.GetTalentAmount(GetSkillTreeId(skillID), level);
                }
                else {
                    activeSkillAmount = Singleton<ActiveSkillModel>.instance.GetSkillAmount(skillID, level);
                }
                break;
            }
            case ActiveSkillID.ShadowClone: {
                if (enhanced) {
                    activeSkillAmount = Singleton<SkillTreeModel>.instance.GetTalentAmount(GetSkillTreeId(skillID), level);
                }
                else {
                    activeSkillAmount = Singleton<ActiveSkillModel>.instance.GetSkillAmount(skillID, level);
                }
                break;
            }
            case ActiveSkillID.TapBoost: {
                if (enhanced) {
                    activeSkillAmount = Singleton<SkillTreeModel>.instance.GetTalentAmount(GetSkillTreeId(skillID), level) * Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit();
                }
                else {
                    activeSkillAmount = Singleton<ActiveSkillModel>.instance.GetSkillAmount(skillID, level) * Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit();
                }
                break;
            }
        }
        return activeSkillAmount;
    }


    // gets current level
    public double GetActiveSkillAmount(ActiveSkillID skillID, bool enhanced) {
        // The level comes from the talent for the enhanced amount and from the skill itself for
        // the plain one.
        int level = 0;
        if (enhanced) {
            level = Singleton<SkillTreeModel>.instance.GetTalentLevel(GetSkillTreeId(skillID));
        }
        else {
            level = Singleton<ActiveSkillModel>.instance.GetSkillLevel(skillID);
        }
        return GetActiveSkillAmount(skillID, enhanced, level);
    }
    #endregion
    #endregion
}
