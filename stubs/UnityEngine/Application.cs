// Stand-in for UnityEngine's Application and Screen (Unity engine): an Android phone with a 1080 x 1920 portrait
// screen. The package name is the device's own (not the game's). OpenURL is recorded in Engine.OpenedURLs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.headless.device"; } }
        public static string bundleIdentifier { get { return identifier; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate = -1;

        public static void OpenURL(string url) { Engine.OpenedURLs.Add(url); Console.Error.WriteLine("[OpenURL] " + url); }
        public static void Quit() { Engine.Quit(); }
        internal static void Reset() { targetFrameRate = -1; }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout = -2;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        internal static void Reset() { sleepTimeout = -2; orientation = ScreenOrientation.Portrait; }
    }
}
