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
    private int skillPoints;
    private int maxStageReached;

    public int level { get; private set; }
    public double currentDamage { get; private set; }
    public double critChance { get; private set; }
    public double critMinMult { get; private set; }
    public double critMaxMult { get; private set; }

    public float currentMana { get; private set; }
    public float currentManaCap { get; private set; }
    public float currentManaRegen { get; private set; }

    // Cost, damage gain and level count of the next purchase, following the upgrade amount option.
    public double upgradeCost { get; private set; }
    public double upgradeDamage { get; private set; }
    public int upgradeLevel { get; private set; }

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
    #endregion

    #region Resources
    public void AddGold(double amount)
    {
        gold += amount;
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
    /// (RelicsQueue calls this with 0 for each landing).
    /// </summary>
    public void AddRelics(double amount)
    {
        relics += amount;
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
        throw new NotImplementedException();
    }

    public void DoTapMana()
    {
        throw new NotImplementedException();
    }

    public void CollectManaPotionLocal()
    {
        throw new NotImplementedException();
    }
    #endregion

    #region Level
    public void Upgrade()
    {
        throw new NotImplementedException();
    }

    public float GetPercentageTilNextImprovement()
    {
        throw new NotImplementedException();
    }

    public double NextImprovementAmount()
    {
        throw new NotImplementedException();
    }

    public int NextLevelImprovement()
    {
        throw new NotImplementedException();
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
        saveDict.Add("level", level);
        saveDict.Add("currentMana", currentMana);
        saveDict.Add("diamondReceivedServer", diamondReceivedServer);
        saveDict.Add("diamondReceivedFairy", diamondReceivedFairy);
        saveDict.Add("goldLostToPrestige", goldLostToPrestige);
        saveDict.Add("dpsLostToPrestige", dpsLostToPrestige);
        saveDict.Add("hasRatedGame", hasRatedGame);
        saveDict.Add("reportedPlayers", reportedPlayers);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        gold = saveDict.GetValueOrDefault("gold", 0d);
        Diamonds = saveDict.GetValueOrDefault("diamonds", 0);
        relics = saveDict.GetValueOrDefault("relics", 0d);
        skillPoints = saveDict.GetValueOrDefault("skillPoints", 0);
        maxStageReached = saveDict.GetValueOrDefault("maxStageReached", 0);
        level = saveDict.GetValueOrDefault("level", 0);
        currentMana = saveDict.GetValueOrDefault("currentMana", 0f);
        diamondReceivedServer = saveDict.GetValueOrDefault("diamondReceivedServer", 0);
        diamondReceivedFairy = saveDict.GetValueOrDefault("diamondReceivedFairy", 0);
        goldLostToPrestige = saveDict.GetValueOrDefault("goldLostToPrestige", 0d);
        dpsLostToPrestige = saveDict.GetValueOrDefault("dpsLostToPrestige", 0d);
        hasRatedGame = saveDict.GetValueOrDefault("hasRatedGame", false);
        reportedPlayers = saveDict.GetValueOrDefault("reportedPlayers", new List<string>());
    }
    #endregion
}
