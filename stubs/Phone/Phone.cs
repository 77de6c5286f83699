// Stand-in for the phone (an Android device) as the game's Java plug-in and the Unity activity answer it through
// AndroidDevice: the plug-in object that init gives, the current activity and its application context, the
// device's own package name (never the game's: the game's identifier check stays in force), a stable android id
// kept in a file in the data folder, an advertising id derived from it, the battery level, local notifications
// scheduled and cancelled (kept in ScheduledNotifications and printed to standard error) and native dialogs
// (kept in Dialogs and printed; the dialog calls back nothing). Any other call gets a plain default (null, 0,
// false); AndroidDevice.Calls records every call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Phone
{
    public const string PackageName = "com.headless.device";
    public class Notification { public int Id, WaitSeconds; public string Title, Text; public float At; }
    public class Dialog { public string Title, Message, Button; public bool ClosesApp; }

    public static readonly List<Notification> ScheduledNotifications = new List<Notification>();
    public static readonly List<Dialog> Dialogs = new List<Dialog>();
    public static float BatteryLevel = 1f;

    public static void Install()
    {
        ScheduledNotifications.Clear(); Dialogs.Clear(); AndroidDevice.Calls.Clear(); BatteryLevel = 1f;
        AndroidDevice.Handler = Answer;
    }

    // The android id: 16 hex digits made from the data folder's path on first use, then read from its file.
    public static string AndroidId
    {
        get
        {
            string file = Path.Combine(Engine.DataPath, "android_id");
            if (!File.Exists(file)) File.WriteAllText(file, Hex(Path.GetFullPath(Engine.DataPath)).Substring(0, 16));
            return File.ReadAllText(file).Trim();
        }
    }
    public static string AdvertisingId { get { return new Guid(Convert.FromHexString(Hex("ad:" + AndroidId))).ToString(); } }
    static string Hex(string s) { return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant(); }

    static object Answer(string cls, string method, object[] args)
    {
        switch (method)
        {
            case "init": return new AndroidJavaObject(cls);
            case "currentActivity": return new AndroidJavaObject("android.app.Activity");
            case "getApplicationContext": return new AndroidJavaObject("android.content.Context");
            case "getPackageName": return PackageName;
            case "GetAndroidID": return AndroidId;
            case "GetAndroidAdvertisingID": return AdvertisingId;
            case "GetBatteryPercentage": return BatteryLevel;
            case "ShowLocalNotification":
                var n = new Notification { Title = (string)args[1], Text = (string)args[2], WaitSeconds = (int)args[3], Id = (int)args[4] };
                n.At = Time.realtimeSinceStartup + n.WaitSeconds;
                ScheduledNotifications.RemoveAll(x => x.Id == n.Id);
                ScheduledNotifications.Add(n);
                Console.Error.WriteLine("[Phone] notification " + n.Id + " in " + n.WaitSeconds + " s: " + n.Title + " / " + n.Text);
                return null;
            case "CancelLocalNotification":
                ScheduledNotifications.RemoveAll(x => x.Id == (int)args[1]);
                Console.Error.WriteLine("[Phone] notification " + args[1] + " cancelled");
                return null;
            case "CancelAllLocalNotifications":
                ScheduledNotifications.Clear();
                Console.Error.WriteLine("[Phone] all notifications cancelled");
                return null;
            case "ShowNativeDialog":
                var d = new Dialog { Title = (string)args[0], Message = (string)args[1], Button = (string)args[2], ClosesApp = (bool)args[3] };
                Dialogs.Add(d);
                Console.Error.WriteLine("[Phone] dialog \"" + d.Title + "\": " + d.Message + " [" + d.Button + "]");
                return null;
        }
        return null;
    }
}
