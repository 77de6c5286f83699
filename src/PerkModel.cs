using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Perk credits the player holds, per perk.
/// </summary>
public class PerkModel : Singleton<PerkModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    private Dictionary<PerkID, int> perkCredits = new Dictionary<PerkID, int>();

    public void AddPerkCredit(PerkID perkID, int amount)
    {
        int credits;
        perkCredits.TryGetValue(perkID, out credits);
        perkCredits[perkID] = credits + amount;
    }

    /// <summary>
    /// The gold a make-it-rain perk drops: the gold of makeItRainChestersonCount chestersons of
    /// the current stage.
    /// </summary>
    public double GetTotalMakeItRainAmount()
    {
        return Singleton<MonsterModel>.instance.GetChestersonGold() * ServerVarsModel.makeItRainChestersonCount;
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("perkCredits", perkCredits);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        perkCredits = saveDict.GetValueOrDefault("perkCredits", new Dictionary<PerkID, int>());
    }
}
