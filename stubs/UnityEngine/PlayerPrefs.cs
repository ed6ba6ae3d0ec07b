// Stand-in for UnityEngine.PlayerPrefs: ints and strings kept in memory and written to a JSON file on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static string _filePath =
            Environment.GetEnvironmentVariable("FARM_PREFS") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Farm", "prefs.json");
        private static Store _store;

        /// <summary>The file read on first use and written by Save. Setting it drops what is in memory.</summary>
        public static string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                _store = null;
            }
        }

        private static Store Data => _store ??= File.Exists(_filePath)
            ? JsonSerializer.Deserialize<Store>(File.ReadAllText(_filePath)) ?? new Store()
            : new Store();

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            Data.ints[key] = value;
        }

        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            Data.strings[key] = value;
        }

        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void Save()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            Directory.CreateDirectory(folder);
            File.WriteAllText(_filePath, JsonSerializer.Serialize(Data));
        }

        /// <summary>Forgets what is in memory; the next read loads the file again.</summary>
        internal static void Reset() => _store = null;
    }
}
