// Shared set-up for the tests: each test plays a fresh game through the example's host, with its
// own temporary PlayerPrefs file, deleted afterwards. The engine stand-in is static, so no test
// runs in parallel with another.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using midafen.braneria.ClimberGame;
using UnityEngine;
using UnityEngine.Audio;
using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Vectors equal within a distance.</summary>
    public class Near : System.Collections.Generic.IEqualityComparer<Vector3>
    {
        readonly float _d;
        public Near(float d) { _d = d; }
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= _d;
        public int GetHashCode(Vector3 v) => 0;
    }

    public abstract class GameTest : IDisposable
    {
        protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "climber-test-" + Guid.NewGuid().ToString("N") + ".json");
        protected Game G;

        protected GameTest() { G = Game.Start(Prefs); }

        public void Dispose()
        {
            EngineLoop.Reset(); // writes the prefs still held, so delete after it
            if (File.Exists(Prefs)) File.Delete(Prefs);
        }

        /// <summary>A new process on the same saved file.</summary>
        protected void Restart() { G = Game.Start(Prefs); }

        /// <summary>Runs the commands; returns what the last one printed.</summary>
        protected string Do(params string[] commands)
        {
            string r = "";
            foreach (var c in commands) r = G.Execute(c);
            return r;
        }

        /// <summary>The live object of that name (a clone too), active ones first.</summary>
        protected static GameObject Obj(string name)
        {
            var all = UnityEngine.Object.HostAll<GameObject>().Where(g => g.name == name || g.name == name + "(Clone)").ToList();
            return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
        }

        protected static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
        protected static HoldController Hold(string name) => Obj(name).GetComponent<HoldController>();
        protected static ClimberController Climber => One<ClimberController>();
        protected static ClimberPoser Poser => One<ClimberPoser>();
        protected static HealthManager Health => One<HealthManager>();
        protected static AmmoManager Ammo => One<AmmoManager>();
        protected static string Text(string name) => Obj(name).GetComponent<UnityEngine.UI.Text>().text;
        protected static bool Active(string name) { var g = Obj(name); return g != null && g.activeInHierarchy; }

        /// <summary>Taps the hold, then waits (up to 4 s) until a hand is on it; with shoot, taps
        /// every caution sign that shows meanwhile.</summary>
        protected void Grab(string hold, bool shoot = false)
        {
            Do("tap " + hold);
            WaitFor(() => Hold(hold).HandEffector != null, 4, shoot);
            Do("wait 0.5");
        }

        protected void WaitFor(Func<bool> done, float seconds, bool shoot = false)
        {
            for (float t = 0; t < seconds && !done(); t += 0.1f)
            {
                Do("wait 0.1");
                if (shoot) foreach (var n in new[] { "Caution", "Caution with Hint" }) if (Active(n)) Do("wait 0.05", "tap " + n);
            }
            Assert.True(done(), "waited " + seconds + " s in vain");
        }

        /// <summary>Wins at once: the final hold is put within reach (before the level's first
        /// frame when a level is named) and grabbed; the win panel has faded in on return.</summary>
        protected void QuickWin(string level)
        {
            if (level != null) Do("level " + level);
            Place("FinalHold", 0f, 0.45f);
            Do("wait 0.5");
            Grab("FinalHold");
            Do("wait 3");
        }

        /// <summary>Puts a hold at an offset from the middle of the two starting holds.</summary>
        protected static void Place(string hold, float dx, float dy) =>
            Obj(hold).transform.position = (Obj("HoldL0").transform.position + Obj("HoldR0").transform.position) / 2f + new Vector3(dx, dy, 0f);

        /// <summary>The metres of the HUD's "♥health%|heightm" readout.</summary>
        protected static int HeightReadout() => int.Parse(Text("HeightText").Split('|')[1].TrimEnd('m'));

        protected static string Snapshot(string mixer) =>
            UnityEngine.Object.HostAll<AudioMixer>().Last(m => m.name == mixer).currentSnapshot.name;

        protected static float MixerFloat(string param)
        {
            UnityEngine.Object.HostAll<AudioMixer>().Last(m => m.name == "MasterMixer").GetFloat(param, out float v);
            return v;
        }

        protected static bool Playing(string source) => Obj(source).GetComponent<AudioSource>().isPlaying;
        protected static int Played(string source) => Obj(source).GetComponent<AudioSource>().playCount;

        /// <summary>A stone drop asked of the dropper at the top middle of the screen.</summary>
        protected static void Drop() => One<StoneDropper>().Drop(0.5f, Quaternion.identity, null, 1f, false);

        /// <summary>The completed flag of a level in the saved profile.</summary>
        protected static bool IsCompleted(string level) =>
            ObscuredPrefs.GetString("_default").Split('\n').Any(l => l.StartsWith(level + "=") && (int.Parse(l.Substring(level.Length + 1)) & 1) != 0);

        /// <summary>The debug entry code for a day, from QASetup's own hash of the date.</summary>
        protected static string CodeFor(DateTime day)
        {
            var hash = typeof(QASetup).GetMethod("Hash32shift", BindingFlags.Instance | BindingFlags.NonPublic);
            int h = (int)hash.Invoke(One<QASetup>(), new object[] { int.Parse(day.ToString("yyyyMMdd")) });
            return string.Concat(new[] { 1000, 100, 10, 1 }.Select(d => (h / d) % 10));
        }

        protected static string EntryCode() => CodeFor(DateTime.Now);

        /// <summary>The QA sequence on the panel's toggles: SFX five times, music four times, SFX once.</summary>
        protected void ToggleSequence(int music = 4)
        {
            for (int i = 0; i < 5; i++) Do("tap toggleSFX");
            for (int i = 0; i < music; i++) Do("tap toggleMusic");
            Do("tap toggleSFX");
        }
    }
}
