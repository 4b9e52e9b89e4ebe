// Stand-in for Unity's PlayerPrefs (kept in a JSON file at PlayerPrefs.path, which survives a restart)
// and JsonUtility.FromJson (public and [SerializeField] fields; a JSON null gives the field's default).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Prefs sit in one string dictionary, read from the file at path on first use and written only
    /// by Save; FromJson builds objects by reflection, field by field.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.json";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        // forgets what was read, so the next read comes from the file at path
        public static void Reload() => values = null;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(Values));
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)Read(JsonDocument.Parse(json).RootElement, typeof(T));

        static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return e.GetString();
            }
            if (type == typeof(int))
            {
                return e.GetInt32();
            }
            if (type == typeof(float))
            {
                return e.GetSingle();
            }
            if (type == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (type.IsArray)
            {
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                {
                    items.Add(Read(item, type.GetElementType()));
                }
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            // A List<T> field ends up empty here, unlike Unity's JsonUtility, which fills lists.
            var obj = Activator.CreateInstance(type, true);
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && e.TryGetProperty(f.Name, out var v))
                {
                    f.SetValue(obj, Read(v, f.FieldType));
                }
            }
            return obj;
        }
    }
}
