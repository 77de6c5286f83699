/*
 * Holds the game's tunable settings as public static fields with built-in defaults, and on Awake
 * overwrites them from the "ServerVarsInfo" info doc, taking each value from a store-specific
 * column. Loading first copies every table row into a key-to-text dictionary, then pulls each
 * field out by key through the generic TryGetValue, which converts the text to the field's own
 * type and keeps the field's current value when the key is missing or the text will not convert.
 * After that, the client version is compared with minVersion, and an older client gets a panel
 * that cannot be closed and points to the store. CheckStartMessage opens a startup message panel
 * at most once per instance, when the table enables it and the player has not ignored that message
 * id. Other code reads the statics directly, so anything read before Awake runs sees the
 * initializers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Random = UnityEngine.Random;

/// <summary>
/// Every tunable value is static, so callers read ServerVarsModel.x without going through the
/// instance. Only allServerVars and startUpMessageShown belong to the instance, and each instance's
/// Awake reloads the shared statics.
/// </summary>
public class ServerVarsModel : Singleton<ServerVarsModel>
{

    /// <summary>
    /// Maps each row's ServerVarsKey cell to that row's platform cell text. It starts empty and is
    /// swapped for a fresh dictionary on each load, so TryGetValue only ever sees rows from the
    /// latest table. Lookups are case-sensitive, because the default string comparer is ordinal.
    /// </summary>
    private Dictionary<string, string> allServerVars = new Dictionary<string, string>();


    /// <summary>
    /// Per-instance guard for CheckStartMessage. It is set before the startup panel is created, so
    /// later calls on the same instance skip the panel.
    /// </summary>
    private bool startUpMessageShown = false;
    //strings ///////////////////////////////////////////////////////////////////

    public static string serverVarsVersion = "default";

    /// <summary>
    /// Like every string field here, a cell's text is taken exactly as written, with no trimming,
    /// because Convert.ChangeType from string to string returns the same text.
    /// </summary>
    public static string inReviewVersion = string.Empty;

    public static string testString = "default";

    /// <summary>
    /// CheckVersions parses this with System.Version, so it needs two to four dot-separated
    /// non-negative integers. Text such as "1.0.0b" throws there, and the check then lets the game
    /// continue. The same value is also shown in the update panel's message.
    /// </summary>
    public static string minVersion = "1.0.0";

    /// <summary>
    /// Kept only as text. Unlike minVersion, nothing in this class parses it as a version.
    /// </summary>
    public static string wipeVersion = "1.0.0";
    
    //////////////////////////////////////////////////////////////////////////////

    //bools ///////////////////////////////////////////////////////////////////

    public static bool needToWipeBeta = true;
    //////////////////////////////////////////////////////////////////////////////

    public static int minutesToSyncServerTime = 10;
    public static int secondsToRejectTimeSync = 10;
    public static int minuteToResyncPlayer = 15;

    /// <summary>
    /// 1e+260 fits in a double, whose largest finite value is about 1.8e308. The table cell may use
    /// the same exponent notation, because invariant-culture double parsing accepts it.
    /// </summary>
    public static double maxGold = 1e+260;

    public static bool needToCrashForBadGold = true;

    /// <summary>
    /// These float fields are parsed with the invariant culture, so the sheet must write "0.01"
    /// with a dot. The invariant culture does not read a comma as a decimal separator.
    /// </summary>
    public static float chestersonChance = 0.01f;
    public static float manaMonsterChance = 0.005f;
    public static float goldx10Chance = 0.005f;
    public static float chanceForManaSteal = 0.005f;
    /// <summary>
    /// Loaded from the key "manaRegenBase", not from a key spelled like this field.
    /// </summary>
    public static float manaRegenBaseInMinutes = 2.0f;
    public static float interstitialChance = 0.02f;

    /// <summary>
    /// Integer fields such as these accept only whole-number text. A cell reading "10.0" makes the
    /// conversion to int throw, the failure is logged, and the default stays.
    /// </summary>
    public static int monsterCountBase = 10;
    public static int monsterCountInc = 4;
    public static int maxMonsterCount = 30;
    public static int maxStage = 3500;

    public static int inactiveGoldButtonCount = 1;
    public static int inactiveGoldButtonVideoCount = 50;
    public static int inactiveGoldMinSyncDays = 3;
    public static int inactiveGoldMonsterCap = 30000;

    public static float monsterScaleFactorIPad = 1.1f;
    public static float monsterBossScaleFactor = 1.1f;
    public static float monsterBossScaleFactorIpad = 1.0f;

    public static int maxSplashSkillCount = 3;
    public static bool midasUseBaseGold = false;

    public static float maxhelperAttackSpeedPerSec = 6.0f;

    public static double doomMultiplier = 100.0;

    /// <summary>
    /// The tournament bonus doubles are read near the end of the load, each under a key equal to
    /// its field name.
    /// </summary>
    public static double tournamentBonusHelper = 2.0;
    public static double tournamentBonusMeleeHelper = 3.0;
    public static double tournamentBonusRangeHelper = 3.0;
    public static double tournamentBonusSpellHelper = 3.0;
    public static double tournamentBonusTapDamage = 2.0;
    public static double tournamentBonusManaRegen = 1.0;
    public static double tournamentBonusManaPool = 50.0;

    public static double tournamentBonusDoubleFairy = 0.4;
    public static double tournamentBonusCritChance = 0.1;

    //meta/////////////////////////////////////////////////////////////////////////
    public static int maxDateOffset = 1;
    //meta/////////////////////////////////////////////////////////////////////////

    //player stuff/////////////////////////////////////////////////////////////////

    public static int tapsPerSecond = 20;
    public static float tapCoolDown = 0.01f;
    public static double tapDamageCap = 3.0;
    public static double tapDamageCapLevel = 500.0;
    public static float playerUpgradeCostBase = 5.0f;
    public static float playerUpgradeCostGrowth = 1.062f;
    public static float playerCritChance = 0.002f;
    public static float playerSuperCritChance = 0.002f;
    public static float maxCritChance = 0.5f;
    public static float playerCritMinMult = 3.0f;
    public static float playerCritMaxMult = 20.0f;
    /// <summary>
    /// LoadServerVarsFromInfoDoc reads no key for this field or for playerAutoImprovementAmount.
    /// Their values come from these initializers or from assignments made elsewhere.
    /// </summary>
    public static int playerAutoImprovementLevel = 25;
    public static int playerAutoImprovementAmount = 2;
    /// <summary>
    /// Bool cells follow Boolean.Parse rules. "true" or "False" in any letter case works, even with
    /// surrounding spaces, while "1", "0" or "yes" throw and keep the default.
    /// </summary>
    public static bool canGetFreeManaPotion = false;
    public static float manaPotionTime = 28800.0f;
    public static float multiMonsterBaseChance = 0.01f;

    //skills///////////////////////////////////////////////////////////////////////
    public static int skillPointsStageMin = 51;
    public static int skillPointsStageDelta = 500;
    public static int skillPointsPrestigeMin = 50;
    public static int skillPointsPrestigeDelta = 50;
    public static int manaCapInitial = 0;
    /// <summary>
    /// Loaded from the key "activeSkillBaseManaLevel", so renaming this field does not change which
    /// row feeds it.
    /// </summary>
    public static int manaCapPerSkill = 35;
    public static float swipeAttackSpeed = 3;
    public static float critSkillLightningAmount = 0.05f;
    public static double midasSkillCoinMult = 0.5;
    public static float helperSkillFireChance = 0.05f;
    public static float killAnimationTime = 0.3f;
    public static float offlineKillAnimationTime = 1.0f;
    public static float helperUpgradeBase = 1.082f;
    public static double activeSkillCostMult = 12.0;
    public static int prestigeLevelReq = 600;

    //pets/////////////////////////////////////////////////////////////////////////

    public static int petDamageIncLevel1 = 40;
    public static int petDamageIncLevel2 = 80;
    public static double maxShadowCloneAniPerSec = 4.0;
    public static double petCageHPMultiplier = 15.0;

    //auto save////////////////////////////////////////////////////////////////////
    public static int minutesToAutoSave = 5;
    //ads//////////////////////////////////////////////////////////////////////////

    public static bool doAdsAdjust2 = true;
    //tt1/////////////////////////////////////////////////////////////////////////

    public static string tt1PromoEndDate = "2017-01-15";

    //debug////////////////////////////////////////////////////////////////////////
    public static string TeapotErrorCode = "418";

    //clan/////////////////////////////////////////////////////////////////////////
    public static float clanMakeItRainPercent = 0.2f;

    /// <summary>
    /// CheckStartMessage shows the startup panel only while needToShowStartMessage is true and
    /// startMessageId has not been ignored. StartMessageYesButtonAction uses
    /// startMessageButtonLink.
    /// </summary>
    public static bool needToShowStartMessage = false;
    public static bool startMessageCanClose = false;
    public static string startMessageHeaderLink = string.Empty;
    public static string startMessageId = string.Empty;
    /// <summary>
    /// Empty by default, so StartMessageYesButtonAction's length check skips opening a URL unless
    /// the table supplies a link.
    /// </summary>
    public static string startMessageButtonLink = string.Empty;

    public static bool nullRefNeedsToCrashGame = true;
    public static bool sendSaveFileOnCrash = true;

    /// <summary>
    /// Assigned only inside the branch that runs when the info doc is found. If "ServerVarsInfo" is
    /// missing this stays null, and readers must cope with that. When the doc exists but has no row
    /// for the key, the list is parsed from the built-in comma list.
    /// </summary>
    public static List<int> iapRewards
    {
        get;
        private set;
    }

    /// <summary>
    /// Also set only when the info doc exists. Its fallback text is empty, so with no
    /// "merchListString" row the list comes from parsing an empty string.
    /// </summary>
    public static List<int> merchStages
    {
        get;
        private set;
    }

    public static int localDiamondRewardBase = 50;
    public static int localDiamondRewardInc = 5;

    public static int petTapAmount = 20;
    public static int petAutoAttackLevel = 500;
    public static int petAutoAttackInactiveLevel = 100;

    public static double bossQTEFinalBlowMultiplier = 10;
    public static double maxPetSpeedBoost = 10;
    public static float petAutoAttackDuration = 3.0f;

    public static int minBossQTEAmount = 2;
    public static int maxBossQTEAmount = 5;

    public static int hoursToCollectEgg = 4;

    public static int petPassiveLevelGap = 5;
    public static float petPassiveLevelIncrement = 0.01f;

    public static int maximumSalvageCost = 5000;

    public static float artifactUpgradeServerTime = 2.0f;

    /// <summary>
    /// LoadServerVarsFromInfoDoc reads no key for this field, so its value is this initializer
    /// unless other code assigns it.
    /// </summary>
    public static int maxEquipmentSlots = 40;
    /// <summary>
    /// Read under the key "equipmentStartCollectionStage". equipmentStageDelta is read under
    /// "equipmentCollectionInterval". Renaming either field leaves the row that feeds it unchanged.
    /// </summary>
    public static int equipmentStageMin = 56;
    public static int equipmentStageDelta = 20;
    public static int transmorphStageRequirement = 2000;

    public static int equipmentRareToCommonModifier = 3;
    public static int equipmentLegendaryToCommonModifier = 10;

    public static int clanDungoenPlayTime = 30;
    public static int clanDungoenBetweenFreePlayTime = 60;
    public static float clanDungoenHeroTaps = 3.0f;

    public static float fairyFatChance = 0.05f;
    public static float fairyAdChance = 0.2f;

    /// <summary>
    /// Read from the key "fairyCoinChestCount", not from a key matching this field name.
    /// </summary>
    public static int fairyCoinChestersonCount = 2;
    public static int fairyVideoDiamondCount = 5;

    public static int twitterFollowDiamonds = 25;
    public static int facebookLikeDiamonds = 25;

    /// <summary>
    /// Read from the key "fairyShowStage", while videoFairyStartStage uses its own name as its key.
    /// </summary>
    public static int fairyStartStage = 10;
    public static int videoFairyStartStage = 50;

    public static int fatFairyRewardTime = 1440;
    public static float adsManaRefillChance = 0.19f;
    public static float adsDiamondsChance = 0.27f;
    public static float adsHandMidasChance = 0.27f;

    public static float adsManaRefillPercentRequired = 0.7f;

    public static float fairyDropCoinsChance = 0.5f;

    public static int makeItRainChestersonCount = 200;
    public static int clanMakeItRainChestersonCount = 300;
    public static int makeItRainFairyCount = 15;
    public static int clanMakeItRainChestCount = 4;

    public static int numberOfClanCratesOnStage = 3;

    public static int goldenEggDiamondCost = 500;

    public static int currentDialogueIndex = 0;
    public static int currentDialogueCap = 100;

    //shop server vars
    public static bool shopCurrentlyActive = true;

    public static int promptStage = 100;
    public static int promptTimes = 3;

    public static int createClanCost = 500;
    public static int clanMaxMessageStorage = 100;
    public static float clanShipDmgMult = 0.2f;
    public static int clanShipAttackRate = 10;

    public static int clanMaxMembers = 50;

    //clan cache
    public static double clanMemberListCacheExpiryTimeInSeconds = 60;

    //clan chat
    public static float clanChatClosedMinSecondsBetweenChecking = 5.0f;
    /// <summary>
    /// Closed and open chat polling each have a minimum, a maximum and a fall-off multiplier. All
    /// six are read from keys named after their fields.
    /// </summary>
    public static float clanChatClosedMaxSecondsBetweenChecking = 300.0f;
    public static float clanChatClosedFallOffMultiplier = 2.0f;

    public static float clanChatOpenMinSecondsBetweenChecking = 5.0f;
    public static float clanChatOpenMaxSecondsBetweenChecking = 20.0f;
    public static float clanChatOpenFallOffMultiplier = 2.0f;

    public static float helperInefficiency = 0.023f;
    public static float dMGScaleDown = 0.1f;

    public static float helperInefficiencySlowDown = 34.0f;
    public static float initialPlayerCostOffset = 3.0f;
    public static float tapCostSlowDownLevel = 25.0f;
    public static int helperEvolveLevel1 = 1000;
    public static int helperEvolveLevel2 = 2000;
    public static float helperQTEDuration = 15f;

    public static float evolveCostMultiplier = 1000.0f;
    public static float passiveSkillCostMultiplier = 10.0f;
    public static float playerDamageMult = 1.0f;
    public static float skillCostMultiplier = 3.0f;

    public static float relicFromStageBaseline = 75.0f;
    public static float relicFromStageDivider = 14.0f;
    public static float relicFromStagePower = 1.7f;
    public static float relicFromHelperLevel = 1000.0f;
    public static float relicBossDropChance = 0.3f;

    public static float artifactSalvageLogBase = 8.0f;
    public static float artifactSalvagePowerBase = 3.6f;
    public static float artifactCostBase = 1.31f;
    public static int minimumSalvageCost = 50;
    public static float artifactSalvageCostBaseScale = 10.0f;

    public static float monsterHPBase1 = 1.39f;
    public static float monsterHPBase2 = 1.13f;
    public static float monsterHPMultiplier = 17.5f;
    public static float monsterGoldMultiplier = 0.008f;
    public static float monsterGoldSlope = 0.0002f;
    public static float treasureGold = 10f;
    /// <summary>
    /// 86400 seconds is 24 hours (24 × 60 × 60).
    /// </summary>
    public static float offlineCapInSeconds = 86400f;
    public static float treasureBoxChance = 0.02f;

    public static float monsterHPLevelOff = 120.0f;
    public static float bossGoldMultiplier = 2.0f;
    public static float noMoreMonsterGoldSlope = 150.0f;
    public static float maxBossGoldMultiplier = 3.0f;
    public static float bossGoldMultiplierSlope = 0.2f;
    public static float[] themeMultiplierSequence = new float[] { 2f, 3f, 4f, 5f, 8f };
    public static float bossHPModBase = 1.1f;
    public static float skillResetMultiplier = 20.0f;
    public static float manaMonsterPercentage = 0.5f;
    public static float maxMemoryAmount = 0.5f;

    public static float clanBonusBase = 1.1f;
    public static float clanMemoryBase = 0.001f;
    public static int startingGoldMonsterCount = 20;

    public static int unlockStageClan = 25;
    public static int unlockStageDailyRewards = 40;
    public static int unlockStageShop = 70;

    public static int maxHelperFormulaInt = 34;

    // Zendesk Chat Option
    public static bool zendeskSaveUploading = true;

    /// <summary>
    /// The (default) URL to the support page
    /// To use the value from the Server Vars Infodoc, use: ServerVarsModel.supportPageLink
    /// </summary>
    public static string supportPageLink = "http://www.studio.example/support";

    // Use this for initialization
    void Awake()
    {
        // Unity calls Awake once per instance as the object loads, before any Start. From then on
        // the statics hold table values, and any read before this point sees the initializers
        // above.
        LoadServerVarsFromInfoDoc();
    }

    #region safe value get
    /// <summary>
    /// Runs from Awake. When the info doc exists, it rebuilds the dictionary from every row, then
    /// pulls each field through TryGetValue with the field's current value as the fallback, so a
    /// missing or bad cell leaves that field as it was. When the info doc is missing, no field
    /// changes. The version check after the branch runs in both cases, against either the table's
    /// minVersion or the built-in "1.0.0".
    /// </summary>
    private void LoadServerVarsFromInfoDoc()
    {

        // GetInfoDoc can return null, and in that case the whole table read below is skipped.
        var serverVarsInfo = InfoDocs.GetInfoDoc("ServerVarsInfo");
        
        if (serverVarsInfo != null)
        {
            int serverVarsCount = serverVarsInfo.GetRowCount();
            // The value cell comes from the "Amazon" column when GameModel.isAmazonAppStore is
            // set, and from the "Google" column otherwise. The key cell always comes from
            // "ServerVarsKey".
            string platformColumn = "iOS";
            if (GameModel.isAmazonAppStore)
            {
                platformColumn = "Amazon";
            }
            else
            {
                platformColumn = "Google";
            }
            allServerVars = new Dictionary<string, string>();
            string key = string.Empty;
            string value = string.Empty;
            // The row index runs from 0 to GetRowCount() - 1. With zero rows the dictionary stays
            // empty and every field below keeps its default.
            for (int i = 0; i < serverVarsCount; i++)
            {
                serverVarsInfo.TryGetCell(i, "ServerVarsKey", out key, false);
                serverVarsInfo.TryGetCell(i, platformColumn, out value, false);
                // The indexer, unlike Add, accepts a key it has seen before. When two rows share a
                // key, the later row's value wins.
                allServerVars[key] = value;
            }
            // Each call passes one field as both the out target and the fallback. The fallback
            // argument is read before the call runs, so the field's current value is what
            // TryGetValue writes back when the key is absent or will not convert.
            TryGetValue(out serverVarsVersion, "serverVarsVersion", serverVarsVersion);
            TryGetValue(out inReviewVersion, "inReviewVersion", inReviewVersion);
            TryGetValue(out testString, "testString", testString);
            TryGetValue(out minVersion, "minVersion", minVersion);
            TryGetValue(out needToWipeBeta, "needToWipeBeta", needToWipeBeta);
            TryGetValue(out wipeVersion, "wipeVersion", wipeVersion);

            TryGetValue(out minutesToSyncServerTime, "minutesToSyncServerTime", minutesToSyncServerTime);
            TryGetValue(out secondsToRejectTimeSync, "secondsToRejectTimeSync", secondsToRejectTimeSync);
            TryGetValue(out minuteToResyncPlayer, "minuteToResyncPlayer", minuteToResyncPlayer);

            // Converted to double with the invariant culture, so "1e+300" or "5000000" both parse.
            // Text beyond double range fails and keeps the previous value.
            TryGetValue(out maxGold, "maxGold", maxGold);
            TryGetValue(out needToCrashForBadGold, "needToCrashForBadGold", needToCrashForBadGold);

            TryGetValue(out chestersonChance, "chestersonChance", chestersonChance);
            TryGetValue(out manaMonsterChance, "manaMonsterChance", manaMonsterChance);
            TryGetValue(out goldx10Chance, "goldx10Chance", goldx10Chance);
            TryGetValue(out chanceForManaSteal, "chanceForManaSteal", chanceForManaSteal);
            TryGetValue(out manaRegenBaseInMinutes, "manaRegenBase", manaRegenBaseInMinutes);
            TryGetValue(out interstitialChance, "interstitialChance", interstitialChance);

            TryGetValue(out monsterCountBase, "monsterCountBase", monsterCountBase);
            TryGetValue(out monsterCountInc, "monsterCountInc", monsterCountInc);
            TryGetValue(out maxMonsterCount, "maxMonsterCount", maxMonsterCount);
            TryGetValue(out maxStage, "maxStage", maxStage);

            TryGetValue(out inactiveGoldButtonCount, "inactiveGoldButtonCount", inactiveGoldButtonCount);
            TryGetValue(out inactiveGoldButtonVideoCount, "inactiveGoldButtonVideoCount", inactiveGoldButtonVideoCount);
            TryGetValue(out inactiveGoldMinSyncDays, "inactiveGoldMinSyncDays", inactiveGoldMinSyncDays);
            TryGetValue(out inactiveGoldMonsterCap, "inactiveGoldMonsterCap", inactiveGoldMonsterCap);

            TryGetValue(out monsterScaleFactorIPad, "monsterScaleFactorIPad", monsterScaleFactorIPad);
            TryGetValue(out monsterBossScaleFactor, "monsterBossScaleFactor", monsterBossScaleFactor);
            TryGetValue(out monsterBossScaleFactorIpad, "monsterBossScaleFactorIpad", monsterBossScaleFactorIpad);

            TryGetValue(out maxSplashSkillCount, "maxSplashSkillCount", maxSplashSkillCount);
            TryGetValue(out midasUseBaseGold, "midasUseBaseGold", midasUseBaseGold);

            TryGetValue(out maxhelperAttackSpeedPerSec, "maxhelperAttackSpeedPerSec", maxhelperAttackSpeedPerSec);
            TryGetValue(out doomMultiplier, "doomMultiplier", doomMultiplier);

            TryGetValue(out tapsPerSecond, "tapsPerSecond", tapsPerSecond);
            TryGetValue(out tapCoolDown, "tapCoolDown", tapCoolDown);
            TryGetValue(out tapDamageCap, "tapDamageCap", tapDamageCap);
            TryGetValue(out tapDamageCapLevel, "tapDamageCapLevel", tapDamageCapLevel);
            TryGetValue(out playerUpgradeCostBase, "playerUpgradeCostBase", playerUpgradeCostBase);
            TryGetValue(out playerUpgradeCostGrowth, "playerUpgradeCostGrowth", playerUpgradeCostGrowth);
            TryGetValue(out playerCritChance, "playerCritChance", playerCritChance);
            TryGetValue(out playerSuperCritChance, "playerSuperCritChance", playerSuperCritChance);
            TryGetValue(out maxCritChance, "maxCritChance", maxCritChance);
            TryGetValue(out playerCritMinMult, "playerCritMinMult", playerCritMinMult);
            TryGetValue(out playerCritMaxMult, "playerCritMaxMult", playerCritMaxMult);
            TryGetValue(out canGetFreeManaPotion, "canGetFreeManaPotion", canGetFreeManaPotion);

            TryGetValue(out manaPotionTime, "manaPotionTime", manaPotionTime);
            TryGetValue(out multiMonsterBaseChance, "multiMonsterBaseChance", multiMonsterBaseChance);

            TryGetValue(out skillPointsStageMin, "skillPointsStageMin", skillPointsStageMin);
            TryGetValue(out skillPointsStageDelta, "skillPointsStageDelta", skillPointsStageDelta);
            TryGetValue(out skillPointsPrestigeMin, "skillPointsPrestigeMin", skillPointsPrestigeMin);
            TryGetValue(out skillPointsPrestigeDelta, "skillPointsPrestigeDelta", skillPointsPrestigeDelta);
            TryGetValue(out manaCapInitial, "manaCapInitial", manaCapInitial);
            // The key "activeSkillBaseManaLevel" feeds manaCapPerSkill. The sheet row must use
            // that exact spelling and case.
            TryGetValue(out manaCapPerSkill, "activeSkillBaseManaLevel", manaCapPerSkill);
            TryGetValue(out swipeAttackSpeed, "swipeAttackSpeed", swipeAttackSpeed);
            TryGetValue(out critSkillLightningAmount, "critSkillLightningAmount", critSkillLightningAmount);
            TryGetValue(out midasSkillCoinMult, "midasSkillCoinMult", midasSkillCoinMult);
            TryGetValue(out helperSkillFireChance, "helperSkillFireChance", helperSkillFireChance);
            TryGetValue(out killAnimationTime, "killAnimationTime", killAnimationTime);
            TryGetValue(out offlineKillAnimationTime, "offlineKillAnimationTime", offlineKillAnimationTime);
            TryGetValue(out helperUpgradeBase, "helperUpgradeBase", helperUpgradeBase);
            TryGetValue(out activeSkillCostMult, "activeSkillCostMult", activeSkillCostMult);
            TryGetValue(out prestigeLevelReq, "prestigeLevelReq", prestigeLevelReq);

            TryGetValue(out petDamageIncLevel1, "petDamageIncLevel1", petDamageIncLevel1);
            TryGetValue(out petDamageIncLevel2, "petDamageIncLevel2", petDamageIncLevel2);
            TryGetValue(out maxShadowCloneAniPerSec, "maxShadowCloneAniPerSec", maxShadowCloneAniPerSec);
            TryGetValue(out petCageHPMultiplier, "petCageHPMultiplier", petCageHPMultiplier);

            TryGetValue(out minutesToAutoSave, "minutesToAutoSave", minutesToAutoSave);
            TryGetValue(out doAdsAdjust2, "doAdsAdjust2", doAdsAdjust2);
            TryGetValue(out maxDateOffset, "maxDateOffset", maxDateOffset);
            TryGetValue(out tt1PromoEndDate, "tt1PromoEndDate", tt1PromoEndDate);

            TryGetValue(out TeapotErrorCode, "TeapotErrorCode", TeapotErrorCode);

            TryGetValue(out needToShowStartMessage, "needToShowStartMessage", needToShowStartMessage);
            TryGetValue(out startMessageCanClose, "startMessageCanClose", startMessageCanClose);
            TryGetValue(out startMessageButtonLink, "startMessageButtonLink", startMessageButtonLink);
            TryGetValue(out startMessageHeaderLink, "startMessageHeaderLink", startMessageHeaderLink);
            TryGetValue(out startMessageId, "startMessageId", startMessageId);

            TryGetValue(out nullRefNeedsToCrashGame, "nullRefNeedsToCrashGame", nullRefNeedsToCrashGame);
            TryGetValue(out sendSaveFileOnCrash, "sendSaveFileOnCrash", sendSaveFileOnCrash);

            // This built-in comma list is the fallback when the "iapAmountListSTring" row is
            // missing. The key must match the sheet exactly, capital T included, because
            // dictionary lookups are case-sensitive.
            string iapAmountString = "180,500,1200,3100,6500,14000,1000,6000";
            TryGetValue(out iapAmountString, "iapAmountListSTring", iapAmountString);
            // Runs for every load that finds the info doc, so iapRewards is reassigned from either
            // the table text or the fallback above.
            iapRewards = GHTool.ParseStringToListInt(iapAmountString);

            string merchListString = string.Empty;
            // An empty string is the fallback, so merchStages is built from the sheet's text or
            // from "" when the row is absent.
            TryGetValue(out merchListString, "merchListString", merchListString);
            merchStages = GHTool.ParseStringToListInt(merchListString);

            TryGetValue(out localDiamondRewardBase, "localDiamondRewardBase", localDiamondRewardBase);
            TryGetValue(out localDiamondRewardInc, "localDiamondRewardInc", localDiamondRewardInc);

            TryGetValue(out petTapAmount, "petTapAmount", petTapAmount);
            TryGetValue(out petAutoAttackLevel, "petAutoAttackLevel", petAutoAttackLevel);
            TryGetValue(out petAutoAttackInactiveLevel, "petAutoAttackInactiveLevel", petAutoAttackInactiveLevel);
            TryGetValue(out bossQTEFinalBlowMultiplier, "bossQTEFinalBlowMultiplier", bossQTEFinalBlowMultiplier);
            TryGetValue(out maxPetSpeedBoost, "maxPetSpeedBoost", maxPetSpeedBoost);
            TryGetValue(out petAutoAttackDuration, "petAutoAttackDuration", petAutoAttackDuration);

            TryGetValue(out minBossQTEAmount, "minBossQTEAmount", minBossQTEAmount);
            TryGetValue(out maxBossQTEAmount, "maxBossQTEAmount", maxBossQTEAmount);

            TryGetValue(out hoursToCollectEgg, "hoursToCollectEgg", hoursToCollectEgg);

            TryGetValue(out petPassiveLevelGap, "petPassiveLevelGap", petPassiveLevelGap);
            TryGetValue(out petPassiveLevelIncrement, "petPassiveLevelIncrement", petPassiveLevelIncrement);

            TryGetValue(out maximumSalvageCost, "maximumSalvageCost", maximumSalvageCost);

            TryGetValue(out artifactUpgradeServerTime, "artifactUpgradeServerTime", artifactUpgradeServerTime);

            // Table key and field name differ here and on the next line, so a sheet row named
            // after the field would not be read.
            TryGetValue(out equipmentStageMin, "equipmentStartCollectionStage", equipmentStageMin);
            TryGetValue(out equipmentStageDelta, "equipmentCollectionInterval", equipmentStageDelta);
            TryGetValue(out transmorphStageRequirement, "transmorphStageRequirement", transmorphStageRequirement);

            TryGetValue(out equipmentRareToCommonModifier, "equipmentRareToCommonModifier", equipmentRareToCommonModifier);
            TryGetValue(out equipmentLegendaryToCommonModifier, "equipmentLegendaryToCommonModifier", equipmentLegendaryToCommonModifier);

            TryGetValue(out clanDungoenPlayTime, "clanDungoenPlayTime", clanDungoenPlayTime);
            TryGetValue(out clanDungoenBetweenFreePlayTime, "clanDungoenBetweenFreePlayTime", clanDungoenBetweenFreePlayTime);

            TryGetValue(out fairyFatChance, "fairyFatChance", fairyFatChance);
            TryGetValue(out fairyAdChance, "fairyAdChance", fairyAdChance);

            // Key "fairyCoinChestCount" feeds fairyCoinChestersonCount.
            TryGetValue(out fairyCoinChestersonCount, "fairyCoinChestCount", fairyCoinChestersonCount);
            TryGetValue(out fairyVideoDiamondCount, "fairyVideoDiamondCount", fairyVideoDiamondCount);

            TryGetValue(out twitterFollowDiamonds, "twitterFollowDiamonds", twitterFollowDiamonds);
            TryGetValue(out facebookLikeDiamonds, "facebookLikeDiamonds", facebookLikeDiamonds);

            // Key "fairyShowStage" feeds fairyStartStage.
            TryGetValue(out fairyStartStage, "fairyShowStage", fairyStartStage);
            TryGetValue(out videoFairyStartStage, "videoFairyStartStage", videoFairyStartStage);

            TryGetValue(out fatFairyRewardTime, "fatFairyRewardTime", fatFairyRewardTime);

            TryGetValue(out adsManaRefillChance, "adsManaRefillChance", adsManaRefillChance);
            TryGetValue(out adsDiamondsChance, "adsDiamondsChance", adsDiamondsChance);
            TryGetValue(out adsHandMidasChance, "adsHandMidasChance", adsHandMidasChance);

            TryGetValue(out fairyDropCoinsChance, "fairyDropCoinsChance", fairyDropCoinsChance);

            TryGetValue(out makeItRainChestersonCount, "makeItRainChestersonCount", makeItRainChestersonCount);
            TryGetValue(out clanMakeItRainChestersonCount, "clanMakeItRainChestersonCount", clanMakeItRainChestersonCount);
            TryGetValue(out makeItRainFairyCount, "makeItRainFairyCount", makeItRainFairyCount);
            TryGetValue(out clanMakeItRainChestCount, "clanMakeItRainChestCount", clanMakeItRainChestCount);

            TryGetValue(out numberOfClanCratesOnStage, "numberOfClanCratesOnStage", numberOfClanCratesOnStage);

            TryGetValue(out promptStage, "promptStage", promptStage);
            TryGetValue(out promptTimes, "promptTimes", promptTimes);

            TryGetValue(out goldenEggDiamondCost, "goldenEggDiamondCost", goldenEggDiamondCost);

            TryGetValue(out currentDialogueIndex, "currentDialogueIndex", currentDialogueIndex);
            TryGetValue(out currentDialogueCap, "currentDialogueCap", currentDialogueCap);

            //shop server vars
            TryGetValue(out shopCurrentlyActive, "shopCurrentlyActive", shopCurrentlyActive);

            //---------------------------------------Clan stuff
            TryGetValue(out clanShipDmgMult, "clanShipDmgMult", clanShipDmgMult);
            TryGetValue(out clanShipAttackRate, "clanShipAttackRate", clanShipAttackRate);

            TryGetValue(out clanMaxMembers, "clanMaxMembers", clanMaxMembers);

            //clan cache
            TryGetValue(out clanMemberListCacheExpiryTimeInSeconds, "clanMemberListCacheExpiryTimeInSeconds", clanMemberListCacheExpiryTimeInSeconds);

            //clan chat
            TryGetValue(out clanChatClosedMinSecondsBetweenChecking, "clanChatClosedMinSecondsBetweenChecking", clanChatClosedMinSecondsBetweenChecking);
            TryGetValue(out clanChatClosedMaxSecondsBetweenChecking, "clanChatClosedMaxSecondsBetweenChecking", clanChatClosedMaxSecondsBetweenChecking);
            TryGetValue(out clanChatClosedFallOffMultiplier, "clanChatClosedFallOffMultiplier", clanChatClosedFallOffMultiplier);

            TryGetValue(out clanChatOpenMinSecondsBetweenChecking, "clanChatOpenMinSecondsBetweenChecking", clanChatOpenMinSecondsBetweenChecking);
            TryGetValue(out clanChatOpenMaxSecondsBetweenChecking, "clanChatOpenMaxSecondsBetweenChecking", clanChatOpenMaxSecondsBetweenChecking);
            TryGetValue(out clanChatOpenFallOffMultiplier, "clanChatOpenFallOffMultiplier", clanChatOpenFallOffMultiplier);


            TryGetValue(out createClanCost, "createClanCost", createClanCost);
            //---------------------------------------Clan stuff




            TryGetValue(out helperUpgradeBase, "helperUpgradeBase", helperUpgradeBase);
            TryGetValue(out helperInefficiency, "helperInefficiency", helperInefficiency);
            TryGetValue(out dMGScaleDown, "dMGScaleDown", dMGScaleDown);

            TryGetValue(out helperInefficiencySlowDown, "helperInefficiencySlowDown", helperInefficiencySlowDown);
            TryGetValue(out initialPlayerCostOffset, "initialPlayerCostOffset", initialPlayerCostOffset);
            TryGetValue(out tapCostSlowDownLevel, "tapCostSlowDownLevel", tapCostSlowDownLevel);
            TryGetValue(out helperEvolveLevel1, "helperEvolveLevel1", helperEvolveLevel1);
            TryGetValue(out helperEvolveLevel2, "helperEvolveLevel2", helperEvolveLevel2);

            TryGetValue(out evolveCostMultiplier, "evolveCostMultiplier", evolveCostMultiplier);
            TryGetValue(out passiveSkillCostMultiplier, "passiveSkillCostMultiplier", passiveSkillCostMultiplier);
            TryGetValue(out playerDamageMult, "playerDamageMult", playerDamageMult);
            TryGetValue(out skillCostMultiplier, "skillCostMultiplier", skillCostMultiplier);

            TryGetValue(out relicFromStageBaseline, "relicFromStageBaseline", relicFromStageBaseline);
            TryGetValue(out relicFromStageDivider, "relicFromStageDivider", relicFromStageDivider);
            TryGetValue(out relicFromStagePower, "relicFromStagePower", relicFromStagePower);
            TryGetValue(out relicFromHelperLevel, "relicFromHelperLevel", relicFromHelperLevel);
            TryGetValue(out relicBossDropChance, "relicBossDropChance", relicBossDropChance);

            TryGetValue(out artifactSalvageLogBase, "artifactSalvageLogBase", artifactSalvageLogBase);
            TryGetValue(out artifactSalvagePowerBase, "artifactSalvagePowerBase", artifactSalvagePowerBase);
            TryGetValue(out artifactCostBase, "artifactCostBase", artifactCostBase);
            TryGetValue(out minimumSalvageCost, "minimumSalvageCost", minimumSalvageCost);
            TryGetValue(out artifactSalvageCostBaseScale, "artifactSalvageCostBaseScale", artifactSalvageCostBaseScale);


            TryGetValue(out monsterHPBase1, "monsterHPBase1", monsterHPBase1);
            TryGetValue(out monsterHPBase2, "monsterHPBase2", monsterHPBase2);
            TryGetValue(out monsterHPMultiplier, "monsterHPMultiplier", monsterHPMultiplier);
            TryGetValue(out monsterGoldMultiplier, "monsterGoldMultiplier", monsterGoldMultiplier);
            TryGetValue(out monsterGoldSlope, "monsterGoldSlope", monsterGoldSlope);
            TryGetValue(out treasureGold, "treasureGold", treasureGold);
            TryGetValue(out offlineCapInSeconds, "offlineCapInSeconds", offlineCapInSeconds);
            TryGetValue(out treasureBoxChance, "treasureBoxChance", treasureBoxChance);

            TryGetValue(out monsterHPLevelOff, "monsterHPLevelOff", monsterHPLevelOff);
            TryGetValue(out bossGoldMultiplier, "bossGoldMultiplier", bossGoldMultiplier);
            TryGetValue(out noMoreMonsterGoldSlope, "noMoreMonsterGoldSlope", noMoreMonsterGoldSlope);
            TryGetValue(out maxBossGoldMultiplier, "maxBossGoldMultiplier", maxBossGoldMultiplier);
            TryGetValue(out bossGoldMultiplierSlope, "bossGoldMultiplierSlope", bossGoldMultiplierSlope);
            TryGetValue(out themeMultiplierSequence, "themeMultiplierSequence", themeMultiplierSequence);
            TryGetValue(out bossHPModBase, "bossHPModBase", bossHPModBase);
            TryGetValue(out skillResetMultiplier, "skillResetMultiplier", skillResetMultiplier);
            TryGetValue(out manaMonsterPercentage, "manaMonsterPercentage", manaMonsterPercentage);
            TryGetValue(out maxMemoryAmount, "maxMemoryAmount", maxMemoryAmount);
            TryGetValue(out clanBonusBase, "clanBonusBase", clanBonusBase);

            TryGetValue(out clanMemoryBase, "clanMemoryBase", clanMemoryBase);
            TryGetValue(out startingGoldMonsterCount, "startingGoldMonsterCount", startingGoldMonsterCount);

            TryGetValue(out tournamentBonusHelper, "tournamentBonusHelper", tournamentBonusHelper);
            TryGetValue(out tournamentBonusMeleeHelper, "tournamentBonusMeleeHelper", tournamentBonusMeleeHelper);
            TryGetValue(out tournamentBonusRangeHelper, "tournamentBonusRangeHelper", tournamentBonusRangeHelper);
            TryGetValue(out tournamentBonusSpellHelper, "tournamentBonusSpellHelper", tournamentBonusSpellHelper);
            TryGetValue(out tournamentBonusTapDamage, "tournamentBonusTapDamage", tournamentBonusTapDamage);
            TryGetValue(out tournamentBonusManaRegen, "tournamentBonusManaRegen", tournamentBonusManaRegen);
            TryGetValue(out tournamentBonusManaPool, "tournamentBonusManaPool", tournamentBonusManaPool);


            TryGetValue(out tournamentBonusDoubleFairy, "tournamentBonusDoubleFairy", tournamentBonusDoubleFairy);
            TryGetValue(out tournamentBonusCritChance, "tournamentBonusCritChance", tournamentBonusCritChance);

            TryGetValue(out unlockStageClan, "unlockStageClan", unlockStageClan);
            TryGetValue(out unlockStageDailyRewards, "unlockStageDailyRewards", unlockStageDailyRewards);
            TryGetValue(out unlockStageShop, "unlockStageShop", unlockStageShop);

            TryGetValue(out maxHelperFormulaInt, "maxHelperFormulaInt", maxHelperFormulaInt);

            TryGetValue(out zendeskSaveUploading, "zendeskSaveUploading", zendeskSaveUploading);
            TryGetValue(out supportPageLink, "supportPageLink", supportPageLink);
        }
        // when we load the game, if we're running an old version, we will display a popup notification 
        // telling the player to update the game.
        if (CheckVersions(GameModel.appVersion, minVersion) == false)
        {
            // An outdated client ends the load here. The update panel has already been opened
            // inside CheckVersions.
            return;
        }
    }

    /// <summary>
    /// Writes the converted table text for key into variable, or defaultValue when the key is
    /// absent or conversion throws. Enum types go through Enum.Parse, and every other T goes
    /// through Convert.ChangeType, which covers the string, bool, int, float and double fields
    /// here. Worked example: for an int field with default 10, a cell "12" gives 12, a cell "12.5"
    /// throws and leaves 10, and a missing row also leaves 10, with no log.
    /// </summary>
    private void TryGetValue<T>(out T variable, string key, T defaultValue)
    {

        // Assigning before any lookup satisfies the out rule on every path, including the catch,
        // so a failed conversion simply leaves the fallback in place.
        variable = defaultValue; // easier 

        // An absent key is not an error: no log is written and the default set above stands.
        if (allServerVars.ContainsKey(key))
        {
            try
            {
                if (typeof(T).IsEnum)
                {
                    // Enum.Parse here is case-sensitive and accepts either a member name or its
                    // numeric text. A name that matches no member throws and falls to the catch.
                    variable = (T)Enum.Parse(typeof(T), allServerVars[key].ToString());
                }
                else
                {
                    // The invariant culture reads the table's dot decimals the same on devices in
                    // every locale. A blank cell for a numeric or bool key throws here and falls back
                    // to the default; a blank cell for a string key gives an empty string, which does
                    // replace the default. Array fields like themeMultiplierSequence cannot be
                    // converted from a string this way, so they always keep their built-in value.
                    variable = (T)Convert.ChangeType(allServerVars[key], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                // The failure goes to GHTool.LogErrorInTestMode with the raw cell text and the
                // target type, and nothing is rethrown. One bad cell therefore never stops the
                // remaining fields from loading.
                GHTool.LogErrorInTestMode("ChangeType failed: " + ex.ToString() + ": convert " + allServerVars[key].ToString() +
                                          " to " + typeof(T).ToString());
            }

        }

    }

    #endregion

    /// <summary>
    /// Returns false, after opening the update panel, only when both strings parse as
    /// System.Version and the client is strictly lower. Equal versions, a newer client or any parse
    /// failure all return true.
    /// </summary>
    public bool CheckVersions(string clientVersionString, string serverVersionString)
    {

        bool shouldContinueGame = true;
        try
        {
            // Version needs two to four dot-separated integers. "1" or "" throws ArgumentException
            // and "1.x" throws FormatException, and the empty catch below treats any of these as a
            // pass.
            Version serverVersion = new Version(serverVersionString);
            Version clientVersion = new Version(clientVersionString);
            // Components compare as numbers, so client "1.10.0" beats a minimum of "1.9.0". A
            // component left out counts as lower than zero, so client "1.2" against minimum
            // "1.2.0" gives -1 and shows the panel.
            int result = clientVersion.CompareTo(serverVersion);

            if (result == -1)
            {
                shouldContinueGame = false;
                CreateUpdateGamePanel();
            }

        }
        catch (Exception)
        {
        }

        return shouldContinueGame;
    }

    /// <summary>
    /// Uses whatever the static minVersion holds at the time of the call, so the message matches
    /// the minimum that was just compared.
    /// </summary>
    public void CreateUpdateGamePanel()
    {
        string title = LocalizationModel.GetLocalizedString("UPDATE");
        string message = LocalizationModel.GetLocalizedString("UPDATE_GAME");
        // GHTool.Format receives three arguments in this order: an opening rich-text color tag,
        // minVersion and a closing tag. The localized text's placeholders must follow that order.
        message = GHTool.Format(message, "<color=#FCB938>", minVersion, "</color>");

        // This is an interesting panel since it doesn't need a close button, nor does it need an 
        // action since we're downloading a new thing from the app store
        AlertPanelScript alertPanel = Singleton<PanelModel>.instance.CreateAlertPanel(title, message, DownloadNewVersionHandler, null);
        alertPanel.MakePanelNotClosable();
    }

    /// <summary>
    /// Has the signature of a panel action callback. It ignores panelScript, does not close the
    /// panel, and opens the store through AdsModel's ShowRateGamePage.
    /// </summary>
    private void DownloadNewVersionHandler(PanelScript panelScript)
    {
        Singleton<AdsModel>.instance.ShowRateGamePage();
    }
    /// <summary>
    /// Shows the startup panel only when three things hold: it has not yet been shown by this
    /// instance, the table enables it, and GameModel reports that startMessageId has not been
    /// ignored. With an empty startMessageId, the result depends on how GameModel treats an empty
    /// id.
    /// </summary>
    public void CheckStartMessage()
    {

        if (startUpMessageShown == false && needToShowStartMessage && Singleton<GameModel>.instance.StartupMessageIgnored(startMessageId) == false)
        {
            // Set before the panel is created, so a call made during panel creation, or any later
            // call on this instance, cannot open a second panel.
            startUpMessageShown = true;
            Singleton<PanelModel>.instance.CreateStartupMessagePanel();

        }

    }

    /// <summary>
    /// Has the panel-action signature. It opens startMessageButtonLink with Application.OpenURL and
    /// ignores its argument.
    /// </summary>
    private void StartMessageYesButtonAction(PanelScript panelScript)
    {

        // Requiring more than one character skips the empty default and any one-character value,
        // so no URL is opened unless the table gives a real link.
        if (startMessageButtonLink.Length > 1)
        {
            if (GameModel.isTestMode)
            {
                // In test mode the URL is written to the Unity log before it is opened.
                Debug.Log("Opening url:" + startMessageButtonLink);
            }

            // Open the link
            Application.OpenURL(startMessageButtonLink);
        }
    }
}
