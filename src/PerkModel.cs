using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Perk credits the player holds, per perk, and their use: each use spends one credit and starts
/// the perk's effect.
/// </summary>
public class PerkModel : Singleton<PerkModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    private const string DOUBLE_DAMAGE_STRING = "PERK_DoubleDamage";

    public Action<PerkID> PerkCreditsChangedDelegate;

    private Dictionary<PerkID, int> perkCredits = new Dictionary<PerkID, int>();

    public void AddPerkCredit(PerkID perkID, int amount)
    {
        perkCredits[perkID] = GetPerkCredits(perkID) + amount;
        if (PerkCreditsChangedDelegate != null)
            PerkCreditsChangedDelegate(perkID);
    }

    public int GetPerkCredits(PerkID perkID)
    {
        int credits;
        perkCredits.TryGetValue(perkID, out credits);
        return credits;
    }

    /// <summary>
    /// With no credit left the player is told and nothing happens. A clan make-it-rain is shared
    /// through the server; its crates come with the chat's message of it, on every member's ship,
    /// and a share the server refuses gives the credit back. Power of Swipe and Double Damage last
    /// the PerkInfo doc's Duration in seconds; another use starts that time again.
    /// </summary>
    public void UsePerk(PerkID perkID)
    {
        if (GetPerkCredits(perkID) <= 0)
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "NOT_ENOUGH_PERKS");
            return;
        }
        AddPerkCredit(perkID, -1);
        switch (perkID)
        {
            case PerkID.MakeItRain:
                Singleton<FairyController>.instance.SpawnMakeItRainFaries();
                break;
            case PerkID.ClanMakeItRain:
                Singleton<ClanController>.instance.ClanSharePerk(perkID, delegate(bool success)
                {
                    if (success) return;
                    AddPerkCredit(perkID, 1);
                    Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
                });
                break;
            case PerkID.Doom:
                Singleton<StageLogicController>.instance.currentStageLogic.AttackMonster(Singleton<PlayerModel>.instance.currentDamage * ServerVarsModel.doomMultiplier, DamageType.Tap);
                break;
            case PerkID.ManaPotion:
                Singleton<PlayerModel>.instance.AddMana(Singleton<PlayerModel>.instance.currentManaCap);
                break;
            case PerkID.PowerOfSwipe:
                Singleton<PlayerController>.instance.swipingController.SetCanDoSwiping(true);
                break;
            case PerkID.DoubleDamage:
                Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllDamage, 2, DOUBLE_DAMAGE_STRING);
                break;
        }
        float duration = GetDuration(perkID);
        if (duration > 0)
        {
            CancelInvoke("End" + perkID);
            Invoke("End" + perkID, duration);
        }
        Singleton<SaveModel>.instance.Save();
    }

    private void EndPowerOfSwipe()
    {
        Singleton<PlayerController>.instance.swipingController.SetCanDoSwiping(false);
    }

    private void EndDoubleDamage()
    {
        Singleton<BonusModel>.instance.RemoveBonus(DOUBLE_DAMAGE_STRING);
    }

    /// <summary>
    /// The PerkInfo doc's Duration for the perk; 0 for a perk it gives none.
    /// </summary>
    private float GetDuration(PerkID perkID)
    {
        InfoDoc doc = InfoDocs.GetInfoDoc("PerkInfo");
        for (int i = 0; doc != null && i < doc.GetRowCount(); i++)
        {
            if (doc.TryGetCellOrDefault(i, "PerkID", PerkID.None) == perkID)
                return doc.TryGetCellOrDefault(i, "Duration", 0f);
        }
        return 0f;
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
