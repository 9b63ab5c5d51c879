// Stands in for Xamarin.Essentials' Preferences: key/value settings kept in preferences.json
// in FileSystem.AppDataDirectory, read on first use and written on every change.
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private const string FileName = "preferences.json";
        private static readonly object Gate = new object();
        private static JsonObject _values;

        private static void Remove(string key)
        {
            lock (Gate)
            {
                if (Load().Remove(key)) Save();
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, n => n.GetValue<string>());

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, n => n.GetValue<bool>());

        public static int Get(string key, int defaultValue) => Read(key, defaultValue, n => n.GetValue<int>());

        public static DateTime Get(string key, DateTime defaultValue) =>
            Read(key, defaultValue, n => DateTime.ParseExact(n.GetValue<string>(), "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));

        public static void Set(string key, string value)
        {
            // As on the phone, setting null removes the key.
            if (value == null)
                Remove(key);
            else
                Write(key, value);
        }

        public static void Set(string key, bool value) => Write(key, value);

        public static void Set(string key, int value) => Write(key, value);

        public static void Set(string key, DateTime value) => Write(key, value.ToString("o", CultureInfo.InvariantCulture));

        /// <summary>Forgets the values read so far, so the next use reads the (new) data folder afresh.</summary>
        internal static void ResetCache()
        {
            lock (Gate) _values = null;
        }

        private static T Read<T>(string key, T defaultValue, Func<JsonNode, T> convert)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (Gate)
            {
                if (!Load().TryGetPropertyValue(key, out var node) || node == null) return defaultValue;
                try
                {
                    return convert(node);
                }
                catch (Exception e) when (e is InvalidOperationException || e is FormatException)
                {
                    // A value stored as another type reads as the default.
                    return defaultValue;
                }
            }
        }

        private static void Write<T>(string key, T value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            // Held as JSON text, the way a value read back from the file is, so both read alike.
            var node = JsonValue.Create(JsonSerializer.SerializeToElement(value));
            lock (Gate)
            {
                Load()[key] = node;
                Save();
            }
        }

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, FileName);

        private static JsonObject Load()
        {
            if (_values != null) return _values;
            _values = new JsonObject();
            var path = FilePath;
            if (File.Exists(path))
            {
                try
                {
                    if (JsonNode.Parse(File.ReadAllText(path)) is JsonObject stored) _values = stored;
                }
                catch (JsonException)
                {
                    // A damaged file starts the settings afresh, as a cleared store would.
                }
            }
            return _values;
        }

        private static void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, _values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, path, true);
        }
    }
}
