// Stand-in for Xamarin.Essentials.Preferences: Android's shared preferences, kept in the device's
// data folder as preferences.json, read when first needed and written on every Set.
using System;
using System.Collections.Generic;
using System.IO;
using Android.StandIn;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object locker = new object();
        static readonly Dictionary<string, Dictionary<string, object>> files = new Dictionary<string, Dictionary<string, object>>();
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        /// <summary>
        /// Only string, bool, int and double overloads exist here, with no sharedName variants,
        /// where the real Preferences also takes long, float and DateTime.
        /// </summary>
        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue);
        public static double Get(string key, double defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, bool value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value);
        public static void Set(string key, double value) => Write(key, value);

        public static void Remove(string key) => Write(key, null);

        static T Read<T>(string key, T defaultValue)
        {
            lock (locker)
            {
                if (!Load(out _).TryGetValue(key, out var value))
                    return defaultValue;
                // As on Android, a key read as another type than it was stored with is an error.
                return value is T t ? t : throw new InvalidCastException($"Preference '{key}' holds a {value.GetType().Name}, not a {typeof(T).Name}.");
            }
        }

        static void Write(string key, object value)
        {
            lock (locker)
            {
                var values = Load(out var path);
                if (value == null) values.Remove(key);
                else values[key] = value;
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        static Dictionary<string, object> Load(out string path)
        {
            path = Path.Combine(DeviceState.DataDirectory, "preferences.json");
            if (files.TryGetValue(path, out var values))
                return values;
            values = new Dictionary<string, object>();
            if (File.Exists(path))
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path), settings))
                    if (pair.Value != null)
                        values[pair.Key] = pair.Value is long l ? (int)l : pair.Value;
            return files[path] = values;
        }
    }
}
