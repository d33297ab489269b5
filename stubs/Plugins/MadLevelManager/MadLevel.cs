// Stand-in for Mad Level Manager (MadLevel, MadLevelProfile, IMadLevelProfileBackend): the level
// configuration the engine's asset would hold is set by the host; loading goes through the engine's
// SceneManager; the profile keeps completed/locked flags and saves them through the configured backend.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MadLevelManager
{
    public interface IMadLevelProfileBackend
    {
        void Start();
        string LoadProfile(string profileName);
        void SaveProfile(string profileName, string value);
        void Flush();
        bool CanWorkInEditMode();
    }

    public static class MadLevel
    {
        static readonly List<string> _levels = new List<string>(), _scenes = new List<string>();
        static List<string> _arguments;
        static string _current;
        internal static Type BackendType;

        /// <summary>Arguments of the level loaded last (from the configuration, when it gives them).</summary>
        public static string arguments;

        /// <summary>Host: the configuration (levels in order, the scene each loads, optional arguments per level, the profile backend type).</summary>
        public static void HostConfigure(IList<string> levelNames, IList<string> sceneNames, Type profileBackendType, IList<string> levelArguments = null)
        {
            if (levelNames.Count != sceneNames.Count || (levelArguments != null && levelArguments.Count != levelNames.Count))
                throw new ArgumentException("level, scene and argument lists differ in length");
            HostReset();
            _levels.AddRange(levelNames);
            _scenes.AddRange(sceneNames);
            _arguments = levelArguments == null ? null : new List<string>(levelArguments);
            BackendType = profileBackendType;
        }

        /// <summary>Host: forgets the configuration, the current level, the arguments and the loaded profile.</summary>
        public static void HostReset()
        {
            _levels.Clear();
            _scenes.Clear();
            _arguments = null;
            _current = null;
            arguments = null;
            BackendType = null;
            MadLevelProfile.Forget();
        }

        internal static IList<string> LevelNames { get { return _levels; } }

        /// <summary>The level whose scene is loaded: the one loaded by name, else the first configured with the active scene.</summary>
        public static string currentLevelName
        {
            get
            {
                string scene = Application.loadedLevelName;
                int i = _current == null ? -1 : _levels.IndexOf(_current);
                if (i >= 0 && _scenes[i] == scene) return _current;
                i = _scenes.IndexOf(scene);
                return i < 0 ? null : _levels[i];
            }
        }

        // The engine loads at the end of the frame, so the new scene runs from the next frame on.
        public static void LoadLevelByName(string levelName)
        {
            int i = levelName == null ? -1 : _levels.IndexOf(levelName);
            if (i < 0)
            {
                Debug.LogError("MadLevel: no level named '" + levelName + "'");
                return;
            }
            _current = levelName;
            if (_arguments != null) arguments = _arguments[i] ?? "";
            SceneManager.LoadScene(_scenes[i]);
        }

        public static void LoadLevelByNameAsync(string levelName) { LoadLevelByName(levelName); }

        public static string GetNextLevelNameTo(string levelName)
        {
            int i = levelName == null ? -1 : _levels.IndexOf(levelName);
            return i >= 0 && i + 1 < _levels.Count ? _levels[i + 1] : null;
        }
    }

    public static class MadLevelProfile
    {
        const string ProfileName = "_default";
        const int Completed = 1, Locked = 2;
        static List<string> _names;
        static Dictionary<string, int> _flags;
        static IMadLevelProfileBackend _backend;

        internal static void Forget() { _names = null; _flags = null; _backend = null; }

        // Loaded on first use through a new instance of the configured backend.
        static void Load()
        {
            if (_flags != null) return;
            _names = new List<string>();
            _flags = new Dictionary<string, int>();
            if (MadLevel.BackendType == null) return;
            _backend = (IMadLevelProfileBackend)Activator.CreateInstance(MadLevel.BackendType);
            _backend.Start();
            string data = _backend.LoadProfile(ProfileName) ?? "";
            foreach (string line in data.Split('\n'))
            {
                int eq = line.LastIndexOf('=');
                int flags;
                if (eq > 0 && int.TryParse(line.Substring(eq + 1), out flags)) Put(line.Substring(0, eq), flags);
            }
        }

        static void Put(string name, int flags)
        {
            if (!_flags.ContainsKey(name)) _names.Add(name);
            _flags[name] = flags;
        }

        static void Set(string levelName, int bit, bool on)
        {
            Load();
            int flags;
            // A level the profile doesn't hold yet starts locked, unless it is being marked completed.
            if (!_flags.TryGetValue(levelName, out flags)) flags = (bit == Completed && on) ? 0 : Locked;
            Put(levelName, on ? flags | bit : flags & ~bit);
            if (_backend == null) return;
            var sb = new StringBuilder();
            foreach (string name in _names) sb.Append(name).Append('=').Append(_flags[name]).Append('\n');
            _backend.SaveProfile(ProfileName, sb.ToString());
            _backend.Flush();
        }

        /// <summary>The configured level names, then every other name the profile holds.</summary>
        public static string[] GetLevelNames()
        {
            Load();
            var names = new List<string>(MadLevel.LevelNames);
            foreach (string name in _names) if (!names.Contains(name)) names.Add(name);
            return names.ToArray();
        }

        public static void SetCompleted(string levelName, bool completed) { Set(levelName, Completed, completed); }
        public static void SetLocked(string levelName, bool locked) { Set(levelName, Locked, locked); }

        /// <summary>A level the profile does not hold yet is locked.</summary>
        public static bool IsLocked(string levelName)
        {
            Load();
            int flags;
            return !_flags.TryGetValue(levelName, out flags) || (flags & Locked) != 0;
        }
    }
}
