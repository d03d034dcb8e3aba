// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath and written by Save().
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string storePath;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>The store of the current persistentDataPath, read from its file the first time.</summary>
        static Store Current
        {
            get
            {
                var path = FilePath;
                if (store == null || storePath != path)
                {
                    storePath = path;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        public static void SetInt(string key, int value) { Remove(key); Current.Ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); Current.Floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); Current.Strings[key] = value; }

        public static int GetInt(string key, int defaultValue) { return Current.Ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue) { return Current.Floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Current.Strings.TryGetValue(key, out var v) ? v : defaultValue; }

        public static bool HasKey(string key)
        {
            var s = Current;
            return s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key) || s.Strings.ContainsKey(key);
        }

        /// <summary>
        /// Values reach the file only through this call; Unity also writes its preferences to disk
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Current));
        }

        static void Remove(string key)
        {
            var s = Current;
            s.Ints.Remove(key);
            s.Floats.Remove(key);
            s.Strings.Remove(key);
        }
    }
}
