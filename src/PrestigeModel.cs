using System;
using UnityEngine;

/// <summary>
/// Prestige (rebirth): when it is allowed, how often it was done and when last.
/// </summary>
public class PrestigeModel : Singleton<PrestigeModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action prestigeDelegate;

    public bool isPrestiging { get; private set; }
    public DateTime lastPrestigeTime { get; private set; }
    private int prestigeCount;

    /// <summary>
    /// Prestige opens at the sword master level ServerVarsModel.prestigeLevelReq.
    /// </summary>
    public bool CanPrestige()
    {
        return Singleton<PlayerModel>.instance.level >= ServerVarsModel.prestigeLevelReq;
    }

    public int GetPrestigeCount()
    {
        return prestigeCount;
    }

    /// <summary>
    /// The prestige that joining a tournament starts, from the server's join reply.
    /// </summary>
    public void TournamentPrestige(ServerResponse result)
    {
        throw new NotImplementedException();
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("prestigeCount", prestigeCount);
        saveDict.Add("lastPrestigeTime", lastPrestigeTime);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        prestigeCount = saveDict.GetValueOrDefault("prestigeCount", 0);
        lastPrestigeTime = saveDict.GetValueOrDefault("lastPrestigeTime", DateTime.MinValue);
    }
}
