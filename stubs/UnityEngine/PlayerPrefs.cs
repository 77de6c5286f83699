// Stand-in for UnityEngine's PlayerPrefs (Unity engine): typed values kept in playerprefs.json in the data folder
// (Engine.Reset's dataPath); written by Save and when the application quits.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath { get { return Path.Combine(Engine.DataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }

        static string Get(string key, char kind) { return values.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(2) : null; }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { values[key] = "s:" + value; }
        public static void SetInt(string key, int value) { values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
    }
}
