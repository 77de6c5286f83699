/*
 * Shows the clan dungeon panel: the monster's level, name and HP bar, the damage-bonus reward, a
 * ranked list of contributors, the countdowns, and the buttons that start a dungeon run. InitPanel
 * fills everything from a server response. What it shows depends on whether the dungeon is active
 * and whether the free-play wait has elapsed: the attack button, the diamond button with its cost,
 * or the complete button. It then starts one of three repeating 0.2-second timers. When a
 * countdown reaches zero, that timer asks the server for contributions again and passes a
 * successful reply back into InitPanel, which cancels the timers and rebuilds the panel. The
 * attack and diamond handlers hand the stored helper codes, HP and level to a new dungeon prefab
 * and close the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanDungeonPanel : PanelScript
{
    /// <summary>
    /// Static, so every listener hears each successful refill of any panel instance; it is raised
    /// only when InitPanel succeeds and the player has a clan.
    /// </summary>
    public static Action<bool, DateTime, DateTime> UpdateNextFreePlay; // arg1: isDungeonActive, arg2: last freeplay time, arg3: start time
    public Canvas canvas;
    public Transform scrollListParent;
    /// <summary>
    /// Each spawned row must carry a ContributionListItemScript. Rows are parented under
    /// scrollListParent.
    /// </summary>
    public GameObject contributionPrefab;
    public tk2dSprite clanIcon;
    public TMPro.TextMeshPro description2;

    [Header("Monster")]
    public tk2dSprite monsterIcon;
    public TMPro.TextMeshPro monsterLevelText;
    public TMPro.TextMeshPro monsterNameText;
    public TMPro.TextMeshPro monsterHPText;
    /// <summary>
    /// Its width is set to the fraction of totalHPSprite's width that matches the current HP share;
    /// its other dimensions are copied from totalHPSprite.
    /// </summary>
    public tk2dSlicedSprite currentHPSprite;
    public tk2dSlicedSprite totalHPSprite;

    [Header("Reward")]
    public GameObject rewardArrow;
    public TMPro.TextMeshPro rewardText;
    public TMPro.TextMeshPro bonusText;

    [Header("Time")]
    public TMPro.TextMeshPro timeRemainingText;
    public TMPro.TextMeshPro timeRemaining;
    public TMPro.TextMeshPro waitTimeText;
    public TMPro.TextMeshPro waitTime;

    [Header("Bottom Botton")]
    public tk2dUIItem attackButton;
    public TMPro.TextMeshPro attackButtonText;
    public tk2dUIItem diamondButton;
    public TMPro.TextMeshPro diamondButtonText;
    public tk2dUIItem completeButton;
    public TMPro.TextMeshPro completeButtonText;
    public TMPro.TextMeshPro costText;

    private TimeSpan timeLeft;
    private int monsterTotalHP;
    private int monsterCurrentHP;
    private int diamondCost;
    private int monsterLevel;
    /// <summary>
    /// Set from dungeon_helpers only when exactly two entries arrive; otherwise the values from an
    /// earlier response are kept. Both are passed unchanged to ClanDungeonScript.Init.
    /// </summary>
    private string h2Code;
    private string h3Code;
    private TimeSpan topTime;
    /// <summary>
    /// Guards the countdowns so a refresh request goes out only once per expiry. Any tick of the
    /// same countdown that still has time left resets it; the free-play countdown runs beside the
    /// fight's, so it has its own flag.
    /// </summary>
    private bool topTimeRefreshed;
    private bool freeTimeRefreshed;
    /// <summary>
    /// endTime drives UpdateResetTime, startTime drives UpdateActiveTime and lastTime drives
    /// UpdateFreeTime. A missing key leaves new DateTime(), which equals DateTime.MinValue.
    /// </summary>
    private DateTime startTime;
    private DateTime endTime;
    private DateTime lastTime;
    /// <summary>
    /// Rows spawned by the last InitPanel. They are destroyed and cleared at the start of every
    /// refill, so repeated refreshes do not stack rows.
    /// </summary>
    private List<GameObject> contributorGO = new List<GameObject>();

    /// <summary>
    /// The click handlers are subscribed once here. Each handler unsubscribes itself when it
    /// launches a run, so a second tap before the panel closes cannot start a second dungeon.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        diamondButton.OnClick += DiamondButtonHandler;
        attackButton.OnClick += AttackButtonHandler;
    }

    /// <summary>
    /// Removing a handler that a click already removed is a no-op for C# delegates, so this is fine
    /// after either button was used.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        diamondButton.OnClick -= DiamondButtonHandler;
        attackButton.OnClick -= AttackButtonHandler;
    }

    /// <summary>
    /// Can run many times on the same panel, because the countdown timers call it again with fresh
    /// responses. A failed response closes the panel. A successful one while the player has no clan
    /// changes nothing.
    /// </summary>
    public void InitPanel(ServerResponse result)
    {
        if (result.IsSuccess)
        {
            if (Singleton<ClanModel>.instance.myClan != null)
            {
                canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
                SetFonts();
                startTime = result.GetValueOrDefault("start_time", new DateTime());
                endTime = result.GetValueOrDefault("end_time", new DateTime());
                lastTime = result.GetValueOrDefault("last_time_contributed", new DateTime());
                // If dungeon_diamond_cost is missing, a retry costs 5 diamonds. A missing
                // current_hp falls back to the total, which shows a full bar.
                diamondCost = result.GetValueOrDefault("dungeon_diamond_cost", 5);
                monsterLevel = result.GetValueOrDefault("clan_level", 0);
                monsterTotalHP = result.GetValueOrDefault("clan_goal", 0);
                monsterCurrentHP = result.GetValueOrDefault("current_hp", monsterTotalHP);
                bool isDungeonActive = result.GetValueOrDefault("active", false);
                double currentDamageBonus = 0;
                double futureDamageBonus = 0;
                if (Singleton<ClanModel>.instance.myClan != null)
                {
                    // The clan-score lookup returns a multiplier that is turned into a percentage:
                    // 1.15 gives 100 * 0.15 = 15. The future value uses score + 1 and is shown as
                    // the reward next to the current bonus.
                    currentDamageBonus = 100f * (Singleton<ClanModel>.instance.GetBonusDamageFromClanScore(Singleton<ClanModel>.instance.myClan.score) - 1f);
                    futureDamageBonus = 100f * (Singleton<ClanModel>.instance.GetBonusDamageFromClanScore(Singleton<ClanModel>.instance.myClan.score + 1) - 1f);
                }
                if (UpdateNextFreePlay != null)
                {
                    UpdateNextFreePlay(isDungeonActive, lastTime, startTime);
                }

                List<object> helpers = result.GetList("dungeon_helpers");
                // The first code goes to h2Code and the second to h3Code.
                if (helpers.Count == 2)
                {
                    h2Code = helpers[0].ToString();
                    h3Code = helpers[1].ToString();
                }

                List<object> contributions = result.GetList("contributions");
                foreach (GameObject go in contributorGO)
                {
                    Destroy(go);
                }
                contributorGO.Clear();
                int counter = 1;
                // A copy of the member dictionary, so removing contributors does not change the
                // model. Members still in it after the loop have no contribution entry.
                Dictionary<string, ClanMember> temp = new Dictionary<string, ClanMember>(Singleton<ClanModel>.instance.myClan.clanMembers);
                foreach (object o in contributions)
                {
                    // Entries missing any of the three keys are skipped and take no rank number.
                    var dict = o as Dictionary<string, object>;
                    if (dict.ContainsKey("player_code") &&
                        dict.ContainsKey("contribution") &&
                        dict.ContainsKey("name"))
                    {
                        // spawn contribution list item
                        string playerCode = dict["player_code"].ToString();
                        string playerName = dict["name"].ToString();
                        int playerContribution = 0;
                        // A value that fails to parse leaves the contribution at 0.
                        Int32.TryParse(dict["contribution"].ToString(), out playerContribution);


                        // remove from backup temp list
                        if (temp.ContainsKey(playerCode))
                        {
                            temp.Remove(playerCode);
                        }

                        // Ranks follow the order of the server's contributions list, counting up
                        // from 1.
                        GameObject contributionItem = Instantiate(contributionPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
                        contributionItem.GetComponent<ContributionListItemScript>().Init(counter, playerName, playerContribution, playerCode);
                        ++counter;
                        contributorGO.Add(contributionItem);
                    }
                }

                // populate all 0s
                foreach(var pair in temp)
                {
                    // Members with no entry are listed after all contributors, with 0 and the next
                    // ranks, in dictionary enumeration order.
                    GameObject contributionItem = Instantiate(contributionPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
                    contributionItem.GetComponent<ContributionListItemScript>().Init(counter, pair.Value.playerName, 0, pair.Value.playerID);
                    ++counter;
                    contributorGO.Add(contributionItem);
                }

                // populate empty rest
                for (int i = counter; i < 6; ++i)
                {
                    GameObject contributionItem = Instantiate(contributionPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
                    contributionItem.GetComponent<ContributionListItemScript>().Init(i, "", 0, "");
                    contributorGO.Add(contributionItem);
                }

                // set panel header
                clanIcon.SetSprite(GHTool.GetEnumString(Singleton<ClanModel>.instance.myClan.clanIconID));

                // set header
                title.text = LocalizationModel.GetLocalizedString("CLAN_QUEST");

                // set localized description
                if (isDungeonActive)
                {
                    description2.gameObject.SetActive(false);
                    description.gameObject.SetActive(true);
                    description.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_DESC");
                }
                else
                {                    
                    description.gameObject.SetActive(false);
                    description2.gameObject.SetActive(true);
                    description2.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_DESC_WAIT");
                }

                // set hp bar
                Vector2 dungeonMonsterHPScale = totalHPSprite.dimensions;
                if (!isDungeonActive)
                {
                    rewardText.text = LocalizationModel.GetLocalizedString("CLAN_DAMAGE_BONUS");
                    rewardArrow.SetActive(false);
                    bonusText.text = "<#ACFF30>" + GHTool.ShowDoubleInShortString(currentDamageBonus) + "% </color>";
                    monsterLevel--;   // special case since we need to display last monster killed
                    monsterHPText.text = LocalizationModel.GetLocalizedString("DEFEATED");
                    dungeonMonsterHPScale.x = 0;
                }
                else
                {
                    rewardText.text = "<#52B8F0>" + LocalizationModel.GetLocalizedString("REWARD") + ":</color> " + LocalizationModel.GetLocalizedString("CLAN_DAMAGE_BONUS");
                    rewardArrow.SetActive(true);
                    bonusText.text = GHTool.ShowDoubleInShortString(currentDamageBonus) + "%          <#ACFF30>" + GHTool.ShowDoubleInShortString(futureDamageBonus) + "% </color>";                
                    // Example: 300 of 1200 HP with a 400-wide total bar gives 0.25 * 400 = 100.
                    dungeonMonsterHPScale.x = (float)monsterCurrentHP / (float)monsterTotalHP * totalHPSprite.dimensions.x;
                    monsterHPText.text = monsterCurrentHP + " HP";
                }
                currentHPSprite.dimensions = dungeonMonsterHPScale;

                // initialize monster name & level
                monsterIcon.SetSprite(Singleton<ClanDungeonModel>.instance.GetClanDungeonMonsterIconName(monsterLevel));
                monsterLevelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL"), monsterLevel);
                // The name key uses the level modulo 25, so names repeat every 25 levels. Level 27
                // reads key suffix 2, and level 25 reads suffix 0.
                monsterNameText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_MONSTER_NAME" + monsterLevel % 25);

                // All three timers are cancelled before one is started. Otherwise a refresh coming
                // from a timer callback would leave two countdowns writing the same labels. The
                // strings must match the method names exactly.
                CancelInvoke("UpdateResetTime");
                CancelInvoke("UpdateFreeTime");
                CancelInvoke("UpdateActiveTime");
                if (isDungeonActive)
                {
                    timeRemainingText.gameObject.SetActive(true);
                    timeRemaining.gameObject.SetActive(true);
                    timeRemainingText.text = LocalizationModel.GetLocalizedString("TIME_LEFT") + ":";
                    // Ticks at once, then every 0.2 seconds, until the next InitPanel cancels it.
                    InvokeRepeating("UpdateResetTime", 0f, 0.2f);

                    // check if can play for free
                    if (lastTime == DateTime.MinValue ||
                        lastTime.AddMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime) <= GHTime.currentTimeUTC)
                    {
                        waitTimeText.gameObject.SetActive(false);
                        waitTime.gameObject.SetActive(false);
                        diamondButton.gameObject.SetActive(false);
                        completeButton.gameObject.SetActive(false);
                        attackButton.gameObject.SetActive(true);
                        attackButtonText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_BUTTON");
                    }
                    else
                    {
                        attackButton.gameObject.SetActive(false);
                        completeButton.gameObject.SetActive(false);
                        waitTimeText.gameObject.SetActive(true);
                        waitTime.gameObject.SetActive(true);
                        waitTimeText.text = LocalizationModel.GetLocalizedString("FREE_PLAY_IN") + ":";
                        // Counts down to the same moment the free-play check above uses.
                        InvokeRepeating("UpdateFreeTime", 0f, 0.2f);

                        diamondButton.gameObject.SetActive(true);
                        costText.text = diamondCost + "";
                        diamondButtonText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_BUTTON");
                    }
                }
                else
                {
                    timeRemainingText.gameObject.SetActive(false);
                    timeRemaining.gameObject.SetActive(false);
                    attackButton.gameObject.SetActive(false);
                    diamondButton.gameObject.SetActive(false);
                    completeButton.gameObject.SetActive(true);
                    completeButtonText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_COMPLETE_BUTTON");
                    waitTimeText.gameObject.SetActive(true);
                    waitTime.gameObject.SetActive(true);
                    waitTimeText.text = LocalizationModel.GetLocalizedString("PLAY_AGAIN_IN") + ":";
                    // While inactive, this counts down to startTime, and the wait label reads
                    // "play again in".
                    InvokeRepeating("UpdateActiveTime", 0f, 0.2f);
                }
            }
        }
        else
        {
            SmallCloseButtonHandler();
        }
    }

    /// <summary>
    /// Applies the current language's font to the TextMeshPro labels that InitPanel fills. title,
    /// description and description2 are not included here.
    /// </summary>
    private void SetFonts()
    {
        Language curLang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(monsterLevelText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(monsterNameText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(monsterHPText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(rewardText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(bonusText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(timeRemainingText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(timeRemaining, curLang);
        Singleton<LocalizationModel>.instance.SetFont(attackButtonText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(diamondButtonText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(completeButtonText, curLang);
        Singleton<LocalizationModel>.instance.SetFont(costText, curLang);
    }

    /// <summary>
    /// A free run: the dungeon is told it is not a diamond run and costs 0. Stage logic is switched
    /// to ClanDungeon before the prefab is loaded from Resources and initialised, and the panel
    /// closes last.
    /// </summary>
    private void AttackButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        attackButton.OnClick -= AttackButtonHandler;
        Singleton<StageLogicController>.instance.SetStageLogic(StageType.ClanDungeon);
        GameObject dungeon = (GameObject)Instantiate(Resources.Load("Prefabs/ClanPrefabs/ClanDungeonPrefab"));
        dungeon.GetComponent<ClanDungeonScript>().Init(h2Code, h3Code, monsterCurrentHP, monsterTotalHP, monsterLevel, false, 0);
        BigCloseButtonHandler();
    }

    /// <summary>
    /// Launches only when CheckEnoughDiamondsShowPanel returns true; otherwise nothing else happens
    /// here. A launched run is flagged as paid with diamondCost, and one ClanDungeonRetry purchase
    /// of that many diamonds is logged for analytics.
    /// </summary>
    private void DiamondButtonHandler()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        // diamond check
        if (Singleton<PlayerModel>.instance.CheckEnoughDiamondsShowPanel(diamondCost, PurchaseType.ClanDungeonRetry, monsterLevel.ToString()))
        {
            diamondButton.OnClick -= DiamondButtonHandler;
            Singleton<StageLogicController>.instance.SetStageLogic(StageType.ClanDungeon);
            GameObject dungeon = (GameObject)Instantiate(Resources.Load("Prefabs/ClanPrefabs/ClanDungeonPrefab"));
            dungeon.GetComponent<ClanDungeonScript>().Init(h2Code, h3Code, monsterCurrentHP, monsterTotalHP, monsterLevel, true, diamondCost);
            BigCloseButtonHandler();

            Singleton<AnalyticsModel>.instance.LogPurchaseItem(PurchaseType.ClanDungeonRetry, monsterLevel.ToString(), ResourceType.Diamond, diamondCost, 1);
        }        
    }

    /// <summary>
    /// Formats the time until endTime as HH:MM:SS, padding each part below 10 with a leading zero.
    /// TimeSpan.Hours is the hour component (0–23), so whole days are not part of the text. Once
    /// the time is up, it requests contributions once and applies only a successful reply.
    /// </summary>
    private void UpdateResetTime()
    {
        TimeSpan time = endTime - GHTime.currentTimeUTC;
        string text = string.Empty;
        if (time > TimeSpan.Zero)
        {
            text += time.Hours < 10 ? "0" + time.Hours.ToString() : time.Hours.ToString();
            text += ":";
            text += time.Minutes < 10 ? "0" + time.Minutes.ToString() : time.Minutes.ToString();
            text += ":";
            text += time.Seconds < 10 ? "0" + time.Seconds.ToString() : time.Seconds.ToString();
            topTimeRefreshed = false;
        }
        else
        {
            time = TimeSpan.Zero;
            text = "00:00:00";
            if (!topTimeRefreshed)
            {
                topTimeRefreshed = true;
                // update scores
                ServerAPI.DungeonContributions(delegate(ServerResponse response)
                {
                    if (response.IsSuccess)
                    {
                        InitPanel(response);
                    }
                });
            }
        }
        timeRemaining.text = text;
    }

    /// <summary>
    /// Remaining wait = wait minutes − (now − lastTime). Example: a 60-minute wait with the last
    /// contribution 40 minutes ago gives 20 minutes, shown as "00:20:00" in green.
    /// </summary>
    private void UpdateFreeTime()
    {
        TimeSpan time = new TimeSpan(0, ServerVarsModel.clanDungoenBetweenFreePlayTime, 0);

        time -= (GHTime.currentTimeUTC - lastTime);
        string text = string.Empty;
        if (time > TimeSpan.Zero)
        {
            text += time.Hours < 10 ? "0" + time.Hours.ToString() : time.Hours.ToString();
            text += ":";
            text += time.Minutes < 10 ? "0" + time.Minutes.ToString() : time.Minutes.ToString();
            text += ":";
            text += time.Seconds < 10 ? "0" + time.Seconds.ToString() : time.Seconds.ToString();
            freeTimeRefreshed = false;
        }
        else
        {
            time = TimeSpan.Zero;
            text = "00:00:00";
            if (!freeTimeRefreshed)
            {
                freeTimeRefreshed = true;
                // update scores
                ServerAPI.DungeonContributions(delegate(ServerResponse response)
                {
                    if (response.IsSuccess)
                    {
                        InitPanel(response);
                    }
                }); 
            }
        }
        waitTime.text = "<#ACFF30>" + text + "</color>";
    }

    /// <summary>
    /// Counts down to startTime while the dungeon is inactive and writes to the same waitTime label
    /// as UpdateFreeTime. InitPanel never runs both at once. This timer shares topTimeRefreshed
    /// with UpdateResetTime, so an expiry triggers only one request.
    /// </summary>
    private void UpdateActiveTime()
    {
        TimeSpan time = startTime - GHTime.currentTimeUTC;

        string text = string.Empty;
        if (time > TimeSpan.Zero)
        {
            text += time.Hours < 10 ? "0" + time.Hours.ToString() : time.Hours.ToString();
            text += ":";
            text += time.Minutes < 10 ? "0" + time.Minutes.ToString() : time.Minutes.ToString();
            text += ":";
            text += time.Seconds < 10 ? "0" + time.Seconds.ToString() : time.Seconds.ToString();
            topTimeRefreshed = false;
        }
        else
        {
            time = TimeSpan.Zero;
            text = "00:00:00";
            if (!topTimeRefreshed)
            {
                topTimeRefreshed = true;
                // update scores
                ServerAPI.DungeonContributions(delegate(ServerResponse response)
                {
                    if (response.IsSuccess)
                    {
                        InitPanel(response);
                    }
                });
            }
        }

        waitTime.text = "<#ACFF30>" + text + "</color>";
    }
}
