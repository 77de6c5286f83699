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
    /// The gold a make-it-rain perk drops.
    /// </summary>
    public double GetTotalMakeItRainAmount()
    {
        throw new NotImplementedException();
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
