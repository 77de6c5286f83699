using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's pets: their levels, the current pet and its damage. The current pet is the one with
/// the highest level; it deals its share of the tap damage (its own PetDamage and the PetDamage
/// bonus) and gives its bonus while it is current.
/// </summary>
public class PetModel : Singleton<PetModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<double> PetDamageChangedDelegate;

    public PetID currentPet { get; private set; }
    public double currentDamage { get; private set; }
    public double currentDPS { get; private set; }

    private Dictionary<PetID, PetInfo> petInfos = new Dictionary<PetID, PetInfo>();
    private const string BONUS_ID = "CurrentPet";

    void Awake()
    {
        currentPet = PetID.None;
        Singleton<GameController>.instance.GameLoadedDelegate += PetChanged;
        Singleton<PlayerModel>.instance.TapDamageChangedDelegate += delegate (double damage) { RefreshDamage(); };
        Singleton<BonusModel>.instance.bonusUpdatedDelegate += delegate (BonusType type, double amount)
        {
            if (type == BonusType.PetDamage)
                RefreshDamage();
        };
        InfoDoc doc = InfoDocs.GetInfoDoc("PetInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                PetID petID;
                BonusType bonusType;
                if (doc.TryGetCell<PetID>(i, "PetID", out petID, false) && doc.TryGetCell<BonusType>(i, "BonusType", out bonusType, false))
                {
                    petInfos[petID] = new PetInfo(petID, bonusType, doc, i);
                }
            }
        }
    }

    /// <summary>
    /// Null for a pet the doc does not list.
    /// </summary>
    public PetInfo GetPetInfo(PetID petID)
    {
        PetInfo info;
        petInfos.TryGetValue(petID, out info);
        return info;
    }

    /// <summary>
    /// True once the player has been given a pet.
    /// </summary>
    public bool StartedGivingPets()
    {
        return currentPet != PetID.None && currentPet != PetID.Invalid;
    }

    /// <summary>
    /// A pet given (by the shop, an egg or a tournament) gains the levels; it becomes the current
    /// pet when no other has a higher level.
    /// </summary>
    public void AddPetLevel(PetID petID, int levels)
    {
        PetInfo info = GetPetInfo(petID);
        if (info == null)
        {
            GHDebug.LogError("AddPetLevel: no pet " + petID + " in PetInfo");
            return;
        }
        info.level += levels;
        PetInfo current = GetCurrentPetInfo();
        if (current == null || info.level >= current.level)
            currentPet = petID;
        PetChanged();
    }

    /// <summary>
    /// The current pet attacks by itself from level ServerVarsModel.petAutoAttackLevel.
    /// </summary>
    public bool IsAutoAttackOn()
    {
        PetInfo info = GetCurrentPetInfo();
        return info != null && info.level >= ServerVarsModel.petAutoAttackLevel;
    }

    /// <summary>
    /// The current pet shows in the scene and gives its bonus; its damage follows.
    /// </summary>
    private void PetChanged()
    {
        PetInfo info = GetCurrentPetInfo();
        if (info != null)
            Singleton<BonusModel>.instance.ModifyOrRemoveBonus(info.bonusType, info.GetActiveBonus(info.level), BONUS_ID);
        else
            Singleton<BonusModel>.instance.RemoveBonus(BONUS_ID);
        Singleton<PetController>.instance.LoadPetCustomization(currentPet);
        RefreshDamage();
    }

    private PetInfo GetCurrentPetInfo()
    {
        return StartedGivingPets() ? GetPetInfo(currentPet) : null;
    }

    private void RefreshDamage()
    {
        PetInfo info = GetCurrentPetInfo();
        currentDamage = info == null ? 0 : Singleton<PlayerModel>.instance.currentDamage
            * (info.GetActiveDamage(info.level) + Singleton<BonusModel>.instance.GetBonus(BonusType.PetDamage));
        // With auto-attack the pet attacks once every petAutoAttackDuration seconds.
        currentDPS = IsAutoAttackOn() ? currentDamage / ServerVarsModel.petAutoAttackDuration : 0;
        if (PetDamageChangedDelegate != null)
            PetDamageChangedDelegate(currentDamage);
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        Dictionary<PetID, int> petLevels = new Dictionary<PetID, int>();
        foreach (PetInfo info in petInfos.Values)
        {
            petLevels[info.ID] = info.level;
        }
        saveDict.Add("petLevels", petLevels);
        saveDict.Add("currentPet", currentPet);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        Dictionary<PetID, int> petLevels = saveDict.GetValueOrDefault("petLevels", new Dictionary<PetID, int>());
        foreach (PetInfo info in petInfos.Values)
        {
            int level;
            petLevels.TryGetValue(info.ID, out level);
            info.level = level;
        }
        currentPet = saveDict.GetValueOrDefault("currentPet", PetID.None);
    }
}
