// The engine's host part: starts the game at the level select, runs frames, feeds the player's
// input and prints what the player would see. Usable from the console program and from tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using MadLevelManager;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using midafen.braneria.ClimberGame;

namespace Example
{
    /// <summary>
    /// Holds one play session and routes each text command to a handler. The static _current points
    /// at the game that last started or ran a command, and the log hook writes into that game's
    /// buffer. Each handler reads or changes engine state, advances frames through EngineLoop as
    /// needed, and returns one answer line. Start must come first, because it resets statics and
    /// loads the build list that the other commands rely on.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// This is the fixed step every frame advances by. A wait converts seconds to frames with
        /// it: 0.5 s / (1/60) gives 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>
        /// The order is fixed: index 0 is the level select, 1 is the loading scene, then "Game001"
        /// to "Game010" from Range(1, 10) formatted as "000". Start relies on this order: Skip(2)
        /// registers only the game levels, and LoadScene(0) opens the level select.
        /// </summary>
        public static readonly string[] LevelNames =
            new[] { Scenes.LevelSelect, Scenes.Loading }.Concat(Enumerable.Range(1, 10).Select(i => "Game" + i.ToString("000"))).ToArray();

        /// <summary>
        /// Set by Start and again by every Execute. When tests keep several Game objects, log lines
        /// therefore go to the one that is running a command.
        /// </summary>
        static Game _current;
        /// <summary>
        /// Collects one command's log lines, then its answer. Execute clears it at the start of
        /// each command.
        /// </summary>
        readonly StringBuilder _out = new StringBuilder();
        /// <summary>
        /// Becomes true only after a DebugPanel call whose trigger and code checks both passed.
        /// Option refuses to run until then, and nothing in this class sets it back to false.
        /// </summary>
        bool _debugOpen;

        /// <summary>The answer line(s) of the last command, without the log lines.</summary>
        public string LastAnswer { get; private set; } = "";

        /// <summary>
        /// A static constructor runs once per process, so the log handler is subscribed once rather
        /// than once per game. Each entry is written as "[Type] message\n". The null-conditional
        /// drops any message logged while no game is current.
        /// </summary>
        static Game()
        {
            Debug.HostLogged += (type, message) => _current?._out.Append('[').Append(type).Append("] ").Append(message).Append('\n');
        }

        /// <summary>Resets the engine and the scripts' static state (as a fresh process would have it),
        /// configures the build list and the levels, loads the level select and runs its first frames.</summary>
        public static Game Start(string prefsPath = null)
        {
            // This must run before anything else. It puts script statics and the engine loop back
            // to their first-run values, so a second Start in the same process begins like a fresh
            // one.
            StaticState.Reset();
            // Passing false means the climber and hold layers are not ignored, so the two layers
            // collide at the start of every game.
            Physics.IgnoreLayerCollision(Scenes.LayerClimber, Scenes.LayerHolds, false);
            // Drops analytics events recorded by an earlier game in this process.
            Analytics.HostEvents.Clear();
            // An explicit path wins. Otherwise the prefs file is climber-prefs.json in the current
            // directory.
            PlayerPrefs.FilePath = prefsPath ?? Path.Combine(Directory.GetCurrentDirectory(), "climber-prefs.json");
            // _current is set before any scene builds, so log lines written while the level select
            // loads go to this game.
            var g = _current = new Game();
            // A new Scenes per Start means the shared mixers, clips and panel configs are made
            // once per game and are not reused across games.
            var scenes = new Scenes();
            // Registration order gives the build indices: level select 0, loading 1, then the game
            // levels. All ten game levels use the same BuildGame layout.
            SceneManager.AddToBuildList(Scenes.LevelSelect, scenes.BuildLevelSelect);
            SceneManager.AddToBuildList(Scenes.Loading, scenes.BuildLoading);
            foreach (var name in LevelNames.Skip(2)) SceneManager.AddToBuildList(name, scenes.BuildGame);
            // LevelNames is passed for both of the first two parameters, with ACTkBackend as the
            // backend type.
            MadLevel.HostConfigure(LevelNames, LevelNames, typeof(ACTkBackend));
            // Build index 0 is the level select. Two frames then run so its objects have started
            // before the first command.
            SceneManager.LoadScene(0);
            g.Frames(2);
            return g;
        }

