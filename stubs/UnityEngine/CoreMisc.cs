// Stand-in for the engine: Application, scenes, resources, PlayerPrefs, Debug and Screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public static int loadedLevel => SceneManager.active;
        public static string loadedLevelName => SceneManager.active >= 0 ? SceneManager.builds[SceneManager.active].Key : "";
    }

    public static class Screen
    {
        public static int width { get; } = 750;
        public static int height { get; } = 1334;
    }

    public static class Debug
    {
        /// <summary>Host hook: (type, message) for every log line; type is Log, Warning, Error or Exception.</summary>
        public static event Action<string, string> HostLogged;

        static void Write(string type, string message)
        {
            Console.Out.WriteLine("[" + type + "] " + message);
            HostLogged?.Invoke(type, message);
        }
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message, Object context = null) => Write("Log", Text(message));
        public static void LogWarning(object message, Object context = null) => Write("Warning", Text(message));
        public static void LogError(object message, Object context = null) => Write("Error", Text(message));
        public static void LogException(Exception exception, Object context = null) => Write("Exception", exception.ToString());
    }

    /// <summary>Kept in a JSON file (key -> "i:" or "s:" prefixed value), loaded lazily.</summary>
    public static class PlayerPrefs
    {
        static string path = "playerprefs.json";
        static Dictionary<string, string> data;

        public static string FilePath { get => path; set { path = value; data = null; } }

        static Dictionary<string, string> D => data ??= File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
            : new Dictionary<string, string>();

        static string Get(string key, string kind) => D.TryGetValue(key, out var s) && s.StartsWith(kind) ? s.Substring(2) : null;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void SetInt(string key, int value) => D[key] = "i:" + value.ToString(Inv);
        public static int GetInt(string key, int defaultValue = 0) { var s = Get(key, "i:"); return s == null ? defaultValue : int.Parse(s, Inv); }
        public static void SetString(string key, string value) => D[key] = "s:" + value;
        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;
        public static void DeleteKey(string key) => D.Remove(key);

        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(D));
        }

        // Like quitting: what is in memory is written, and read back lazily next time.
        internal static void InternalUnload() { if (data != null) Save(); data = null; }
    }

    public static class Resources
    {
        // No assets here: the loaded objects, inactive ones too.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.HostAll<T>().ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly List<KeyValuePair<string, Action>> builds = new List<KeyValuePair<string, Action>>();
        internal static int active = -1, pending = -1;

        /// <summary>Host: appends a scene (or replaces one of the same name) to the build list.</summary>
        public static void AddToBuildList(string name, Action build)
        {
            int i = builds.FindIndex(b => b.Key == name);
            var entry = new KeyValuePair<string, Action>(name, build);
            if (i >= 0) builds[i] = entry; else builds.Add(entry);
        }

        /// <summary>The load happens at the end of the current frame .</summary>
        public static void LoadScene(string sceneName)
        {
            int i = builds.FindIndex(b => b.Key == sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            else pending = i;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= builds.Count) Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
            else pending = sceneBuildIndex;
        }
    }
}
