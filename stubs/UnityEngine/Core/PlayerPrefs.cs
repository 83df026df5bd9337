// Stand-in for Unity's UnityEngine.PlayerPrefs: ints, floats and strings kept in a JSON file in
// Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        private static string loadedPath;
        private static Dictionary<string, JValue> values = new Dictionary<string, JValue>();

        private static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        /// <summary>Reads the file again whenever persistentDataPath points elsewhere.</summary>
        private static Dictionary<string, JValue> Values
        {
            get
            {
                var path = FilePath;
                if (path == loadedPath) return values;
                loadedPath = path;
                values = new Dictionary<string, JValue>();
                if (File.Exists(path))
                {
                    var json = JObject.Parse(File.ReadAllText(path));
                    foreach (var property in json.Properties()) values[property.Name] = (JValue)property.Value;
                }
                return values;
            }
        }

        /// <summary>A new start of the player reads the file again.</summary>
        internal static void Reload() => loadedPath = null;

        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue((double)value));
        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
            => Values.TryGetValue(key, out var v) && v.Type == JTokenType.Float ? (float)v.Value<double>() : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            var json = new JObject();
            foreach (var pair in Values) json[pair.Key] = pair.Value;
            File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
        }

        /// <summary>
        /// Every set writes the file at once here. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        private static void Set(string key, JValue value)
        {
            Values[key] = value;
            Save();
        }
    }
}
