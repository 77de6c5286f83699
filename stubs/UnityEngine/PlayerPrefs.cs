// Stand-in for UnityEngine's PlayerPrefs (Unity engine): typed values kept in playerprefs.json in the data folder
// (Engine.Reset's dataPath); written by Save and when the application quits.
using System.Collections.Generic;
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
        public static void SetString(string key, string value) { values[key] = "s:" + value; }
    }
}
