/*
 * Wraps a native Android plugin object and Unity's current activity to read device details
 * (advertising ID, Android ID, battery, package name, logcat), schedule or cancel local
 * notifications and show native dialogs. Most getters return a fallback off Android; the
 * notification methods do not check the platform.
 */
using UnityEngine;

public class GHPlugin
{
    /// <summary>
    /// Created once by the static constructor; stays null on every other platform.
    /// </summary>
    static AndroidJavaObject _plugin;

    static GHPlugin()
    {
        // _plugin is always null when the static constructor runs, so this returns on every
        // non-Android platform and only Android reaches init.
        if (Application.platform != RuntimePlatform.Android && _plugin == null) return;
        
        using (var plugin = new AndroidJavaClass("com.evtazo.ghplugin20.GHPlugin"))
        {
            _plugin = plugin.CallStatic<AndroidJavaObject>("init");
        }
    }

    public static float GetBatteryPercentage()
    {
        return GetAndroidBatteryPercentage();
    }

    public static string GetAdvertisingID()
    {
        string adID = "no_ad_id";

        // The earlier default is overwritten here; it comes back only when this call yields null
        // (any non-Android platform) or an empty string.
        adID = GetAndroidAdvertisingID();

        if (string.IsNullOrEmpty(adID))
        {
            adID = "no_ad_id";
        }
        return adID;
    }

    public static string GetBundleIdentifier()
    {
        string bundleIdentifier = "Editor";
        // Off Android this gets GameModel.bundleIdentifier, so "Editor" is never returned; only a
        // null or empty result becomes "no_bundle_id".
        bundleIdentifier = GetAndroidBundleIdentifier();
        if (string.IsNullOrEmpty(bundleIdentifier)) bundleIdentifier = "no_bundle_id";
        return bundleIdentifier;
    }

    public static string GetLogs(int lines)
    {
        return GetLogcat(lines);
    }

    public static string GetAndroidID()
    {
        if (Application.platform != RuntimePlatform.Android) return null;
        return _plugin.CallStatic<string>("GetAndroidID");
    }

    public static string GetAndroidAdvertisingID()
    {
        if (Application.platform != RuntimePlatform.Android) return null;

        // The application context is looked up again on every call and passed to the Java side.
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        var appContext = activity.Call<AndroidJavaObject>("getApplicationContext");

        return _plugin.CallStatic<string>("GetAndroidAdvertisingID", appContext);
    }

    public static float GetAndroidBatteryPercentage()
    {
        if (Application.platform != RuntimePlatform.Android) return 1f;
        
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        var appContext = activity.Call<AndroidJavaObject>("getApplicationContext");

        return _plugin.CallStatic<float>("GetBatteryPercentage", appContext);
    }

    /// <summary>
    /// Needs _plugin, which exists only on Android, so callers must check the platform; the Java
    /// call takes title, message, wait seconds, id, not this method's parameter order.
    /// </summary>
    public static void ScheduleLocalAndroidNotification(int iWaitSeconds, string iTitle, string iMessage, int iNotificationId)
    {
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        var appContext = activity.Call<AndroidJavaObject>("getApplicationContext");

        _plugin.CallStatic("ShowLocalNotification", appContext, iTitle, iMessage, iWaitSeconds, iNotificationId);
    }

    public static void CancelLocalAndroidNotification(int iNotificationId)
    {
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        var appContext = activity.Call<AndroidJavaObject>("getApplicationContext");

        _plugin.CallStatic("CancelLocalNotification", appContext, iNotificationId);
    }

    public static void CancelAllLocalAndroidNotification()
    {
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        var appContext = activity.Call<AndroidJavaObject>("getApplicationContext");

        _plugin.CallStatic("CancelAllLocalNotifications", appContext);
    }

    public static string GetAndroidBundleIdentifier()
    {
        if (Application.platform != RuntimePlatform.Android) return GameModel.bundleIdentifier;
        
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        var appContext = activity.Call<AndroidJavaObject>("getApplicationContext");

        // Reads the package name straight from the Android Context; the plugin object is not used
        // here.
        return appContext.Call<string>("getPackageName");
    }

    public static void ShowNativeDialog(string title, string message, string buttonText, bool shouldCloseApp)
    {
        if (Application.platform != RuntimePlatform.Android) return;
        _plugin.CallStatic("ShowNativeDialog", title, message, buttonText, shouldCloseApp);
    }

    public static string GetLogcat(int lines)
    {
        // lines is passed unchanged to the Java GetLogcatLog call; off Android the result is null.
        if (Application.platform != RuntimePlatform.Android) return null;
        return _plugin.CallStatic<string>("GetLogcatLog", lines);
    }
}