        /// <summary>
        /// A count of zero or less runs no frames. Each frame advances the engine by FrameTime.
        /// </summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) EngineLoop.RunFrame(FrameTime);
        }

        /// <summary>Runs one command; returns what it printed (log lines, then the answer).</summary>
        public string Execute(string commandLine)
        {
            // Makes the static log hook write into this game's buffer for the length of the
            // command.
            _current = this;
            _out.Clear();
            string answer;
            // A null command becomes "", which reaches Run's default branch as unknown command ''.
            // Any exception becomes "error: " plus its message, but frames already run are not
            // undone. LastAnswer keeps only the answer, never the log lines.
            try { answer = Run((commandLine ?? "").Trim()); }
            catch (Exception e) { answer = "error: " + e.Message; }
            LastAnswer = answer;
            _out.Append(answer);
            return _out.ToString();
        }

        string Run(string line)
        {
            // Splits at the first space. The command word is matched case-sensitively, and the
            // rest is trimmed into arg: "level Game003 Hard" gives cmd "level" and arg "Game003
            // Hard". A line without a space gives an empty arg.
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "level": return Level(arg);
                case "wait":
                    // Parsing uses the invariant culture, so "0.5" is read the same on every
                    // machine. Negative or unparsable values are rejected.
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0) return "error: wait SECONDS";
                    // Seconds are rounded to whole frames, with at least one frame. "wait 0.5"
                    // runs 30 frames, and both "wait 0" and "wait 0.001" (0.06, which rounds to 0)
                    // run 1.
                    Frames(Math.Max(1, (int)Math.Round(s / FrameTime)));
                    // Reports the engine's elapsed time and the scene now loaded, so a caller can
                    // see whether a scene change happened during the wait.
                    return "t=" + Fmt(Time.realtimeSinceStartup) + "s, scene " + Application.loadedLevelName;
                case "tap": return Tap(arg);
                case "key":
                    // Key names are matched ignoring case. Enum.TryParse also accepts a numeric
                    // string.
                    if (!Enum.TryParse(arg, true, out KeyCode key)) return "error: unknown key " + arg;
                    // The key is pressed and one frame runs so that scripts polling input in
                    // Update see it.
                    Input.HostKeyDown(key);
                    Frames(1);
                    return "key " + key;
                case "orient":
                    // The orientation is set without running a frame. Scripts see it on the next
                    // frame, which a later command runs.
                    if (!Enum.TryParse(arg, true, out DeviceOrientation o)) return "error: unknown orientation " + arg;
                    Input.deviceOrientation = o;
                    return "orientation " + o;
                case "show": return Show(arg);
                case "debug": return DebugPanel(arg);
                case "option": return Option(arg);
                default: return "error: unknown command '" + cmd + "' (level, wait, tap, key, orient, show, debug, option)";
            }
        }

        /// <summary>
        /// Loads a level by exact name and passes the remaining words to MadLevel.arguments, or
        /// null when there are none. Setting null clears arguments left over from an earlier level.
        /// "level Game003 Hard" loads Game003 with arguments "Hard".
        /// </summary>
        string Level(string arg)
        {
            var parts = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // An empty arg or a name outside LevelNames is refused before anything loads.
            if (parts.Length == 0 || !LevelNames.Contains(parts[0])) return "error: no level '" + arg + "'";
            MadLevel.arguments = parts.Length > 1 ? parts[1] : null;
            MadLevel.LoadLevelByName(parts[0]);
            // One frame runs so the load is processed before the answer reads the loaded level
            // name.
            Frames(1);
            return "loaded " + Application.loadedLevelName;
        }

        // ---- input ----
        // A name, or a path "Parent/Child" from a named object down its children.
        static GameObject FindObject(string name, bool activeOnly)
        {
            // Only a slash after the first character counts as a path. A leading slash falls
            // through to the plain-name lookup below.
            int slash = name.IndexOf('/');
            if (slash > 0)
            {
                // The first segment is resolved recursively, and the rest goes to transform.Find
                // under it. "UI/HUD" finds the object named "UI", then its child "HUD". With
                // activeOnly set, an inactive child returns null.
                var parent = FindObject(name.Substring(0, slash), activeOnly);
                var t = parent == null ? null : parent.transform.Find(name.Substring(slash + 1));
                return t == null || (activeOnly && !t.gameObject.activeInHierarchy) ? null : t.gameObject;
            }
            // Accepts the exact name or the "(Clone)" name that instantiated copies carry.
            var names = new[] { name, name + "(Clone)" };
            var all = UnityEngine.Object.HostAll<GameObject>().Where(x => names.Contains(x.name)).ToList();
            // An active match always wins. An inactive one is returned only when the caller allows
            // inactive objects, which Show does and Tap does not.
            return all.FirstOrDefault(x => x.activeInHierarchy) ?? (activeOnly ? null : all.FirstOrDefault());
        }

        string Tap(string name)
        {
            // Only active objects can be tapped. An inactive button is reported as missing rather
            // than tapped.
            var g = FindObject(name, true);
            if (g == null) return "error: no active object '" + name + "'";
            var cam = Camera.main;
            // UI objects, or any object when there is no main camera, use their position as screen
            // coordinates. Other objects are projected from world space into screen space.
            Vector3 pos = g.transform is RectTransform || cam == null ? g.transform.position : cam.WorldToScreenPoint(g.transform.position);
            // The tap is sent in two ways: as a raw input point for scripts that read touches, and
            // as a click event on the object itself. A single frame then lets both be handled.
            Input.HostTap(new Vector3(pos.x, pos.y, 0f));
            EventSystem.HostClick(g);
            Frames(1);
            return "tapped " + g.name + " at (" + Fmt(pos.x) + ", " + Fmt(pos.y) + ")";
        }

        // ---- the debug panel ----
        string DebugPanel(string code)
        {
            // Every digit anywhere in the code is taken on its own. "1234" and "1 2 3 4" both give
            // [1,2,3,4], and a minus sign attaches to the digit after it.
            var digits = System.Text.RegularExpressions.Regex.Matches(code, "-?[0-9]").Select(m => int.Parse(m.Value)).ToList();
            // The trigger check comes before the code check, so a right code is still refused
            // while the trigger is off.
            if (!SRDebug.Instance.IsTriggerEnabled) return "debug panel: trigger is off";
            // The digits must match the entry code exactly, in the same order and with the same
            // count.
            if (!digits.SequenceEqual(SRDebug.Instance.Settings.EntryCode)) return "debug panel: wrong code";
            _debugOpen = true;
            // The listing covers SROptions' own public members only. It shows parameterless void
            // methods that are not property accessors (IsSpecialName) and not OnPropertyChanged,
            // followed by every property with its current value.
            var t = typeof(SROptions);
            var names = t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.GetParameters().Length == 0 && !m.IsSpecialName && m.ReturnType == typeof(void) && m.Name != "OnPropertyChanged").Select(m => m.Name)
                .Concat(t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(p => p.Name + "=" + Fmt(p.GetValue(SROptions.Current))));
            return "debug panel open: " + string.Join(", ", names);
        }

        string Option(string arg)
        {
            // Option works only after a successful DebugPanel call on this game.
            if (!_debugOpen) return "error: the debug panel is not open";
            var parts = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "error: option NAME [VALUE]";
            var t = typeof(SROptions);
            // Only a parameterless method is looked up. If a method and a property share a name,
            // the method runs and the property is ignored.
            var m = t.GetMethod(parts[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            var p = t.GetProperty(parts[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (m != null && m.ReturnType == typeof(void))
            {
                // The method is invoked without catching exceptions. Any exception it throws
                // reaches Execute and becomes the error answer.
                m.Invoke(SROptions.Current, null);
                return "ran " + m.Name;
            }
            if (p == null) return "error: unknown option '" + parts[0] + "'";
            // Without a value the property is only read and reported. With a value it is set
            // first, then read back.
            if (parts.Length > 1)
            {
                // For bool properties, "1", "on" and "true" (case-insensitive) give true and any
                // other text gives false. Other types go through Convert.ChangeType with the
                // invariant culture, so "0.5" becomes a float. Text that cannot convert throws,
                // and Execute reports it.
                object v = p.PropertyType == typeof(bool) ? (object)(parts[1] == "1" || parts[1].Equals("on", StringComparison.OrdinalIgnoreCase) || parts[1].Equals("true", StringComparison.OrdinalIgnoreCase))
                    : Convert.ChangeType(parts[1], p.PropertyType, CultureInfo.InvariantCulture);
                // A setter's exception arrives wrapped in TargetInvocationException. Its inner
                // exception is logged, and the answer still shows the value actually stored.
                try { p.SetValue(SROptions.Current, v); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            return p.Name + " = " + Fmt(p.GetValue(SROptions.Current));
        }

        // ---- show: what the player would see, read without side effects ----
        string Show(string name)
        {
            // Lookup precedence runs: scene object (active or not), then audio mixer, then the
            // static Time, Input or Screen classes, then "Progress". Each later branch checks g ==
            // null, so a scene object wins whenever one has the name.
            var mixer = UnityEngine.Object.HostAll<AudioMixer>().LastOrDefault(x => x.name == name);
            var g = FindObject(name, false);
            if (g == null && mixer != null)
            {
                var sb0 = new StringBuilder(mixer.name + ": snapshot " + Fmt(mixer.currentSnapshot));
                // Lists only the parameters the mixer reports through GetFloat.
                foreach (var p in new[] { "MasterVolume", "MusicVolume", "SFXVolume" })
                    if (mixer.GetFloat(p, out float v)) sb0.Append(", " + p + "=" + Fmt(v));
                return sb0.ToString();
            }
            var statics = new[] { typeof(Time), typeof(Input), typeof(Screen) }.FirstOrDefault(t => t.Name == name);
            if (g == null && statics != null)
                return name + ": " + string.Join(", ", statics.GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => p.Name + "=" + Fmt(p.GetValue(null))));
            if (g == null && name == "Progress")
                return "Progress: " + string.Join(", ", MadLevelProfile.GetLevelNames().Where(n => n.StartsWith("Level"))
                    .Select(n => n + (MadLevelProfile.IsLocked(n) ? " locked" : " unlocked"))) + "; completed count " + ClimberUtils.MadLevelCompletedGameCount();
            if (g == null) return "error: no object '" + name + "'";
            var sb = new StringBuilder();
            // Gives three states: active in the hierarchy; active itself but hidden by an inactive
            // parent; or inactive itself.
            sb.Append(g.name).Append(g.activeInHierarchy ? ": active" : g.activeSelf ? ": inactive (parent inactive)" : ": inactive")
              .Append(", tag ").Append(g.tag).Append(", position ").Append(Fmt(g.transform.position));
            // Rotation is printed only when it is not the identity, which keeps most lines short.
            if (g.transform.rotation != Quaternion.identity) sb.Append(", rotation ").Append(Fmt(g.transform.rotation));
            foreach (var c in g.GetComponents<Component>())
            {
                // Skipping Transform also skips RectTransform, a subclass of it. Position is
                // already on the header line.
                if (c is Transform) continue;
                sb.Append("\n  ").Append(c.GetType().Name).Append(": ").Append(string.Join(", ", Members(c)));
            }
            // Lists direct children only, marking those whose own active flag is off.
            var kids = g.transform.Cast<Transform>().Select(t => t.name + (t.gameObject.activeSelf ? "" : " (inactive)")).ToList();
            if (kids.Count > 0) sb.Append("\n  children: ").Append(string.Join(", ", kids));
            return sb.ToString();
        }

        /// <summary>
        /// Members declared on these engine base types are left out, so a component line shows the
        /// script's own members and those of its script base classes.
        /// </summary>
        static readonly HashSet<Type> BaseTypes = new HashSet<Type> { typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(UnityEngine.EventSystems.UIBehaviour) };

        /// <summary>
        /// Yields its values lazily. It starts with enabled for behaviours and alpha for canvas
        /// renderers, then public fields and readable properties. A property is left out if it is
        /// indexed, declared on a base type, named enabled (already printed), or judged unsafe by
        /// SafeGetter. A getter that throws skips its property.
        /// </summary>
        static IEnumerable<string> Members(Component c)
        {
            if (c is Behaviour b) yield return "enabled=" + b.enabled;
            if (c is CanvasRenderer cr) yield return "alpha=" + Fmt(cr.GetAlpha());
            var t = c.GetType();
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (!BaseTypes.Contains(f.DeclaringType)) yield return f.Name + "=" + Fmt(f.GetValue(c));
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var get = p.GetGetMethod();
                if (get == null || p.GetIndexParameters().Length > 0 || BaseTypes.Contains(p.DeclaringType) || p.Name == "enabled" || !SafeGetter.IsSafe(get)) continue;
                string v;
                try { v = Fmt(p.GetValue(c)); }
                catch (TargetInvocationException) { continue; }
                yield return p.Name + "=" + v;
            }
        }

        /// <summary>
        /// Numbers always print with "." as the decimal separator, so output reads the same in
        /// every locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>
        /// Prints up to three decimals with trailing zeros dropped: 1.23456 gives "1.235", 2 gives
        /// "2", 0.0004 gives "0".
        /// </summary>
        static string Fmt(float f) => f.ToString("0.###", Inv);

        /// <summary>
        /// Cases are tried in order, so the more specific ones must stay first. AudioMixer comes
        /// before UnityEngine.Object so a mixer also shows its snapshot. string comes before
        /// IEnumerable so text is quoted rather than shown as "[items]". Color and the vectors come
        /// before IFormattable to keep their own format.
        /// </summary>
        public static string Fmt(object v)
        {
            switch (v)
            {
                case null: return "null";
                case AudioMixer m: return m == null ? "null" : m.name + " (snapshot " + Fmt(m.currentSnapshot) + ")";
                case UnityEngine.Object o: return o == null ? "null" : o.name;
                case string s: return "\"" + s + "\"";
                case float f: return Fmt(f);
                case double d: return d.ToString("0.###", Inv);
                case Vector3 a: return "(" + Fmt(a.x) + ", " + Fmt(a.y) + ", " + Fmt(a.z) + ")";
                case Vector2 a: return "(" + Fmt(a.x) + ", " + Fmt(a.y) + ")";
                case Bounds b: return "center " + Fmt(b.center) + " size " + Fmt(b.size);
                case Quaternion q: return "euler" + Fmt(q.eulerAngles);
                case UnityEngine.UI.ColorBlock cb: return "normal " + Fmt(cb.normalColor);
                case Color c: return "RGBA(" + Fmt(c.r) + ", " + Fmt(c.g) + ", " + Fmt(c.b) + ", " + Fmt(c.a) + ")";
                // Obscured values are cast to their plain value before formatting.
                case ObscuredInt i: return ((int)i).ToString(Inv);
                case ObscuredFloat f: return Fmt((float)f);
                case AttachingEffector e: return e.bodyPart == null ? "effector" : e.bodyPart.name;
                case AudioMixerSnapshot[] snaps:
                    // The current snapshot is read from the mixer of the first non-null snapshot.
                    // An array with no snapshot linked to a mixer prints only its count.
                    var mixer = snaps.Select(x => x == null ? null : x.audioMixer).FirstOrDefault(x => x != null);
                    return snaps.Length + " snapshots" + (mixer == null ? "" : ", current " + Fmt(mixer.currentSnapshot));
                // Collections print their count only. Other enumerables cannot be counted without
                // enumerating them, so they print "[items]".
                case ICollection col: return "[" + col.Count + " items]";
                case IEnumerable _: return "[items]";
                case Enum _: case bool _: case int _: case long _: return v.ToString();
                case IFormattable fm: return fm.ToString(null, Inv);
                // Anything not matched above prints as its type name.
                default: return v.GetType().Name;
            }
        }
    }

    /// <summary>A property getter is read only when it writes no field of an object, creates no engine
    /// or script object and calls nothing that does (scripts' own methods are checked in turn).</summary>
    static class SafeGetter
    {
        /// <summary>
        /// Caches one verdict per method. Before a method is scanned it is entered as true, so a
        /// call that leads back into a method already being scanned counts as safe and the
        /// recursion ends.
        /// </summary>
        static readonly Dictionary<MethodBase, bool> Known = new Dictionary<MethodBase, bool>();
        /// <summary>
        /// Maps each opcode's 16-bit value to its OpCode by reading every static field of OpCodes.
        /// Scan uses it to learn each instruction's operand size.
        /// </summary>
        static readonly Dictionary<short, System.Reflection.Emit.OpCode> Ops = typeof(System.Reflection.Emit.OpCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (System.Reflection.Emit.OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
        /// <summary>
        /// Calls with any of these names count as changing state, whatever type declares them.
        /// </summary>
        static readonly HashSet<string> Changing = new HashSet<string> { "AddComponent", "Instantiate", "Destroy", "DestroyImmediate",
            "SetActive", "StartCoroutine", "StopCoroutine", "StopAllCoroutines", "SendMessage", "DontDestroyOnLoad", "Play", "Stop", "PlayOneShot" };

        public static bool IsSafe(MethodBase m, int depth = 0)
        {
            if (Known.TryGetValue(m, out bool ok)) return ok;
            Known[m] = true;
            // An exception during the scan, such as a token that cannot be resolved, marks the
            // method unsafe. The final verdict replaces the provisional true.
            try { ok = Scan(m, depth); } catch { ok = false; }
            return Known[m] = ok;
        }

        static bool Scan(MethodBase m, int depth)
        {
            // A method without a body, such as an abstract or extern one, has nothing to scan and
            // counts as safe.
            var body = m.GetMethodBody();
            if (body == null) return true;
            byte[] il = body.GetILAsByteArray();
            // The generic arguments of the type and of the method are passed so that tokens inside
            // generic code resolve.
            Type[] ta = m.DeclaringType.IsGenericType ? m.DeclaringType.GetGenericArguments() : null;
            Type[] ma = m.IsGenericMethod ? m.GetGenericArguments() : null;
            for (int i = 0; i < il.Length;)
            {
                // A 0xFE byte starts a two-byte opcode: bytes FE 01 give 0xFE01. Any other byte is
                // a one-byte opcode.
                short code = il[i++];
                if (code == 0xFE) code = unchecked((short)(0xFE00 | il[i++]));
                var op = Ops[code];
                int size;
                // Gives the operand length after the opcode: 0, 1, 2 or 8 bytes by operand type. A
                // switch takes a 4-byte count plus 4 bytes per target, so 3 targets take 16 bytes.
                // All remaining operand types, tokens included, take 4 bytes.
                switch (op.OperandType)
                {
                    case System.Reflection.Emit.OperandType.InlineNone: size = 0; break;
                    case System.Reflection.Emit.OperandType.ShortInlineBrTarget:
                    case System.Reflection.Emit.OperandType.ShortInlineI:
                    case System.Reflection.Emit.OperandType.ShortInlineVar: size = 1; break;
                    case System.Reflection.Emit.OperandType.InlineVar: size = 2; break;
                    case System.Reflection.Emit.OperandType.InlineI8:
                    case System.Reflection.Emit.OperandType.InlineR: size = 8; break;
                    case System.Reflection.Emit.OperandType.InlineSwitch: size = 4 + 4 * BitConverter.ToInt32(il, i); break;
                    default: size = 4; break;
                }
                // Any write to a static field makes the getter unsafe.
                if (op.Value == System.Reflection.Emit.OpCodes.Stsfld.Value) return false;
                // A field write counts only when the field belongs to a reference type. Writes
                // into struct fields, such as a local Vector3, are allowed. At this point i points
                // at the operand token.
                if (op.Value == System.Reflection.Emit.OpCodes.Stfld.Value && !m.Module.ResolveField(BitConverter.ToInt32(il, i), ta, ma).DeclaringType.IsValueType) return false;
                bool newobj = op.Value == System.Reflection.Emit.OpCodes.Newobj.Value;
                if (newobj || op.Value == System.Reflection.Emit.OpCodes.Call.Value || op.Value == System.Reflection.Emit.OpCodes.Callvirt.Value)
                {
                    var callee = m.Module.ResolveMethod(BitConverter.ToInt32(il, i), ta, ma);
                    var dt = callee.DeclaringType;
                    bool ours = dt.Assembly == typeof(HoldController).Assembly || dt.Assembly == typeof(MadLevel).Assembly;
                    // Creating any engine object, or any class from the script or level
                    // assemblies, is unsafe. Structs and other library objects such as a
                    // StringBuilder are allowed.
                    if (newobj) { if (typeof(UnityEngine.Object).IsAssignableFrom(dt) || (ours && !dt.IsValueType)) return false; }
                    else if (Changing.Contains(callee.Name) || (callee.Name.StartsWith("set_") && !dt.IsValueType)) return false;
                    else if (ours && (depth >= 4 || !IsSafe(callee, depth + 1))) return false;
                }
                // Skips the operand so that i lands on the next opcode.
                i += size;
            }
            return true;
        }
    }

    /// <summary>What a fresh process (the engine's domain reload) gives the scripts and the library
    /// stand-ins: their static fields as they were before the first game, and the shared option
    /// objects as new.</summary>
    static class StaticState
    {
        /// <summary>
        /// A snapshot of the writable static fields, taken by the first Reset. That is before any
        /// game has run in this process.
        /// </summary>
        static List<KeyValuePair<FieldInfo, object>> _saved;

        public static void Reset()
        {
            // The engine loop is reset on every call, including the first.
            EngineLoop.Reset();
            // The first call only records values. Every later call writes them back. Reference
            // values are restored as the same objects that were saved, not as copies.
            if (_saved == null)
            {
                _saved = new List<KeyValuePair<FieldInfo, object>>();
                foreach (var f in Fields()) _saved.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
            }
            else
            {
                foreach (var kv in _saved) kv.Key.SetValue(null, kv.Value);
                // The option and debug objects are renewed in place rather than replaced, so
                // anything already holding a reference to them sees the fresh state.
                Renew(SROptions.Current, new SROptions());
                Renew(SRDebug.Instance, new SRDebug());
            }
        }

        /// <summary>
        /// Copies every instance field, public or private, at every level of the class chain, from
        /// fresh into target. Both must be of the same type, because the fields come from target's
        /// type.
        /// </summary>
        static void Renew(object target, object fresh)
        {
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, f.GetValue(fresh));
        }

        /// <summary>
        /// Collects each type in the two script assemblies, plus its base types while they stay in
        /// those assemblies. The HashSet keeps a base type reached from many subclasses only once.
        /// Open generic types are skipped because their statics cannot be read.
        /// </summary>
        static IEnumerable<FieldInfo> Fields()
        {
            var asms = new[] { typeof(HoldController).Assembly, typeof(MadLevel).Assembly };
            var types = new HashSet<Type>();
            foreach (var asm in asms)
                foreach (var t in asm.GetTypes())
                    for (var k = t; k != null && asms.Contains(k.Assembly); k = k.BaseType)
                        if (!k.ContainsGenericParameters) types.Add(k);
            foreach (var t in types)
            {
                // The class constructor runs before reading, so the saved values are the ones
                // after static initialisers. Consts and readonly fields are left out and are never
                // restored.
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) yield return f;
            }
        }
    }
}
