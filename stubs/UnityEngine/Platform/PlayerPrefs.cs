// Stand-in for UnityEngine.PlayerPrefs (Unity engine): ints, floats and strings kept in the JSON file
// PlayerPrefs.json in Application.persistentDataPath. It is read when first needed (again when the folder changes)
// and written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds one in-memory map of the file in persistentDataPath, loaded by Values; every set,
    /// delete and clear rewrites the whole file, unlike Unity, which writes preferences to disk
    /// only on Save or on quitting.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, object> values;
        static string folder;

        /// <summary>
        /// Not part of Unity's class: drops the cached map, so the next access reads the file
        /// again.
        /// </summary>
        internal static void Reset()
        {
            values = null;
            folder = null;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                var current = Application.persistentDataPath;
                if (values == null || folder != current)
                {
                    folder = current;
                    values = new Dictionary<string, object>();
                    var path = Path.Combine(folder, FileName);
                    if (File.Exists(path))
                        foreach (var pair in JObject.Parse(File.ReadAllText(path)))
                        {
                            var v = (JValue)pair.Value;
                            if (v.Type == JTokenType.Integer) values[pair.Key] = (int)v;
                            else if (v.Type == JTokenType.Float) values[pair.Key] = (float)v;
                            else values[pair.Key] = (string)v;
                        }
                }
                return values;
            }
        }

        static void Write()
        {
            var json = new JObject();
            foreach (var pair in values) json[pair.Key] = new JValue(pair.Value);
            // Floats are written with a decimal point (1.0), and infinities and NaN as symbols, so they come back as floats.
            var text = JsonConvert.SerializeObject(json, Formatting.Indented, new JsonSerializerSettings { FloatFormatHandling = FloatFormatHandling.Symbol });
            File.WriteAllText(Path.Combine(folder, FileName), text);
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Write();
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static void SetFloat(string key, float value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        // A key holding another type reads as the default.
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Write();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }
    }
}
