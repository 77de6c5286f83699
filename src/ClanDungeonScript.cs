/*
 * Runs one clan dungeon fight session. Init moves the camera to a separate area at y -100, loads
 * the player and up to two helper heroes, restores the monster's broken parts and picks which
 * shadow heroes jump in; a cheer and a countdown then lead into StartGame. During play, player
 * taps and timed hero hits all go through DamageMonster, which lowers the shared
 * monsterCurrentHealth, redraws the health bar and breaks off monster parts at health thresholds.
 * EndGame runs once, when either health or time runs out; it shows the end panel and reports taps
 * to the server. A tap after the server reply and a delay calls CleanUpAndDestroy, which undoes
 * Init's camera, HUD, sound and touch changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ClanDungeonScript : MonoBehaviour
{
    /// <summary>
    /// Rate-limits player taps; Init sets its limits from server variables.
    /// </summary>
    public LimitInputScript limitTouchScript;
    /// <summary>
    /// True only between StartGame and EndGame; it gates hero attacks, the attack branch of
    /// TapEvent and the single run of EndGame.
    /// </summary>
    private bool gameStarted = false;
    /// <summary>
    /// Set 3 seconds after the server reply; while it is true and gameStarted is false, a tap
    /// closes the scene.
    /// </summary>
    private bool tapToContinue = false;

    [Header("Player")]
    public PlayerLWFSprite player;
    public DungeonPlayerAnimationStateHandler playerStateHandler;

    [Header("Monster")]
    public DungeonMonsterLWFSprite monster;

    [Header("Heroes")]
    public PlayerLWFSprite hero2;
    public DungeonPlayerAnimationStateHandler hero2StateHandler;
    public TextMeshPro hero2Name;
    public PlayerLWFSprite hero3;
    public DungeonPlayerAnimationStateHandler hero3StateHandler;
    public TextMeshPro hero3Name;
    /// <summary>
    /// Seconds until the next hero hit or attack animation; Update counts each one down and reloads
    /// it when it reaches zero.
    /// </summary>
    private float hero2Cooldown = 0;
    private float hero3Cooldown = 0;
    private float hero2AnimCooldown = 0;
    private float hero3AnimCooldown = 0;
    /// <summary>
    /// Hero hits per second, giving one hit every 1/3 s, while animPerSecHero replays the attack
    /// animation every 1/6 s.
    /// </summary>
    private float tapPerSecondHero = 3;
    private float animPerSecHero = 6;

    public float cheerDelay = 1;
    public float cheerTime = 1;

    [Header("Health Bar")]
    public GameObject parentHealth;
    public tk2dSlicedSprite[] progressBars;
    public tk2dSlicedSprite[] underProgressBars;
    public TextMeshPro healthText;
    /// <summary>
    /// Full width of a health bar, read from bar 0 in Init before the first UpdateHealthBar shrinks
    /// it.
    /// </summary>
    private float totalProgress;

    [Header("Fade Screen")]
    public GameObject fadeScreen;
    public float fadetime;

    DungeonMonsterAnimations[] hitAnims = new DungeonMonsterAnimations[] {
    DungeonMonsterAnimations.Hit1,
    DungeonMonsterAnimations.Hit2,
    DungeonMonsterAnimations.Hit3
    };
    /// <summary>
    /// Index into hitAnims of the previous player hit, so the same hit animation never plays twice
    /// in a row; -1 before the first hit.
    /// </summary>
    private int lastHit = -1;
    private Vector3 tapTextOffset = new Vector3(0, 1, -1);

    [Header("Shadow Heroes")]
    public float jumpInDuration;
    public ShadowHeroLWFSprite[] shadowHero;
    public GameObject parentShip;

    [Header("Time")]
    public GameObject parentTimer;
    public TextMeshPro timerText;
    public tk2dSprite timerSemiCircle;
    public Color timerBackgroundColor;
    private float playTime;
    private float timeRemaining;
    private float lastTimedTime;

    [Header("End Panel")]
    public GameObject endPanel;
    public Transform endTop;
    public Transform endBottom;
    public TextMeshPro endTitleText;
    public TextMeshPro tappedXTimeText;
    public TextMeshPro didXDamageText;
    public TextMeshPro continueText;
    public TextMeshPro continueDescText;

    /// <summary>
    /// Debug level counter advanced by the F key in Update.
    /// </summary>
    private int testLvl = 1;

    private bool usedDiamond;
    private int diamondAmount;

    private float monsterCurrentHealth;
    /// <summary>
    /// Health at entry; ShowEndPanel caps the reported damage at this value.
    /// </summary>
    private float endPanelMaxHealth;
    private float monsterTotalHealth;
    private int monsterLevel;
    private int taps;
    private float playerDamage;
    private float hero2Damage;
    private float hero3Damage;

    public GameObject brakeOffPS;

    /// <summary>
    /// Last monster part broken off; ShowNewDamage starts a removal only when the deepest part
    /// reached differs from it.
    /// </summary>
    private string lastPart = string.Empty;

    /// <summary>
    /// Local offsets inside the monster's transform where PlayMonsterDamagePS spawns the break-off
    /// particles for each body area.
    /// </summary>
    private Vector2 headPos = new Vector2(-0.02f, 0.26f);
    private Vector2 upperBodyPos = new Vector2(-0.02f, -0.13f);
    private Vector2 lowerBodyPos = new Vector2(-0.02f, -0.01f);
    private Vector2 rightShoulderPos = new Vector2(-0.25f, 0.2f);
    private Vector2 rightLowerArmPos = new Vector2(-0.25f, 0.1f);
    private Vector2 rightHandPos = new Vector2(-0.25f, -0.04f);
    private Vector2 leftShoulderPos = new Vector2(0.2f, 0.23f);
    private Vector2 leftLowerArmPos = new Vector2(0.2f, 0.03f);
    private Vector2 leftHandPos = new Vector2(0.2f, -0.06f);

    /// <summary>
    /// Sum of damage from player taps only; the end panel adds hero damage from their max values
    /// instead.
    /// </summary>
    private float playerDamageDelt = 0;
    private float hero2MaxDamage = 0;
    private float hero3MaxDamage = 0;

    /// <summary>
    /// Indices into shadowHero of heroes that are out: heroes of broken parts from SetOut and
    /// RemoveMonsterPart, plus those dropped at random in Init. Heroes listed here neither jump in
    /// nor jump out.
    /// </summary>
    private List<int> outHelper = new List<int>();    

    /// <summary>
    /// Fields that depend on each other are filled in order: totalProgress before UpdateHealthBar,
    /// health values before ShowStartDamage, and ShowStartDamage before the shadow hero selection
    /// that counts its entries in outHelper. Current and total HP are passed separately, so a fight
    /// can resume on a partly damaged monster.
    /// </summary>
    public void Init(string hero2Code, string hero3Code, int iCurrentHP, int iTotalHP, int iMonsterLevel, bool iUsedDiamond = false, int iDiamondAmount = 0)
    {
        Singleton<LocalizationModel>.instance.SetFont(endTitleText);
        Singleton<LocalizationModel>.instance.SetFont(tappedXTimeText);
        Singleton<LocalizationModel>.instance.SetFont(didXDamageText);
        Singleton<LocalizationModel>.instance.SetFont(continueText);
        Singleton<LocalizationModel>.instance.SetFont(continueDescText);

        Singleton<AudioController>.instance.DungeonSoundOn();

        limitTouchScript.SetMaxInputsPerSec(ServerVarsModel.tapsPerSecond);
        limitTouchScript.SetCoolDownDuration(ServerVarsModel.tapCoolDown);

        // The session lives at y -100 and the camera follows it there; CleanUpAndDestroy sets the
        // camera back to y 0.
        transform.position = new Vector3(0, -100, -25);
        Vector3 camPos = Singleton<MainCamera>.instance.camera.transform.position;
        camPos.y = -100;
        Singleton<MainCamera>.instance.camera.transform.position = camPos;

        Singleton<HUD>.instance.HUDCamera.gameObject.SetActive(false);

        playTime = ServerVarsModel.clanDungoenPlayTime;

        ClanController clan = Singleton<ClanController>.instance;
        ClanMember player = Singleton<ClanModel>.instance.player;

        // Each player hit deals the player's score, with a floor of 50.
        playerDamage = Mathf.Max(player.score, 50);

        clan.UpdateClanMemberCustomization();

        clan.LoadClanMemberCustomization(player, this.player, playerStateHandler);

        // An empty code hides both the hero and its name. A code not found in the clan hides only
        // the hero sprite, so the name label stays active. Hidden heroes never attack, because
        // Update checks activeSelf.
        if (hero2Code != string.Empty)
        {
            ClanMember hero2Model = Singleton<ClanModel>.instance.myClan.GetMember(hero2Code);
            if (hero2Model != null)
            {
                hero2Name.text = hero2Model.playerName;
                hero2MaxDamage = Mathf.Max(hero2Model.score, 50) * ServerVarsModel.clanDungoenHeroTaps * ServerVarsModel.clanDungoenPlayTime;
                // Per-hit damage spreads it over the play time at tapPerSecondHero hits, so 9000 /
                // (30 * 3) gives 100 per hit.
                hero2Damage = hero2MaxDamage / (playTime * tapPerSecondHero);
                hero2Cooldown = 1 / tapPerSecondHero;
                hero2AnimCooldown = 1 / animPerSecHero;

                clan.LoadClanMemberCustomization(hero2Model, this.hero2, hero2StateHandler);
            }
            else
            {
                hero2.gameObject.SetActive(false);
            }
        }
        else
        {
            hero2.gameObject.SetActive(false);
            hero2Name.gameObject.SetActive(false);
        }

        if (hero3Code != string.Empty)
        {
            ClanMember hero3Model = Singleton<ClanModel>.instance.myClan.GetMember(hero3Code);
            if (hero3Model != null)
            {
                hero3Name.text = hero3Model.playerName;
                hero3MaxDamage = Mathf.Max(hero3Model.score, 50) * ServerVarsModel.clanDungoenHeroTaps * ServerVarsModel.clanDungoenPlayTime;
                hero3Damage = hero3MaxDamage / (playTime * tapPerSecondHero);
                // Starting at 1.5 times the interval delays hero 3's first hit by half an interval
                // behind hero 2 (about 0.17 s at 3 hits per second); later reloads in Update use
                // the plain interval.
                hero3Cooldown = 1.5f * (1 / tapPerSecondHero);
                hero3AnimCooldown = 1 / animPerSecHero;

                clan.LoadClanMemberCustomization(hero3Model, this.hero3, hero3StateHandler);
            }
            else
            {
                hero3.gameObject.SetActive(false);
            }
        }
        else
        {
            hero3.gameObject.SetActive(false);
            hero3Name.gameObject.SetActive(false);
        }
        taps = 0;

        usedDiamond = iUsedDiamond; 
        diamondAmount = iDiamondAmount;

        monsterLevel = iMonsterLevel;

        totalProgress = progressBars[0].dimensions.x;

        monsterTotalHealth = iTotalHP;
        monsterCurrentHealth = iCurrentHP;
        endPanelMaxHealth = iCurrentHP;

        UpdateHealthBar(true);

        SetUpMonsterLWF(iMonsterLevel);

        ShowStartDamage();

        fadeScreen.SetActive(true);
        GHTool.Fade(fadeScreen, Color.black, Color.clear, fadetime, 0, false);

        // Screen elements are laid out for an orthographic size of 9.5, and the difference shifts
        // them. With size 8 the offset is 1.5: the timer, health bar and monster move down 1.5
        // units and the ship moves up 0.75.
        float orthoOffset = 9.5f - Singleton<MainCamera>.instance.camera.orthographicSize;

        Vector3 offset = parentTimer.transform.position;
        offset.y -= orthoOffset;
        parentTimer.transform.position = offset;

        offset = parentHealth.transform.position;
        offset.y -= orthoOffset;
        parentHealth.transform.position = offset;

        offset = monster.transform.position;
        offset.y -= orthoOffset;
        monster.transform.position = offset;

        offset = parentShip.transform.position;
        offset.y += (orthoOffset / 2);
        parentShip.transform.position = offset;

        // Each clan member beyond the three fighters allows one shadow hero; a clan of three or
        // fewer allows none.
        int allowedShadowHeroes = Singleton<ClanModel>.instance.myClan.MemberCount - 3;

        if (allowedShadowHeroes < 0)
        {
            allowedShadowHeroes = 0;
        }

        // Heroes already marked out by ShowStartDamage reduce the number to drop. Example: 10
        // shadow heroes, 2 out from broken parts and 5 allowed leaves 3 more to remove at random.
        int shadowsToBeRemoved = shadowHero.Length - outHelper.Count - allowedShadowHeroes;

        // Retries random indices until enough distinct ones are added; the Count check stops the
        // loop once every hero is out.
        while (shadowsToBeRemoved > 0 && outHelper.Count < shadowHero.Length)
        {
            int shadowToBeRemoved = UnityEngine.Random.Range(0, shadowHero.Length);
            if (!outHelper.Contains(shadowToBeRemoved))
            {
                outHelper.Add(shadowToBeRemoved);
                shadowsToBeRemoved--;
            }
        }

        for (int i = 0; i < shadowHero.Length; ++i)
        {
            // Every shadow hero is reset to frame 0, but only those not in outHelper get a jump-in
            // coroutine.
            shadowHero[i].SetAnimationFrame(0);
            if (!outHelper.Contains(i))
            {
                StartCoroutine("ShadowHeroJumpIn", shadowHero[i]);
            }
        }

        // Cheer runs fadetime + cheerDelay after Init, and StartGame follows cheerTime later; the
        // start-up countdown spans that whole time, so it nears 0 as play starts.
        Invoke("Cheer", fadetime + cheerDelay);

        StartCoroutine("StartUpTimer", fadetime + cheerDelay + cheerTime);
    }

    private void Cheer()
    {
        playerStateHandler.DoState("cheering", true);
        Invoke("StartGame", cheerTime);
    }

    private void StartGame()
    {
        gameStarted = true;

        // Taps are heard only from here on; CleanUpAndDestroy removes this handler.
        Singleton<TouchController>.instance.touchEvent += TapEvent;

        timeRemaining = playTime;
        lastTimedTime = GHTime.time;
        StartCoroutine("StartCircleTimer");

        StopCoroutine("StartUpTimer");
        // UpdateTimer subtracts the real elapsed GHTime, so the 0.1 s repeat only sets how often
        // the display refreshes.
        InvokeRepeating("UpdateTimer", 0, 0.1f);
    }

    private void TapEvent(int touchIndex, TouchType touchType, Vector3 worldPosition)
    {
        // Only touch-end events count, so a held finger gives one tap. During play each allowed
        // tap is an attack; after EndGame, taps are ignored until tapToContinue is set.
        if (touchType == TouchType.Ended)
        {
            if (gameStarted)
            {
                if (limitTouchScript.InputAllowed())
                {
                    limitTouchScript.IncrementTapCount();
                    Attack(1);
                }
            }
            else
            {
                if (tapToContinue)
                {
                    CleanUpAndDestroy();
                }
            }
        }
    }

    private int lastNumber = 0;

    private void Update()
    {
        // Debug key: each press loads the next monster sheet level, starting at 1.
        if (Input.GetKeyDown(KeyCode.F))
        {
            Debug.LogError("Level " + testLvl);
            SetUpMonsterLWF(testLvl);
            testLvl++;
        }

        if (gameStarted)
        {
            // Each counter drops by the frame time. Once it reaches zero or below, it reloads to
            // the full interval and drops the overshoot, so a hero gets at most one hit and one
            // animation per frame.
            if (hero2AnimCooldown > 0)
            {
                hero2AnimCooldown -= Time.deltaTime;
            }
            else
            {
                if (hero2.gameObject.activeSelf)
                {
                    hero2AnimCooldown = 1 / animPerSecHero;
                    hero2StateHandler.DoState("attacking", true);
                }
            }
            if (hero2Cooldown > 0)
            {
                hero2Cooldown -= Time.deltaTime;
            }
            else
            {
                if (hero2.gameObject.activeSelf)
                {
                    hero2Cooldown = 1 / tapPerSecondHero;
                    Attack(2);
                }
            }

            if (hero3AnimCooldown > 0)
            {
                hero3AnimCooldown -= Time.deltaTime;
            }
            else
            {
                if (hero3.gameObject.activeSelf)
                {
                    hero3AnimCooldown = 1 / animPerSecHero;
                    hero3StateHandler.DoState("attacking", true);
                }
            }
            if (hero3Cooldown > 0)
            {
                hero3Cooldown -= Time.deltaTime;
            }
            else
            {
                if (hero3.gameObject.activeSelf)
                {
                    hero3Cooldown = 1 / tapPerSecondHero;
                    Attack(3);
                }
            }
        }
    }

    /// <summary>
    /// Only player taps (iPlayer 1) play the slice sound at a random pitch, play the attack
    /// animation and add to taps; any other value goes straight to DamageMonster.
    /// </summary>
    private void Attack(int iPlayer)
    {
        if (iPlayer == 1)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.BladeSlice5, AudioGroupEnum.DungeonSoundEffects).pitch = UnityEngine.Random.Range(0.8f, 1.5f);
            playerStateHandler.DoState("attacking", true);
            taps++;
        }
        DamageMonster(iPlayer);
    }

    private void DamageMonster(int iPlayer)
    {
        if (iPlayer == 1)
        {
            // If the roll repeats the last hit, it moves to the next one modulo 3, so with lastHit
            // 2 a roll of 2 becomes 0.
            int rand = UnityEngine.Random.Range(0, hitAnims.Length);
            if (rand == lastHit)
            {
                rand = (rand + 1) % hitAnims.Length;
            }
            lastHit = rand;
            // Clearing the queue first lets the new hit interrupt any queued animation; idle is
            // then queued to follow it.
            monster.ClearQueue();
            monster.PlayAnimation(hitAnims[rand], LWFAnimationClipType.PlayOnce);
            monster.QueueAnimation(DungeonMonsterAnimations.Idle, LWFAnimationClipType.Loop);

            FadingTextQueue.ShowText(playerDamage, player.transform.position + tapTextOffset, GHtk2dFont.TitanOrange);

            monsterCurrentHealth -= playerDamage;
            playerDamageDelt += playerDamage;

            // Only player hits can break off parts; hero hits lower health without checking
            // thresholds, so a break shows on the next player tap.
            ShowNewDamage();
        }
        else if (iPlayer == 2)
        {
            FadingTextQueue.ShowText(hero2Damage, hero2.transform.position + tapTextOffset, GHtk2dFont.TitanOrange);
            monsterCurrentHealth -= hero2Damage;
        }
        else
        {
            FadingTextQueue.ShowText(hero3Damage, hero3.transform.position + tapTextOffset, GHtk2dFont.TitanOrange);

            monsterCurrentHealth -= hero3Damage;
        }

        UpdateHealthBar();

        // The hit that empties health plays Death and runs EndGame; EndGame ignores later calls
        // once gameStarted is false.
        if (monsterCurrentHealth <= 0)
        {
            monsterCurrentHealth = 0;
            monster.PlayAnimation(DungeonMonsterAnimations.Death, LWFAnimationClipType.PlayOnce);
            EndGame();
        }
    }

    private void SetUpMonsterLWF(int iMonsterLevel)
    {
        monster.SetUpSheet(iMonsterLevel);
    }

    /// <summary>
    /// Part thresholds split health evenly: with n parts, part i breaks at 1 - (i+1)/(n+1) of total
    /// health. With 4 parts the thresholds are 0.8, 0.6, 0.4 and 0.2, so resuming at 0.5 erases
    /// parts 0 and 1 at once, marks their shadow heroes out and leaves lastPart at part 1.
    /// </summary>
    private void ShowStartDamage()
    {
        List<string> brakeList = Singleton<ClanDungeonModel>.instance.GetBrakeList(monsterLevel);

        float tempPercentage = monsterCurrentHealth / monsterTotalHealth;
        for (int i = 0; i < brakeList.Count; ++i)
        {
            float partDamage = 1f - ((i + 1f) / (brakeList.Count + 1f));
            if (partDamage >= tempPercentage)
            {
                SetOut(brakeList[i]);
                monster.EraseTexture(brakeList[i]);
                lastPart = brakeList[i];
            }
        }
    }

    /// <summary>
    /// Picks the deepest part whose threshold health has reached. With 4 parts, falling from 0.5 to
    /// 0.35 reaches part 2, which differs from lastPart, so its removal starts. If one hit crosses
    /// two thresholds, only the deeper part goes to RemoveMonsterPart. Before any threshold the
    /// result is empty, which matches the empty starting lastPart.
    /// </summary>
    private void ShowNewDamage()
    {
        List<string> brakeList = Singleton<ClanDungeonModel>.instance.GetBrakeList(monsterLevel);

        string partToPlay = string.Empty;

        float percentage = monsterCurrentHealth / monsterTotalHealth;
        for (int i = 0; i < brakeList.Count; ++i)
        {
            float partDamage = 1f - ((i + 1f) / (brakeList.Count + 1f));
            if (partDamage >= percentage)
            {
                partToPlay = brakeList[i];
            }
        }

        if (partToPlay != lastPart)
        {
            lastPart = partToPlay;
            StartCoroutine(RemoveMonsterPart(partToPlay));
        }
    }

    /// <summary>
    /// Five of the parts each have a shadow hero, at a fixed index up to 9, that leaves first. It
    /// is added to outHelper so EndGame does not send it out again, plays its exit, and gets 1 s
    /// before the break. Every part then gets the sound, the particles and, 0.2 s later, the
    /// texture erase.
    /// </summary>
    private IEnumerator RemoveMonsterPart(string iPart)
    {
        switch (iPart)
        {
            case "ArmLowerLeft01":
                outHelper.Add(0);
                shadowHero[0].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                shadowHero[0].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                shadowHero[0].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                yield return new WaitForSeconds(1f);
                break;
            case "HandRight":
                outHelper.Add(1);
                shadowHero[1].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                shadowHero[1].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                shadowHero[1].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                yield return new WaitForSeconds(1f);
                break;
            case "HeadArmor01":
                outHelper.Add(2);
                shadowHero[2].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                shadowHero[2].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                shadowHero[2].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                yield return new WaitForSeconds(1f);
                break;
            case "UpperArmLeft01":
                outHelper.Add(8);
                shadowHero[8].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                shadowHero[8].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                shadowHero[8].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                yield return new WaitForSeconds(1f);
                break;
            case "UpperArm01":
                outHelper.Add(9);
                shadowHero[9].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                shadowHero[9].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                shadowHero[9].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                yield return new WaitForSeconds(1f);
                break;
        }

        Singleton<AudioController>.instance.PlaySound(SoundEnum.CrateLaunch, AudioGroupEnum.DungeonSoundEffects);

        PlayMonsterDamagePS(iPart);
        yield return new WaitForSeconds(0.2f);

        monster.EraseTexture(iPart);
        yield return null;
    }

    /// <summary>
    /// The Vector2 offsets convert to Vector3 with z 0. Parts not listed keep the zero vector and
    /// spawn no particles. The instance is parented to the monster, so the offset is in the
    /// monster's local space.
    /// </summary>
    private void PlayMonsterDamagePS(string iPart)
    {
        Vector3 localPos = new Vector3();

        switch (iPart)
        {
            case "HandRight":
            case "HandArmor01":
                localPos = rightHandPos;
                break;
            case "HandLeft":
            case "HandArmorLeft01":
                localPos = leftHandPos;
                break;
            case "ArmLower01":
            case "ArmLowerArmor01":
                localPos = rightLowerArmPos;
                break;
            case "ArmLowerLeft01":
            case "ArmLowerArmorLeft01":
                localPos = leftLowerArmPos;
                break;
            case "UpperArm01":
            case "UpperArmArmor01":
                localPos = rightShoulderPos;
                break;
            case "UpperArmLeft01":
            case "UpperArmArmorLeft01":
                localPos = leftShoulderPos;
                break;
            case "HeadArmor01":
                localPos = headPos;
                break;
            case "BodyUpperArmor01":
                localPos = upperBodyPos;
                break;
            case "BodyLowerArmor01":
                localPos = lowerBodyPos;
                break;
            default:
                break;
        }

        if (localPos != Vector3.zero)
        {
            GameObject brakeOffInstance = Instantiate(brakeOffPS, monster.gameObject.transform);
            brakeOffInstance.transform.localPosition = localPos;
        }
    }

    private IEnumerator ShadowHeroJumpIn(ShadowHeroLWFSprite iHero)
    {
        // The wait spans fadetime and cheerDelay, plus 0.2 s and a random share of jumpInDuration,
        // so the heroes land at staggered times.
        yield return new WaitForSeconds(fadetime + cheerDelay + 0.2f + UnityEngine.Random.value * jumpInDuration);
        Singleton<AudioController>.instance.PlaySound(SoundEnum.Swing, AudioGroupEnum.DungeonSoundEffects);
        iHero.PlayAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.EnterFall, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.EnterLand, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.AttackLoop, LWFAnimationClipType.Loop);
    }

    private IEnumerator ShadowHeroJumpOut(ShadowHeroLWFSprite iHero)
    {
        yield return new WaitForSeconds(UnityEngine.Random.value * jumpInDuration);
        iHero.PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
    }

    /// <summary>
    /// Uses the same part-to-shadow-hero mapping as RemoveMonsterPart, without animations, for
    /// parts already broken at Init.
    /// </summary>
    private void SetOut(string iPart)
    {
        switch (iPart)
        {
            case "ArmLowerLeft01":
                outHelper.Add(0);
                break;
            case "HandRight":
                outHelper.Add(1);
                break;
            case "HeadArmor01":
                outHelper.Add(2);
                break;
            case "UpperArmLeft01":
                outHelper.Add(8);
                break;
            case "UpperArm01":
                outHelper.Add(9);
                break;
        }
    }

    /// <summary>
    /// Each bar covers an equal share of health, filled from the highest index down. Scanning from
    /// the top, bars above the current share are zeroed, the bar holding it gets a partial width,
    /// and lower bars are left as they are. Example, 3 bars at half health: bar 2 is zeroed, bar 1
    /// gets (0.5 - 1/3) / (1/3), or half of totalProgress, and bar 0 stays full. Under-bars are
    /// sized only on the first call, so they keep the widths for entry health. At zero health every
    /// bar is zeroed.
    /// </summary>
    private void UpdateHealthBar(bool iFirstTime = false)
    {
        if (monsterCurrentHealth <= 0)
        {
            monsterCurrentHealth = 0;
        }

        float percentage = monsterCurrentHealth / monsterTotalHealth;
        float amountPerBar = 1f / progressBars.Length;

        Vector2 offSetVector = new Vector2(0f, progressBars[0].dimensions.y);
        Vector2 zeroVector = new Vector2(0, progressBars[0].dimensions.y);

        bool found = false;
        for (int i = progressBars.Length - 1; i >= 0; --i)
        {
            if (!found)
            {
                if (percentage > i * amountPerBar)
                {
                    offSetVector = new Vector2(((percentage - (i * amountPerBar)) / amountPerBar) * totalProgress, progressBars[0].dimensions.y);
                    progressBars[i].dimensions = offSetVector;

                    if (iFirstTime)
                    {
                        underProgressBars[i].dimensions = offSetVector;
                    }

                    found = true;
                }
                else
                {
                    progressBars[i].dimensions = zeroVector;

                    if (iFirstTime)
                    {
                        underProgressBars[i].dimensions = zeroVector;
                    }
                }
            }
        }

        healthText.text = monsterCurrentHealth + " / " + monsterTotalHealth + " HP";
    }

    /// <summary>
    /// Counts down in 0.15 s steps, clamped at 0 and shown truncated to whole seconds; StartGame
    /// stops it.
    /// </summary>
    private IEnumerator StartUpTimer(float iTime)
    {
        float timeLeft = iTime;
        while (timeLeft > 0)
        {
            timeLeft -= 0.15f;
            if (timeLeft < 0)
            {
                timeLeft = 0;
            }
            timerText.text = ((int)timeLeft).ToString();
            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Below 6 seconds the text turns red and pulses once each time the whole-second value changes;
    /// lastNumber starts at 0, so the first pulse comes at 5.
    /// </summary>
    private void UpdateTimer()
    {
        timerText.text = ((int)timeRemaining).ToString();

        if (timeRemaining < 6)
        {
            if (lastNumber != (int)timeRemaining)
            {
                lastNumber = (int)timeRemaining;
                timerText.color = Color.red;
                GHTool.StopAnimation(timerText.gameObject);
                timerText.transform.localScale = Vector3.one;
                GHTool.ScaleTo(timerText.gameObject, Vector3.one * 1.3f, 1f);
            }
        }

        // Play ends once 1 second or less remains, about one second before playTime runs out.
        if (timeRemaining <= 1)
        {
            EndGame();
        }

        // The time elapsed since the previous call is subtracted after the checks; the first call,
        // at 0 delay, subtracts about zero.
        timeRemaining -= GHTime.time - lastTimedTime;
        lastTimedTime = GHTime.time;
    }

    /// <summary>
    /// Turns the semicircle 180 degrees over each half of playTime. Between the halves it switches
    /// to timerBackgroundColor, resets its rotation and grows by 1 percent.
    /// </summary>
    private IEnumerator StartCircleTimer()
    {
        LeanTween.rotate(timerSemiCircle.gameObject, Vector3.forward * 180, playTime / 2);

        yield return new WaitForSeconds(playTime / 2);

        timerSemiCircle.color = timerBackgroundColor;
        timerSemiCircle.transform.rotation = Quaternion.identity;
        timerSemiCircle.transform.localScale *= 1.01f;

        LeanTween.rotate(timerSemiCircle.gameObject, Vector3.forward * 180, playTime / 2);

        yield return new WaitForSeconds(playTime / 2);
    }

    private void StopCircleTimer()
    {
        LeanTween.cancel(timerSemiCircle.gameObject);
    }

    /// <summary>
    /// The gameStarted check makes this run once, whichever runs out first, health or time. Shadow
    /// heroes still in place jump out at random times.
    /// </summary>
    private void EndGame()
    {
        if (gameStarted)
        {
            gameStarted = false;
            CancelInvoke("UpdateTimer");
            StopCoroutine("StartCircleTimer");
            StopCircleTimer();
            for (int i = 0; i < shadowHero.Length; ++i)
            {
                if (!outHelper.Contains(i))
                {
                    StartCoroutine("ShadowHeroJumpOut", shadowHero[i]);
                }
            }
            StartCoroutine("ShowEndPanel");
        }
    }

    private IEnumerator ShowEndPanel()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.CymbalRoll, AudioGroupEnum.DungeonSoundEffects).pitch = 1.3f;
        yield return new WaitForSeconds(1);
        parentHealth.SetActive(false);
        parentTimer.SetActive(false);

        endPanel.SetActive(true);

        // Applies the same orthographic correction as Init: the panel's top moves down and its
        // bottom moves up.
        float orthoOffset = 9.5f - Singleton<MainCamera>.instance.camera.orthographicSize;

        Vector3 newPostion;

        newPostion = endTop.position;
        newPostion.y -= orthoOffset;
        endTop.position = newPostion;

        newPostion = endBottom.position;
        newPostion.y += orthoOffset;
        endBottom.position = newPostion;

        endTitleText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_END_TITLE");

        tappedXTimeText.text = GHTool.Format(LocalizationModel.GetLocalizedString("YOU_TAPPED"), taps);

        // Hero damage counts as each hero's full max damage, not the hits they landed, and the
        // total is capped at entry health. Example: 400 from taps plus 9000 and 4500 from heroes,
        // against 10000 entry health, reports 10000.
        int damage = (int)(Mathf.Min(endPanelMaxHealth, playerDamageDelt + hero2MaxDamage + hero3MaxDamage));

        didXDamageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("AND_DID"), damage);

        continueText.text = LocalizationModel.GetLocalizedString("TAP_TO_CONTINUE");

        continueDescText.text = LocalizationModel.GetLocalizedString("MEMBER_HELP");

        // Only the tap count and the diamond flag go to the server; ContributeCallBack handles the
        // reply.
        ServerAPI.DungeonContribute(taps, usedDiamond, ContributeCallBack);

    }

    /// <summary>
    /// Tap-to-continue unlocks 3 s after the reply, and the clan dungeon panel is created whether
    /// or not the call succeeded; diamonds are spent only on success.
    /// </summary>
    private void ContributeCallBack(ServerResponse result)
    {
        Invoke("DelayTapThrough", 3f);

        if (result.IsSuccess)
        {
            Singleton<PlayerModel>.instance.SpendDiamonds(diamondAmount, DiamondTransactionType.Server);
        }

        Singleton<PanelModel>.instance.CreateClanDungeonPanel();
    }

    private void DelayTapThrough()
    {
        tapToContinue = true;
    }

    /// <summary>
    /// Undoes Init and StartGame: main game sound, touch handler removed, main stage logic, camera
    /// back to y 0 and HUD camera on; then this object is destroyed.
    /// </summary>
    private void CleanUpAndDestroy()
    {
        Singleton<AudioController>.instance.MainGameSoundOn();

        tapToContinue = false;
        Singleton<TouchController>.instance.touchEvent -= TapEvent;
        Singleton<StageLogicController>.instance.SetStageLogic(StageType.Main);

        Vector3 camPos = Singleton<MainCamera>.instance.camera.transform.position;
        camPos.y = 0;
        Singleton<MainCamera>.instance.camera.transform.position = camPos;

        Singleton<HUD>.instance.HUDCamera.gameObject.SetActive(true);
        Destroy(gameObject);
    }
}
