/*
 * Keeps game time for the app: a server clock offset, a highest-seen UTC time that moving the
 * device clock back cannot lower, active play seconds and time spent in the background. Foreground
 * events and the first game load raise that highest time, broadcast how long the app was away and
 * sync with the server; background events record when it left. Values are saved locally and partly
 * to the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GHTime : Singleton<GHTime>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    public Action<DateTime> ServerTimeSyncedDelegate;
    public Action<float> InactiveElapsedTime;
    
    public static float time { get { return Time.time; } }
    public static float deltaTime { get { return Time.deltaTime; } }

    // Unscaled Time
    public static float realtimeSinceStartup
    {
        // After loading this is 0; Update raises maxDateTime only when UtcNow passes it, so moving
        // the clock back pauses this value instead of lowering it.
        get { return (float)(maxDateTime - startDateTime).TotalSeconds; }
    }

    // Time Connected to Server
    static TimeSpan serverOffset = TimeSpan.Zero;
    static DateTime lastSyncedTime = DateTime.MinValue;
    static DateTime lastSyncAttempt = DateTime.MinValue;
    static DateTime maxDateTime = DateTime.MinValue;
    static DateTime startDateTime = DateTime.MinValue;
    static DateTime lastInactiveTime = DateTime.MinValue;
    static DateTime gameInstallDate = DateTime.MinValue;
    public static DateTime currentTime { get { return DateTime.Now + serverOffset; } }
    public static DateTime currentTimeUTC { get { return DateTime.UtcNow + serverOffset; } }
    public static bool isTimeSyncedToServer { get { return lastSyncedTime != DateTime.MinValue; } }
    /// <summary>
    /// Before any sync lastSyncedTime is DateTime.MinValue, so this span is very large.
    /// </summary>
    public static TimeSpan timeSinceLastSync { get { return DateTime.UtcNow - lastSyncedTime; } }
    public static double totalActiveGameTime { get; private set; }
    public static double totalInactiveGameTime { get { return totalGameTime - totalActiveGameTime; } }
    public static double totalGameTime { get { return (currentTimeUTC - gameInstallDate).TotalSeconds; } }

    void Awake ()
    {
    	// Requires the GameController singleton to exist when this component awakes.
    	Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
    }
    
    void OnDestroy ()
    {
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
    }

    void OnApplicationPause(bool paused)
    {
        // Pause events before the game has loaded are ignored; GameLoadedHandler runs the first
        // foreground step instead.
        if (GameController.isGameLoaded)
        {
            if (!paused)
            {
                OnEnterForegroundAction();
            }
            else
            {
                OnEnterBackgroundAction();
            }
        }
    }

    void Update()
    {
        // Time.deltaTime is scaled by Time.timeScale, so slowed or paused game time adds less to
        // active time.
        totalActiveGameTime += deltaTime;
        UpdateMaxDateTime();
    }
    
    void GameLoadedHandler ()
    {
        OnEnterForegroundAction();
    }

    void OnEnterForegroundAction()
    {
        // maxDateTime is raised first so the broadcast gap runs up to now.
        UpdateMaxDateTime();
        BroadcastInactiveElapsedTime();
        SyncServerTime();
    }

    void OnEnterBackgroundAction()
    {
        UpdateMaxDateTime();
        lastInactiveTime = maxDateTime;
    }

    void UpdateMaxDateTime()
    {
        if (DateTime.UtcNow > maxDateTime) maxDateTime = DateTime.UtcNow;
    }

    public void IAPResetMaxDateTime()
    {
        UpdateMaxDateTime();
    }

    /// <summary>
    /// How far the device clock is behind the highest time seen: max 12:00 and now 11:30 gives 30
    /// minutes; a clock at or past the max gives zero.
    /// </summary>
    public static TimeSpan GetPenaltyTime()
    {
        TimeSpan penaltyTime = maxDateTime - DateTime.UtcNow;
        
        if (penaltyTime < TimeSpan.Zero)
        {
            penaltyTime = TimeSpan.Zero;
        }
        
        return penaltyTime;
    }

    void BroadcastInactiveElapsedTime()
    {
        // Left at 10:00 and resumed at 10:05 gives 300 seconds. Moving the clock back does not
        // shorten it, since UpdateMaxDateTime never lowers maxDateTime; a negative gap becomes 0.
        var inactiveElapsedTime = (float)(maxDateTime - lastInactiveTime).TotalSeconds;
        if (inactiveElapsedTime < 0) inactiveElapsedTime = 0f;
        if (InactiveElapsedTime != null) InactiveElapsedTime(inactiveElapsedTime);
    }

    public void SyncServerTime(bool forceSync = false, Action<DateTime> successAction = null, Action failAction = null)
    {
        // Syncs when forced or when at least minutesToSyncServerTime have passed since the last
        // sync; with lastSyncedTime at MinValue the first call qualifies.
        if (forceSync || System.Math.Abs((lastSyncedTime - DateTime.UtcNow).TotalMinutes) >= ServerVarsModel.minutesToSyncServerTime)
        {
            DateTime syncStartTime = DateTime.UtcNow;
            ServerAPI.ServerTime((ServerResponse response) =>
                {
                    if (response.IsSuccess && response.ContainsKey("server_time"))
                    {
                        DateTime serverTime = response.GetValueOrDefault("server_time", DateTime.MinValue);
                        TimeSpan timeDiff = DateTime.UtcNow - syncStartTime;
                        // A round trip of secondsToRejectTimeSync or more is treated as a failure
                        // and leaves the offset unchanged.
                        if (System.Math.Abs(timeDiff.TotalSeconds) >= ServerVarsModel.secondsToRejectTimeSync)
                        {
                            if (failAction != null) failAction();
                            return;
                        }

                        // Check if time off limit
                        if (System.Math.Abs((DateTime.UtcNow - serverTime).TotalDays) > ServerVarsModel.maxDateOffset)
                        {
                            var alertPanel = Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "TIME_OFF_MESSAGE");
                            alertPanel.MakePanelNotClosable();
                            if (failAction != null) failAction();
                            return;
                        }

                        // Set max date
                        if ((maxDateTime - serverTime).TotalDays > ServerVarsModel.inactiveGoldMinSyncDays)
                        {
                            // A highest time more than inactiveGoldMinSyncDays past server time is
                            // pulled back to server time plus that many days, so a clock set
                            // forward earlier counts for at most that margin.
                            maxDateTime = serverTime.AddDays(ServerVarsModel.inactiveGoldMinSyncDays);
                        }
                        // The offset is server minus local time plus half the round trip: server
                        // 12:00:00, local 11:59:00 at reply and a 2 s trip give 60 + 1 = 61 s.
                        serverOffset = (serverTime - DateTime.UtcNow).Add(TimeSpan.FromMilliseconds(timeDiff.TotalMilliseconds / 2f));
                        lastSyncedTime = DateTime.UtcNow;

                        if (ServerTimeSyncedDelegate != null) ServerTimeSyncedDelegate(serverTime);
                        if (successAction != null) successAction(serverTime);
                    }
                    else
                    {
                        if (failAction != null) failAction();
                    }
                });
        }
    }

    void RetrySyncTime()
    {
        if ((DateTime.UtcNow - lastSyncAttempt).TotalSeconds >  60)
        {
            lastSyncAttempt = DateTime.UtcNow;
            Invoke("SyncServerTime", 1f);
        }
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        saveDict["serverOffset"] = serverOffset;
        saveDict["totalActiveGameTime"] = totalActiveGameTime;
        saveDict["maxDateTime"] = maxDateTime;
        saveDict["lastInactiveTime"] = maxDateTime;
        saveDict["lastSyncedTime"] = lastSyncedTime;
        saveDict["gameInstallDate"] = gameInstallDate;
    }

    public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict)
    {
        serverOffset = saveDict.GetValueOrDefault("serverOffset", TimeSpan.Zero);
        totalActiveGameTime = saveDict.GetValueOrDefault("totalActiveGameTime", 0d);
        // Missing entries default to the current time, so a first run starts with no inactive gap.
        maxDateTime = saveDict.GetValueOrDefault("maxDateTime", DateTime.UtcNow);
        lastInactiveTime = saveDict.GetValueOrDefault("lastInactiveTime", maxDateTime);
        lastSyncedTime = saveDict.GetValueOrDefault("lastSyncedTime", DateTime.MinValue);
        gameInstallDate = saveDict.GetValueOrDefault("gameInstallDate", DateTime.UtcNow);

        startDateTime = DateTime.UtcNow;
        // The session starts at the later of now and the saved highest time, and both fields end
        // equal, so realtimeSinceStartup begins at 0; a saved 12:00 with the clock at 11:00 makes
        // both 12:00.
        if (maxDateTime > startDateTime)
        {
            startDateTime = maxDateTime;
        }
        else
        {
            maxDateTime = startDateTime;
        }
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        // Only the install date and active play seconds go to the server; LoadFromServer reads
        // them back, passing the current values as defaults.
        saveDict["installDate"] = gameInstallDate;
        saveDict["gameTime"] = totalActiveGameTime;
    }

    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        gameInstallDate = GHTool.GetValueOrDefault("installDate", saveDict, gameInstallDate);
        totalActiveGameTime = GHTool.GetValueOrDefault("gameTime", saveDict, totalActiveGameTime);
    }

    public void SyncToServer(Dictionary<string, object> saveDict)
    {
    }
}
