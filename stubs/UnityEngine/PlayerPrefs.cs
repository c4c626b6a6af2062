// Stand-in for Unity's PlayerPrefs: key/value settings kept in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Reload()
        {
            values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                : new Dictionary<string, object>();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => values[key] = (long)value;
        public static void SetFloat(string key, float value) => values[key] = (double)value;
        public static void SetString(string key, string value) => values[key] = value;
    }
}
