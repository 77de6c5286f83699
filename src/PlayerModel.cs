using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sword master's resources (gold, diamonds, relics, skill points), level, tap damage, crit
/// and mana, with a change event for each.
/// </summary>
public class PlayerModel : Singleton<PlayerModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    #region Delegates
    public Action<double> GoldChangedDelegate;
    public Action<int> DiamondChangedDelegate;
    public Action<double> RelicChangedDelegate;
    public Action<int> LevelChangedDelegate;
    public Action<double> TapDamageChangedDelegate;
    public Action<double> ImprovementChangedDelegate;
    public Action<double> ManaChangedDelegate;
    public Action<double> ManaCapChangedDelegate;
    public Action<double> ManaRegenChangedDelegate;
    public Action ManaPotionAvailableDelegate;
    #endregion

    #region Variables
    public double gold { get; private set; }
    public int Diamonds { get; private set; }
    public double relics { get; private set; }
    public int skillPoints { get; private set; }
    private int maxStageReached;

    public int level { get; private set; }
    public double currentDamage { get; private set; }
    // A tap is critical at the base chance plus the CritChance bonus, at most maxCritChance, and
    // then deals between critMinMult and critMaxMult times the tap damage.
    public float critChance { get { return (float)Math.Min(ServerVarsModel.playerCritChance + Singleton<BonusModel>.instance.GetBonus(BonusType.CritChance), ServerVarsModel.maxCritChance); } }
    public double critMinMult { get { return ServerVarsModel.playerCritMinMult; } }
    public double critMaxMult { get { return ServerVarsModel.playerCritMaxMult; } }
    // All the damage the taps have dealt.
    private double totalTapDamage;

    public float currentMana { get; private set; }
    public float currentManaCap { get; private set; }
    public float currentManaRegen { get; private set; }
    // The free mana potion: whether one is waiting, and when the last one was taken.
    private bool manaPotionAvailable;
    private DateTime lastManaPotionTime;

    // Cost, tap damage gain and level count of the next purchase, following the upgrade amount
    // option (and, for Max, the gold held).
    public double upgradeCost { get { return GetUpgradeCost(level, upgradeLevel); } }
    public double upgradeDamage { get { return GetTapDamage(level + upgradeLevel) - GetTapDamage(level); } }
    public int upgradeLevel { get { return GetLevelsToBuy(); } }

    // Tap damage multipliers by the level that earns them: the PlayerImprovementsInfo doc's rows,
    // then one of playerAutoImprovementAmount every playerAutoImprovementLevel levels past its last row.
    private List<int> improvementLevels = new List<int>();
    private List<double> improvementAmounts = new List<double>();

    /// <summary>
    /// Running total of diamonds received through server transactions; IAPModel credits only the
    /// part of the server's total above it.
    /// </summary>
    public int diamondReceivedServer { get; private set; }
    public int diamondReceivedFairy;
    public int diamondMaxFairy;

    public double goldLostToPrestige { get; private set; }
    public double dpsLostToPrestige { get; private set; }

    public bool hasRatedGame;
    public bool isNewDay;
    public List<string> reportedPlayers = new List<string>();
    private DateTime lastPlayedDay;
    #endregion

    void Awake()
    {
        InfoDocs.LoadImprovements("PlayerImprovementsInfo", improvementLevels, improvementAmounts);
        Singleton<GameController>.instance.GameLoadedDelegate += RefreshTapDamage;
        Singleton<BonusModel>.instance.bonusUpdatedDelegate += BonusUpdatedHandler;
        Singleton<GameController>.instance.GameLoadedDelegate += RefreshMana;
        Singleton<GameController>.instance.GameResumeDelegate += RegenerateManaAway;
        Singleton<HelperModel>.instance.AllHelperDPSChangedDelegate += AllHelperDPSChangedHandler;
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
    }

    #region Resources
    /// <summary>
    /// Gold earned counts for the CollectGold achievement; the purse stops at maxGold.
    /// </summary>
    public void AddGold(double amount)
    {
        gold = Math.Min(gold + amount, ServerVarsModel.maxGold);
        if (amount > 0)
            Singleton<AchievementModel>.instance.AddProgress(AchievementType.CollectGold, amount);
        if (GoldChangedDelegate != null)
            GoldChangedDelegate(gold);
    }

    public void AddDiamonds(int amount, DiamondTransactionType transactionType)
    {
        Diamonds += amount;
        if (transactionType == DiamondTransactionType.Server)
            diamondReceivedServer += amount;
        if (DiamondChangedDelegate != null)
            DiamondChangedDelegate(Diamonds);
    }

    public void AddDiamondsWithAnimation(int amount, DiamondTransactionType transactionType)
    {
        AddDiamonds(amount, transactionType);
        Singleton<HUD>.instance.ShowDiamondCounter(true, 5);
        Singleton<HUD>.instance.PulseResourceSprite(DroppedItemType.diamond);
    }

    public void SpendDiamonds(int amount, DiamondTransactionType transactionType)
    {
        Diamonds -= amount;
        if (DiamondChangedDelegate != null)
            DiamondChangedDelegate(Diamonds);
    }

    /// <summary>
    /// Without enough diamonds the funding panel opens for the missing amount.
    /// </summary>
    public bool CheckEnoughDiamondsShowPanel(int cost, PurchaseType purchaseType, string itemName)
    {
        if (Diamonds >= cost)
            return true;
        Singleton<PanelModel>.instance.CreateFundingPanel(cost - Diamonds, purchaseType, itemName);
        return false;
    }

    public bool CheckEnoughDiamondsThenSpend(int cost, DiamondTransactionType transactionType, PurchaseType purchaseType, string itemName, bool showPanel)
    {
        if (Diamonds >= cost)
        {
            SpendDiamonds(cost, transactionType);
            return true;
        }
        if (showPanel)
            Singleton<PanelModel>.instance.CreateFundingPanel(cost - Diamonds, purchaseType, itemName);
        return false;
    }

    /// <summary>
    /// The counter shows the relics not still flying to it, so it counts up as they land
    /// (RelicsQueue calls this with 0 for each landing). Relics earned count for the CollectRelics
    /// achievement.
    /// </summary>
    public void AddRelics(double amount)
    {
        relics += amount;
        if (amount > 0)
            Singleton<AchievementModel>.instance.AddProgress(AchievementType.CollectRelics, amount);
        if (RelicChangedDelegate != null)
            RelicChangedDelegate(relics - RelicsQueue.amountFlying);
    }

    public void AddSkillPoints(int amount)
    {
        skillPoints += amount;
    }

    public int GetMaxStageReached()
    {
        return maxStageReached;
    }

    public void SetMaxStageReached(int stage)
    {
        maxStageReached = Math.Max(maxStageReached, stage);
    }
    #endregion

    #region Tap damage
    public bool IsTapDamageCritical()
    {
        return UnityEngine.Random.value < critChance;
    }

    /// <summary>
    /// A critical hit replaces the tap damage with the tap damage times a multiplier between
    /// critMinMult and critMaxMult.
    /// </summary>
    public double GetCriticalDamage()
    {
        return currentDamage * UnityEngine.Random.Range((float)critMinMult, (float)critMaxMult);
    }

    /// <summary>
    /// Expected tap damage: plain hits at critChance's complement, critical hits at the mean
    /// multiplier.
    /// </summary>
    public double GetPlayerDamageWithAverageCrit()
    {
        return currentDamage * ((1 - critChance) + critChance * (critMinMult + critMaxMult) / 2);
    }

    public void DoTapDamage(double damage)
    {
        totalTapDamage += damage;
    }

    /// <summary>
    /// Each tap gives the ManaTapRegen bonus in mana, up to the mana cap.
    /// </summary>
    public void DoTapMana()
    {
        float mana = Mathf.Min(currentMana + (float)Singleton<BonusModel>.instance.GetBonus(BonusType.ManaTapRegen), currentManaCap);
        if (mana <= currentMana)
            return;
        currentMana = mana;
        if (ManaChangedDelegate != null)
            ManaChangedDelegate(currentMana);
    }

    /// <summary>
    /// Taking the free mana potion fills the mana to the cap and starts the wait for the next one.
    /// </summary>
    public void CollectManaPotionLocal()
    {
        if (!manaPotionAvailable)
            return;
        manaPotionAvailable = false;
        lastManaPotionTime = GHTime.currentTimeUTC;
        AddMana(currentManaCap);
    }

    /// <summary>
    /// Mana regenerates at currentManaRegen a second up to the cap. With canGetFreeManaPotion, a
    /// free mana potion comes manaPotionTime seconds (server clock) after the last one was taken,
    /// the first at once.
    /// </summary>
    void Update()
    {
        AddMana(currentManaRegen * Time.deltaTime);
        if (!manaPotionAvailable && ServerVarsModel.canGetFreeManaPotion && GameController.isGameLoaded
            && (GHTime.currentTimeUTC - lastManaPotionTime).TotalSeconds >= ServerVarsModel.manaPotionTime)
        {
            manaPotionAvailable = true;
            if (ManaPotionAvailableDelegate != null)
                ManaPotionAvailableDelegate();
        }
    }

    /// <summary>
    /// Adds mana, up to the cap.
    /// </summary>
    public void AddMana(float amount)
    {
        float mana = Mathf.Min(currentMana + amount, currentManaCap);
        if (mana <= currentMana)
            return;
        currentMana = mana;
        if (ManaChangedDelegate != null)
            ManaChangedDelegate(currentMana);
    }

    /// <summary>
    /// Takes the mana if there is that much; false and nothing taken if not.
    /// </summary>
    public bool SpendMana(float amount)
    {
        if (currentMana < amount)
            return false;
        currentMana -= amount;
        if (ManaChangedDelegate != null)
            ManaChangedDelegate(currentMana);
        return true;
    }

    /// <summary>
    /// The cap is manaCapInitial, plus manaCapPerSkill for each active skill level learnt, plus the
    /// ManaPoolCap bonus; the regeneration is manaRegenBaseInMinutes plus the ManaRegen bonus a
    /// minute, kept a second. Only a cap lowered from its last value cuts the mana to it, so mana
    /// loaded before the cap's bonuses are back is kept.
    /// </summary>
    public void RefreshMana()
    {
        BonusModel bonusModel = Singleton<BonusModel>.instance;
        float cap = (float)(ServerVarsModel.manaCapInitial + ServerVarsModel.manaCapPerSkill * Singleton<ActiveSkillModel>.instance.GetTotalSkillLevels() + bonusModel.GetBonus(BonusType.ManaPoolCap));
        float regen = (float)((ServerVarsModel.manaRegenBaseInMinutes + bonusModel.GetBonus(BonusType.ManaRegen)) / 60);
        if (regen != currentManaRegen)
        {
            currentManaRegen = regen;
            if (ManaRegenChangedDelegate != null)
                ManaRegenChangedDelegate(currentManaRegen);
        }
        if (cap == currentManaCap)
            return;
        bool cut = cap < currentManaCap && currentMana > cap;
        currentManaCap = cap;
        if (ManaCapChangedDelegate != null)
            ManaCapChangedDelegate(currentManaCap);
        if (cut)
        {
            currentMana = cap;
            if (ManaChangedDelegate != null)
                ManaChangedDelegate(currentMana);
        }
    }

    // Mana regenerates while the game is away too.
    private void RegenerateManaAway(float seconds)
    {
        RefreshMana();
        AddMana(currentManaRegen * seconds);
    }
    #endregion

    #region Level
    /// <summary>
    /// Buys upgradeLevel levels for upgradeCost gold; nothing without the gold. Crossing
    /// improvement levels tells ImprovementChangedDelegate their combined multiplier.
    /// </summary>
    public void Upgrade()
    {
        int levels = upgradeLevel;
        double cost = GetUpgradeCost(level, levels);
        if (gold < cost)
            return;
        int improvementsBefore = GetImprovementCount(level);
        gold -= cost;
        level += levels;
        if (GoldChangedDelegate != null)
            GoldChangedDelegate(gold);
        if (LevelChangedDelegate != null)
            LevelChangedDelegate(level);
        RefreshTapDamage();
        double improvement = 1;
        for (int i = improvementsBefore; i < GetImprovementCount(level); i++)
            improvement *= GetImprovementAmount(i);
        if (improvement > 1 && ImprovementChangedDelegate != null)
            ImprovementChangedDelegate(improvement);
    }

    /// <summary>
    /// How far the level has come from the last improvement level (0 before the first) to the
    /// next, 0 to 1.
    /// </summary>
    public float GetPercentageTilNextImprovement()
    {
        int count = GetImprovementCount(level);
        int previous = count > 0 ? GetImprovementLevel(count - 1) : 0;
        return (float)(level - previous) / (GetImprovementLevel(count) - previous);
    }

    public double NextImprovementAmount()
    {
        return GetImprovementAmount(GetImprovementCount(level));
    }

    public int NextLevelImprovement()
    {
        return GetImprovementLevel(GetImprovementCount(level));
    }

    /// <summary>
    /// Going from level L to L + 1 costs playerUpgradeCostBase * playerUpgradeCostGrowth^(L - 1)
    /// gold; this sums that over the given number of levels.
    /// </summary>
    private double GetUpgradeCost(int fromLevel, int levels)
    {
        double growth = ServerVarsModel.playerUpgradeCostGrowth;
        return ServerVarsModel.playerUpgradeCostBase * Math.Pow(growth, fromLevel - 1) * (Math.Pow(growth, levels) - 1) / (growth - 1);
    }

    /// <summary>
    /// x10 and x100 stop at the next multiple of 10 or 100 when the round upgrades option is on;
    /// Max buys all the levels the gold pays for (at least one, to show its price).
    /// </summary>
    private int GetLevelsToBuy()
    {
        switch (Singleton<OptionsController>.instance.upgradeAmount)
        {
            case UpgradeAmount.Upgrade10:
                return Singleton<OptionsController>.instance.roundUpgrades ? 10 - level % 10 : 10;
            case UpgradeAmount.Upgrade100:
                return Singleton<OptionsController>.instance.roundUpgrades ? 100 - level % 100 : 100;
            case UpgradeAmount.UpgradeMax:
                double growth = ServerVarsModel.playerUpgradeCostGrowth;
                double firstCost = GetUpgradeCost(level, 1);
                int levels = Math.Max(0, (int)Math.Floor(Math.Log(gold * (growth - 1) / firstCost + 1) / Math.Log(growth)));
                while (levels > 0 && GetUpgradeCost(level, levels) > gold)
                    levels--;
                while (GetUpgradeCost(level, levels + 1) <= gold)
                    levels++;
                return Math.Max(1, levels);
            default:
                return 1;
        }
    }

    private int GetImprovementLevel(int index)
    {
        if (index < improvementLevels.Count)
            return improvementLevels[index];
        int last = improvementLevels.Count > 0 ? improvementLevels[improvementLevels.Count - 1] : 0;
        return last + (index - improvementLevels.Count + 1) * ServerVarsModel.playerAutoImprovementLevel;
    }

    private double GetImprovementAmount(int index)
    {
        return index < improvementAmounts.Count ? improvementAmounts[index] : ServerVarsModel.playerAutoImprovementAmount;
    }

    /// <summary>
    /// Improvements earned at or below the level.
    /// </summary>
    private int GetImprovementCount(int atLevel)
    {
        int count = 0;
        while (GetImprovementLevel(count) <= atLevel)
            count++;
        return count;
    }

    /// <summary>
    /// The sword master's own damage: one a level, times the improvements earned.
    /// </summary>
    private double GetLevelDamage(int atLevel)
    {
        double damage = atLevel;
        for (int i = 0; i < GetImprovementCount(atLevel); i++)
            damage *= GetImprovementAmount(i);
        return damage;
    }

    /// <summary>
    /// Tap damage at a level: the level damage with the tap and all-damage bonuses, plus the share
    /// of the heroes' DPS that the TapDamageFromHelpers bonus gives.
    /// </summary>
    private double GetTapDamage(int atLevel)
    {
        BonusModel bonusModel = Singleton<BonusModel>.instance;
        return GetLevelDamage(atLevel) * bonusModel.GetBonus(BonusType.TapDamage) * bonusModel.GetBonus(BonusType.AllDamage)
            + Singleton<HelperModel>.instance.GetAllHelperDPS() * bonusModel.GetBonus(BonusType.TapDamageFromHelpers);
    }

    private void RefreshTapDamage()
    {
        currentDamage = GetTapDamage(level);
        if (TapDamageChangedDelegate != null)
            TapDamageChangedDelegate(currentDamage);
    }

    private void BonusUpdatedHandler(BonusType bonusType, double amount)
    {
        if (bonusType == BonusType.TapDamage || bonusType == BonusType.AllDamage || bonusType == BonusType.TapDamageFromHelpers)
            RefreshTapDamage();
        else if (bonusType == BonusType.ManaPoolCap || bonusType == BonusType.ManaRegen)
            RefreshMana();
    }

    /// <summary>
    /// A prestige takes the gold and the levels: the gold and the heroes' DPS count as lost to
    /// prestige, and the sword master starts again at level 1.
    /// </summary>
    private void PrestigeHandler()
    {
        goldLostToPrestige += gold;
        dpsLostToPrestige += Singleton<HelperModel>.instance.GetAllHelperDPS();
        gold = 0;
        level = 1;
        if (GoldChangedDelegate != null)
            GoldChangedDelegate(gold);
        if (LevelChangedDelegate != null)
            LevelChangedDelegate(level);
        RefreshTapDamage();
    }

    private void AllHelperDPSChangedHandler(HelperInfo helperInfo)
    {
        RefreshTapDamage();
    }
    #endregion

    #region ISavable implementation
    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("gold", gold);
        saveDict.Add("diamonds", Diamonds);
        saveDict.Add("relics", relics);
        saveDict.Add("skillPoints", skillPoints);
        saveDict.Add("maxStageReached", maxStageReached);
        saveDict.Add("totalTapDamage", totalTapDamage);
        saveDict.Add("level", level);
        saveDict.Add("currentMana", currentMana);
        saveDict.Add("lastManaPotionTime", lastManaPotionTime);
        saveDict.Add("diamondReceivedServer", diamondReceivedServer);
        saveDict.Add("diamondReceivedFairy", diamondReceivedFairy);
        saveDict.Add("goldLostToPrestige", goldLostToPrestige);
        saveDict.Add("dpsLostToPrestige", dpsLostToPrestige);
        saveDict.Add("hasRatedGame", hasRatedGame);
        saveDict.Add("reportedPlayers", reportedPlayers);
        saveDict.Add("lastPlayedDay", lastPlayedDay);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        gold = saveDict.GetValueOrDefault("gold", 0d);
        Diamonds = saveDict.GetValueOrDefault("diamonds", 0);
        relics = saveDict.GetValueOrDefault("relics", 0d);
        skillPoints = saveDict.GetValueOrDefault("skillPoints", 0);
        maxStageReached = saveDict.GetValueOrDefault("maxStageReached", 0);
        totalTapDamage = saveDict.GetValueOrDefault("totalTapDamage", 0d);
        // A new game starts at level 1.
        level = saveDict.GetValueOrDefault("level", 1);
        currentMana = saveDict.GetValueOrDefault("currentMana", 0f);
        lastManaPotionTime = saveDict.GetValueOrDefault("lastManaPotionTime", DateTime.MinValue);
        diamondReceivedServer = saveDict.GetValueOrDefault("diamondReceivedServer", 0);
        diamondReceivedFairy = saveDict.GetValueOrDefault("diamondReceivedFairy", 0);
        goldLostToPrestige = saveDict.GetValueOrDefault("goldLostToPrestige", 0d);
        dpsLostToPrestige = saveDict.GetValueOrDefault("dpsLostToPrestige", 0d);
        hasRatedGame = saveDict.GetValueOrDefault("hasRatedGame", false);
        reportedPlayers = saveDict.GetValueOrDefault("reportedPlayers", new List<string>());
        // The first start of a calendar day (UTC) is a new day.
        isNewDay = GHTime.currentTimeUTC.Date != saveDict.GetValueOrDefault("lastPlayedDay", DateTime.MinValue).Date;
        lastPlayedDay = GHTime.currentTimeUTC.Date;
    }
    #endregion
}
