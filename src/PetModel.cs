using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's pets: their levels, the current pet and its damage.
/// </summary>
public class PetModel : Singleton<PetModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action<double> PetDamageChangedDelegate;

    public PetID currentPet { get; private set; }
    public double currentDamage { get; private set; }
    public double currentDPS { get; private set; }

    private Dictionary<PetID, PetInfo> petInfos = new Dictionary<PetID, PetInfo>();

    void Awake()
    {
        currentPet = PetID.None;
        InfoDoc doc = InfoDocs.GetInfoDoc("PetInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); i++)
            {
                PetID petID;
                BonusType bonusType;
                if (doc.TryGetCell<PetID>(i, "PetID", out petID, false) && doc.TryGetCell<BonusType>(i, "BonusType", out bonusType, false))
                {
                    petInfos[petID] = new PetInfo(petID, bonusType);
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

    public void AddPetLevel(PetID petID, int levels)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The current pet attacks by itself from level ServerVarsModel.petAutoAttackLevel.
    /// </summary>
    public bool IsAutoAttackOn()
    {
        PetInfo info = StartedGivingPets() ? GetPetInfo(currentPet) : null;
        return info != null && info.level >= ServerVarsModel.petAutoAttackLevel;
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
