/*
 * Holds global build constants and the list of startup message ids the player dismissed, and keeps
 * both in the global save. On load it records the saved app version, checks the production flag
 * written into the save and logs analytics if the version changed. Half a second later it may
 * compare the saved version with a server wipe version and wipe the save if the saved one is
 * older.
 */
using System;
using System.Collections.Generic;
using EvtaZo;
using UnityEngine;

using EvtaZo.Debug;
using EvtaZo.Common;
using EvtaZo.Shared;
using System.Linq;
using KingdomTapTapTitans.Relics;
using KingdomTapTapTitans.Prestige;
using KingdomTapTapTitans.AssetBundles;

public class GameModel : Singleton<GameModel>, ISavable<ISavableGlobal>, ISavableGlobal {
    #region constants
    static public string gameName = "Tap Titans 2";
    static public string bundleIdentifier = "com.example.taptitans2";

    /// <summary>
    /// Turns the dotted version into an integer by weighting each part by a power of ten, then adds
    /// 16. For example, "1.0.5" gives 100 + 0 + 5 + 16 = 121.
    /// </summary>
    static public int bundleVersion {
        get {
            string[] components = appVersion.Split('.');
            int bundleVersion = 0;
            for (int i = 0; i < components.Length; i++) {
                int exponent = (int)Mathf.Pow(10, (components.Length - i - 1));
                bundleVersion += int.Parse(components[i]) * exponent;
            }

            bundleVersion += 16;

            return bundleVersion;
        }
    }
    static public string appVersion = "1.0.5";
    static public string savedAppVersion = string.Empty;
    static public double majorAppVersion {
        get {
            return GHTool.GetMajorAppVersion(appVersion);
        }
    }

    static public bool isBetaBuild = false;

    static public string installedVersion = string.Empty;
    static public bool loadFromTestSave = false;
    static public bool isTestMode = false;
    public static bool isAmazonAppStore=false;
    static private bool saveFileIsProduction = false;

    // deviceType
    static public DeviceType deviceType = DeviceType.android;
    #endregion

    #region vars

    List<string> ignoredStartUpMessageIds;
    #endregion

    #region methods

    /// <summary>
    /// Duplicate ids are ignored. The list is assigned only by LoadFromSaveDict.
    /// </summary>
    public void AddIgnoredStartupMessage(string id) {
        if (!this.ignoredStartUpMessageIds.Contains(id)) {
            this.ignoredStartUpMessageIds.Add(id);
        }
    }

    /// <summary>
    /// Before any load the list is null, which is read as not ignored.
    /// </summary>
    public bool StartupMessageIgnored(string id) {
        if (this.ignoredStartUpMessageIds == null) {
            return false;
        }
        return this.ignoredStartUpMessageIds.Contains(id);
    }

    #endregion
    #region ISavable implementation

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict) {
        saveDict.Add("ignoredMessageIds", ignoredStartUpMessageIds);
        saveDict.Add("savedAppVersion", appVersion);
        // The flag is set to true only when no global save has been written yet. Later saves write
        // back whatever value was loaded.
        if (SaveModel.Instance.GetSaveCount(typeof(ISavableGlobal)) <= 0) {
            saveFileIsProduction = true;
            saveDict.Add("production", saveFileIsProduction);
        }
        else {
            saveDict.Add("production", saveFileIsProduction);
        }
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict) {
        ignoredStartUpMessageIds = saveDict.GetValueOrEmpty<List<string>>("ignoredMessageIds");
        savedAppVersion = GHTool.GetStringFromDict("savedAppVersion", saveDict);
        if (saveDict.ContainsKey("production")) {
            saveFileIsProduction = saveDict.GetValueOrDefault("production", false);
            // A save that has the flag but reads false triggers an unrecoverable error panel.
            // Saves without the key skip this check.
            if (!saveFileIsProduction) {
                PanelModel.Instance.CreateUnrecoverableErrorPanel("Error", "Your save file may be corrupted. Please contact support@studio.example with the following information:\n\nGAME: " + GameModel.gameName + "\nERROR CODE: 12\nNAME: " + (saveFileIsProduction == true ? " production" : " staging") + "\nSUPPORT: " + AccountModel.Instance.supportCode);
            }
        }
        if (savedAppVersion != appVersion) {
            AnalyticsModel.Instance.LogCurrentVersion();
        }
        // Invoke looks the method up by name, so renaming CheckBetaWipeSoon silently stops the
        // check.
        Invoke("CheckBetaWipeSoon", 0.5f);
    }
    private void CheckBetaWipeSoon() {
        if (ServerVarsModel.needToWipeBeta) {
            CheckIfNeedToWipeSaveFiles(savedAppVersion, ServerVarsModel.wipeVersion);
        }
    }
    /// <summary>
    /// Saved versions shorter than two characters are skipped, and a parse failure is swallowed,
    /// which leaves the save intact. Only a saved version strictly older than the server one, such
    /// as 1.0.4 against 1.0.5, wipes the save and restarts.
    /// </summary>
    private void CheckIfNeedToWipeSaveFiles(string savedVersionString, string serverVersionString) {
        if (savedVersionString == null || savedVersionString.Length < 2) {
            return;
        }

        try {
            Version serverVersion = new Version(serverVersionString);
            Version savedVersion = new Version(savedVersionString);

            int compareVersions = savedVersion.CompareTo(serverVersion);
            if (compareVersions == -1) {
                Debug.LogError("Wiping beta save file! client version:" + savedVersion + ", server:" + serverVersionString);
                SaveModel.WipeAndRestart();
            }
        }
        catch (Exception) {

        }
    }

    #endregion
}
