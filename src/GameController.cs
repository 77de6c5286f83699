/*
 * Boots and supervises the game session from a single scene object. On Start it runs the load
 * through the loading controller and restores the save, optionally replacing it with an imported
 * server save. It then fires its load delegates in a fixed order so other systems can initialise.
 * It also saves on pause and quit, schedules retention and mana local notifications when the app
 * goes to the background, fits the main and HUD camera sizes to the screen shape, and forwards
 * resume-after-inactivity time to listeners unless a prestige is running.
 */
using Assets.Scripts.Common.Extensions;
using System;
using UnityEngine;
using System.Collections.Generic;
using EvtaZo;
using EvtaZo.Debug;
using EvtaZo.Common;
using EvtaZo.DevConsole;
using EvtaZo.Shared;
using KingdomTapTapTitans.Fonts;
using KingdomTapTapTitans.Stages;
using KingdomTapTapTitans.StoreKit;
using KingdomTapTapTitans.AssetBundles;
using KingdomTapTapTitans.Common;
using KingdomTapTapTitans.LocalNotifications;
using KingdomTapTapTitans.Leaguestuff;
using KingdomTapTapTitans.Heros;
using KingdomTapTapTitans.Boxes;
using KingdomTapTapTitans.Deals;
using KingdomTapTapTitans.Equipment;
using KingdomTapTapTitans.Relics;
using KingdomTapTapTitans.Prestige;
using KingdomTapTapTitans.Corruption;
using UnityEngine.SceneManagement;

public class GameController : Singleton<GameController> {

    #region Delegates

    /// <summary>
    /// Raised right after the save file is read and before gameLoaded is set, so handlers still see
    /// isGameLoaded as false.
    /// </summary>
    public Action SaveFileLoadedDelegate;
    public Action BonusModelLoadedDelegate;
    public Action GameLoadedDelegate;
    public Action GameResetDelegate;
    /// <summary>
    /// Receives the inactive time that InactiveElapsedTimeHandler forwards when the app resumes.
    /// </summary>
    public Action<float> GameResumeDelegate;
    #endregion

    #region Variables

    // non-editable
    private bool gameLoaded = false;
    public static bool isNewGame { get; private set; }
    public static bool isGameLoaded { get { return Instance.gameLoaded; } }
    /// <summary>
    /// When set before LoadGame, it replaces the global save: the file is removed, the save is
    /// loaded, this dictionary is applied on top and then cleared, so it is applied only once.
    /// </summary>
    public static Dictionary<string, object> importSaveDict;
    AlertPanelScript quitAlertPanelScript;
    #endregion

    #region Monobehaviour Methods

    /// <summary>
    /// A sleepTimeout of -1 is Unity's never-sleep value. CreateGameIntro is hooked here, before
    /// Start calls LoadGame, so it is already on GameLoadedDelegate when loading finishes.
    /// </summary>
    void Awake() {
        TouchScreenKeyboard.hideInput = false;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = -1;
        ResizeCameras();

        tk2dUIItem.GHModified();
        tk2dUITweenItem.GHModified();

        GHTime.Instance.InactiveElapsedTime += InactiveElapsedTimeHandler;
        GameLoadedDelegate += CreateGameIntro;
    }

    void Start() {
        LoadGame();
    }

    void OnDestroy() {
        GHTime.Instance.InactiveElapsedTime -= InactiveElapsedTimeHandler;
    }

    void Update() {
        // The stored panel reference stops repeated Escape presses from stacking confirmation
        // panels while it is non-null.
        if (Input.GetKeyDown(KeyCode.Escape) && quitAlertPanelScript == null) {
            quitAlertPanelScript = PanelModel.Instance.CreateConfirmationPanel("QUIT", "SAVE_AND_EXIT_GAME", (panelScript) => {
                Application.Quit();
            });
        }
    }

    void OnApplicationQuit() {

        // Skipped before the load finishes, as on pause. Collects pending stage rewards first so
        // they are included in the save that follows.
        if (isGameLoaded) {
            StageLogicController.CollectAll();
            SaveModel.Instance.Save();
        }
    }

