using System;
using System.Collections.Generic;

/// <summary>
/// The player's account on the game's server: support code (the player's code there), display
/// name and email. A player who never set a name goes by the localized "SWORDMASTER". The account
/// is synced while the server has answered its registration, or a sync, this run.
/// </summary>
public class AccountModel : Singleton<AccountModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    public Action displayNameChangedDelegate;

    public string supportCode { get; set; } = string.Empty;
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

    /// <summary>
    /// The server keeps the name that other players see; the name it accepts becomes the display
    /// name and is saved. A refused name leaves the old one. onResponse runs either way.
    /// </summary>
    public void ChangeDisplayName(string newDisplayName, Action<ServerResponse> onResponse)
    {
        ServerAPI.ChangeDisplayName(newDisplayName, delegate(ServerResponse response)
        {
            if (response.IsSuccess)
            {
                chosenDisplayName = response.GetString("name", newDisplayName);
                SaveModel.Instance.Save();
                if (displayNameChangedDelegate != null)
                {
                    displayNameChangedDelegate();
                }
            }
            else
            {
                GHDebug.LogError("Display name change failed: " + response.ErrorCode + " " + response.ErrorMessage);
            }
            if (onResponse != null)
            {
                onResponse(response);
            }
        });
    }

    /// <summary>
    /// Makes the account: the server registers the player and answers the player's code, which
    /// becomes the support code; the shop list is then fetched, as the load does for a registered
    /// player. A refusal leaves the player unregistered.
    /// </summary>
    public void Register()
    {
        ServerAPI.RegisterPlayer(delegate(ServerResponse response)
        {
            if (!response.IsSuccess)
            {
                GHDebug.LogError("Registration failed: " + response.ErrorCode + " " + response.ErrorMessage);
                Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
                return;
            }
            supportCode = response.GetString("player_code", supportCode);
            IsPlayerRegistered = true;
            syncedToServer = true;
            SaveModel.Instance.Save();
            Singleton<ShopModel>.instance.Refresh();
        });
    }

    /// <summary>
    /// Opens the account panel; its confirm button makes the account. A forced one (the game asking
    /// rather than the player) has no close button, so the player answers it with its own buttons.
    /// </summary>
    public void ShowAccountPanel(bool forced)
    {
        PromptAccountPanelScript panel = Singleton<PanelModel>.instance.CreatePromptAccountPanel();
        panel.yesButtonDelegate += delegate { Register(); };
        if (forced)
        {
            panel.closeButton.gameObject.SetActive(false);
        }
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

    public void SyncToServer(Dictionary<string, object> data)
    {
        if (IsPlayerRegistered)
        {
            syncedToServer = true;
        }
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
    }
}
