using System;

/// <summary>
/// The player's account on the game's server: support code (the player's code there), display
/// name and email. A player who never set a name goes by the localized "SWORDMASTER".
/// </summary>
public class AccountModel : Singleton<AccountModel>, ISavable<ISavableGlobal>, ISavableGlobal
{
    public Action displayNameChangedDelegate;

    public string supportCode { get; private set; } = string.Empty;
    public string email { get; private set; } = string.Empty;
    public bool IsPlayerRegistered { get; private set; }

    private string chosenDisplayName = string.Empty;
    private bool syncedToServer;

    public string displayName
    {
        get
        {
            return string.IsNullOrEmpty(chosenDisplayName) ? LocalizationModel.GetLocalizedString("SWORDMASTER") : chosenDisplayName;
        }
    }

    public bool IsSyncedToServer()
    {
        return syncedToServer;
    }

    public void ChangeDisplayName(string newDisplayName, Action<ServerResponse> onResponse)
    {
        throw new NotImplementedException();
    }

    public void ShowAccountPanel(bool forced)
    {
        throw new NotImplementedException();
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict.Add("supportCode", supportCode);
        saveDict.Add("displayName", chosenDisplayName);
        saveDict.Add("email", email);
        saveDict.Add("isPlayerRegistered", IsPlayerRegistered);
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        supportCode = saveDict.GetValueOrDefault("supportCode", string.Empty);
        chosenDisplayName = saveDict.GetValueOrDefault("displayName", string.Empty);
        email = saveDict.GetValueOrDefault("email", string.Empty);
        IsPlayerRegistered = saveDict.GetValueOrDefault("isPlayerRegistered", false);
    }
}