    /// <summary>
    /// On pause the game saves and, if the player enabled notifications, schedules them. Both steps
    /// wait until the load has finished.
    /// </summary>
    void OnApplicationPause(bool iPause) {
        if (iPause) {
            if (isGameLoaded) {
                SaveModel.Instance.Save();
                if (OptionsController.Instance.optionNotification) {
                    SetLocalNotifications();
                }
            }

        } else {
            // On resume, pending notifications are cleared because the player is back. A device
            // held in landscape forces the screen back to portrait.
            LocalNotificationController.Instance.ClearAllLocalNotifications();

            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
                Screen.orientation = ScreenOrientation.Portrait;
            }
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Resets the loaded flag and runs the whole restore inside the loading controller's callback.
    /// The order matters: the import wipe must come before LoadMethod, the import must come after
    /// it, and gameLoaded is set between the bonus and game-loaded delegates.
    /// </summary>
    public void LoadGame() {
        gameLoaded = false;

        LoadingController.Instance.StartLoad(() => {
            if (importSaveDict != null) {
                SaveModel.RemoveSaveFile(typeof(ISavableGlobal));
            }

            // The return value of LoadMethod decides isNewGame, which drives the intro and the
            // version log below.
            isNewGame = SaveModel.Instance.LoadMethod();

            if (importSaveDict != null) {
                ServerSave.LoadServerSave(importSaveDict);
                importSaveDict = null;
            }

            if (SaveFileLoadedDelegate != null)
                SaveFileLoadedDelegate();

            if (BonusModelLoadedDelegate != null)
                BonusModelLoadedDelegate();

            gameLoaded = true;

            if (GameLoadedDelegate != null)
                GameLoadedDelegate();

            ServerVarsModel.Instance.CheckStartMessage();

            if (isNewGame) {
                AnalyticsModel.Instance.LogCurrentVersion();
            }
        });
    }

    /// <summary>
    /// Runs as a GameLoadedDelegate handler. The intro is shown only for a new game outside test
    /// mode.
    /// </summary>
    private void CreateGameIntro() {
        if (isNewGame && GameModel.isTestMode == false) {
            Instantiate(Resources.Load("Prefabs/GameIntro"));
        }
    }


    /// <summary>
    /// Saves before the reset delegates run, then reloads through the loading scene, where a fresh
    /// load cycle starts.
    /// </summary>
    public void RestartGame() {
        SaveModel.Instance.Save();

        if (GameResetDelegate != null)
            GameResetDelegate();

        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
    }

    /// <summary>
    /// Clears existing notifications first, so each trip to the background schedules a fresh set at
    /// 2, 7 and 10 days.
    /// </summary>
    private void SetLocalNotifications() {
        LocalNotificationController.Instance.ClearAllLocalNotifications();
        // With unlocked helpers, each delay simulates idle progress over that many days. If it
        // yields gold, the amount in short form goes into the body; otherwise a plain retention
        // notice is scheduled. Without helpers, all three notices are plain.
        if (HelperModel.Instance.GetUnlockedHelpers().Count > 0) {

            string title = GameModel.deviceType == DeviceType.ios ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_ANDROID");
            string body = GameModel.deviceType == DeviceType.ios ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_BODY_ANDROID");
            //2,7,10
            Dictionary<string, object> inactiveGameplayDict = InactiveGameplayModel.Instance.CalculateStageAdvance(LocalNotificationController.Instance.GetSecondsOfDays(2));
            if ((double)inactiveGameplayDict["goldAccumulated"] > 0) {
                LocalNotificationController.Instance.SetLocalNotification(LocalNotificationController.Instance.GetSecondsOfDays(2), title, GHTool.Format(body,GHTool.ShowDoubleInShortString((double)inactiveGameplayDict["goldAccumulated"], true)), LocalNotificationController.LocalNotificationType.Retention1);
            } else {
                LocalNotificationController.Instance.SetRetentionNotification(2, LocalNotificationController.LocalNotificationType.Retention1);
            }

            inactiveGameplayDict = InactiveGameplayModel.Instance.CalculateStageAdvance(LocalNotificationController.Instance.GetSecondsOfDays(7));
            if ((double)inactiveGameplayDict["goldAccumulated"] > 0) {
                LocalNotificationController.Instance.SetLocalNotification(LocalNotificationController.Instance.GetSecondsOfDays(7), title, GHTool.Format(body, GHTool.ShowDoubleInShortString((double)inactiveGameplayDict["goldAccumulated"], true)), LocalNotificationController.LocalNotificationType.Retention2);
            } else {
                LocalNotificationController.Instance.SetRetentionNotification(7, LocalNotificationController.LocalNotificationType.Retention2);
            }

            inactiveGameplayDict = InactiveGameplayModel.Instance.CalculateStageAdvance(LocalNotificationController.Instance.GetSecondsOfDays(10));
            if ((double)inactiveGameplayDict["goldAccumulated"] > 0) {
                LocalNotificationController.Instance.SetLocalNotification(LocalNotificationController.Instance.GetSecondsOfDays(10), title, GHTool.Format(body, GHTool.ShowDoubleInShortString((double)inactiveGameplayDict["goldAccumulated"], true)), LocalNotificationController.LocalNotificationType.Retention3);
            } else {
                LocalNotificationController.Instance.SetRetentionNotification(10, LocalNotificationController.LocalNotificationType.Retention3);
            }
        } else {
            LocalNotificationController.Instance.SetRetentionNotification(2, LocalNotificationController.LocalNotificationType.Retention1);
            LocalNotificationController.Instance.SetRetentionNotification(7, LocalNotificationController.LocalNotificationType.Retention2);
            LocalNotificationController.Instance.SetRetentionNotification(10, LocalNotificationController.LocalNotificationType.Retention3);
        }

        if (PlayerModel.Instance.currentManaRegen > 0) {
            // This is the time left to a full mana pool. For example, cap 100, mana 40 and regen
            // 0.05 give 1200, which passes the 600 threshold, gains 300 to reach 1500 and is
            // rounded up as the notification delay. Shorter waits get no notification.
            float duration = (PlayerModel.Instance.currentManaCap - PlayerModel.Instance.currentMana)/PlayerModel.Instance.currentManaRegen;
            if (duration >= 10 * 60) {
                duration += 300;
                string title = GameModel.deviceType == DeviceType.ios ? LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_TITLE_ANDROID");
                string body = GameModel.deviceType == DeviceType.ios ? LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_MANA_REGEN_BODY_ANDROID");
               
                LocalNotificationController.Instance.SetLocalNotification(Mathf.CeilToInt(duration), title, body, LocalNotificationController.LocalNotificationType.General1);
            }
        }
    }

    /// <summary>
    /// Turns off saving so that no later save can persist state after a critical exception.
    /// </summary>
    public void HandleCriticalExceptionFound() {
        SaveModel.AllowSaving(false);
    }

    /// <summary>
    /// In portrait, the half-height is 5.4 times the height/width ratio, which keeps the visible
    /// width at 10.8 units. For example, 1080x1920 gives 10.8 * 1.778 * 0.5 = 9.6. Otherwise the
    /// half-height is fixed at 5.4, so 10.8 units of height are shown. The HUD camera is matched
    /// when it exists.
    /// </summary>
    public static void ResizeCameras() {
        float orthosize = 1;
        if (Camera.main.pixelHeight > Camera.main.pixelWidth) {
            orthosize = ((10.8f * ((float)Camera.main.pixelHeight / (float)Camera.main.pixelWidth))) * 0.5f;
        }
        else {
            orthosize = 5.4f;
        }

        Camera.main.orthographicSize = orthosize;

        if (HUD.Instance != null) {
            HUD.Instance.HUDCamera.orthographicSize = orthosize;
        }
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Resume time is not broadcast while a prestige is in progress.
    /// </summary>
    private void InactiveElapsedTimeHandler(float timeElapsed) {
        if (PrestigeModel.Instance.isPrestiging) {
            return;
        }

        if (GameResumeDelegate != null)
            GameResumeDelegate(timeElapsed);
    }


    #endregion

}
