// Stand-in for the engine: MonoBehaviour, coroutines, Time and the frame loop (EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public MonoBehaviour() { EngineLoop.behaviours.Add(this); }

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCo(this, routine);
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineLoop.coroutines)
                if (ReferenceEquals(c.owner, this) && c.root == routine && !c.done) EngineLoop.Kill(c);
        }
        public void StopAllCoroutines() => EngineLoop.StopAll(this);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;        // what it waits on; a Coroutine resumes it when that finishes
        internal double until;       // scaled time for WaitForSeconds
        internal int frame;          // frame of the last yield
        internal long seq;           // order of the last yield: coroutines resume in the order they yielded
        internal bool done;
        internal List<Coroutine> waiters;
    }

    public static class Time
    {
        internal static double t, ut;
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Inside FixedUpdate this still gives the frame's time; Unity returns Time.fixedTime
        /// there.
        /// </summary>
        public static float time => (float)t;
        public static float realtimeSinceStartup => (float)ut;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Fixed at 0.02 seconds here; in Unity scripts can set it.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>The player loop, driven by the host one frame at a time.</summary>
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> msgCache = new Dictionary<(Type, string), MethodInfo>();
        static double fixedAcc;
        // True while a scene is being built: new objects get no Awake until it ends.
        internal static bool building;

        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.ut += deltaTime;
            float scaled = Math.Min(deltaTime, 1f / 3f) * Time.timeScale;
            Time.deltaTime = scaled;
            Time.t += scaled;

            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.started && b.awoken && Live(b)) { b.started = true; Send(b, "Start"); }
            }
            fixedAcc += scaled;
            float fdt = Time.fixedDeltaTime;
            while (fdt > 0f && fixedAcc >= fdt)
            {
                fixedAcc -= fdt;
                Time.deltaTime = fdt;
                Phase("FixedUpdate");
                Physics.InternalStep(fdt);
                Time.deltaTime = scaled;
            }
            UnityEngine.EventSystems.EventSystem.InternalDispatch();
            Phase("Update");
            Resume(false);
            Animator.InternalUpdateAll(Time.deltaTime);
            Phase("LateUpdate");
            Resume(true);
            for (int i = 0; i < pendingDestroy.Count; i++) DestroyNow(pendingDestroy[i]);
            pendingDestroy.Clear();
            if (SceneManager.pending >= 0) LoadPendingScene();
            Object.registry.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
            Input.InternalEndFrame();
        }

        /// <summary>Drops every object at once (no messages), scenes, coroutines and time.</summary>
        public static void Reset()
        {
            foreach (var o in Object.registry) o.destroyed = true;
            foreach (var c in coroutines) c.done = true;
            Object.registry.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            SceneManager.builds.Clear();
            SceneManager.active = SceneManager.pending = -1;
            building = false;
            fixedAcc = 0;
            Time.t = Time.ut = 0;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            PlayerPrefs.InternalUnload();
            Input.InternalReset();
            Physics.InternalReset();
        }

        static bool Active(MonoBehaviour b) => !b.destroyed && b.go != null && b.go.activeInHierarchy;
        static bool Live(MonoBehaviour b) => b.enabledFlag && Active(b);

        static void Phase(string message)
        {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++) { var b = behaviours[i]; if (b.started && Live(b)) Send(b, message); }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (Live(b)) Send(b, "OnEnable");
        }

        static void WakePending()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.awoken && Active(b)) Wake(b);
            }
        }

        static void LoadPendingScene()
        {
            int index = SceneManager.pending;
            bool first = SceneManager.active < 0;
            SceneManager.pending = -1;
            foreach (var g in Object.HostAll<GameObject>().ToList())
                if (g.tr.parentT == null && !g.keep) DestroyNow(g);
            SceneManager.active = index;
            building = true;
            try { SceneManager.builds[index].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            WakePending();
            if (first) return; // the first scene gets no OnLevelWasLoaded
            foreach (var b in behaviours.ToArray())
                if (b.awoken && Active(b)) Send(b, "OnLevelWasLoaded", index);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject g)
            {
                bool active = g.activeInHierarchy;
                foreach (var c in g.comps.ToArray()) if (!(c is Transform)) DestroyComponent(c, active);
                foreach (var ch in g.tr.children.ToArray()) DestroyNow(ch.go);
                g.tr.parentT?.children.Remove(g.tr);
                g.tr.destroyed = g.destroyed = true;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) DestroyComponent(c, c.go != null && c.go.activeInHierarchy);
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                StopAll(b);
                if (b.awoken)
                {
                    if (active && b.enabledFlag) Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                }
            }
            c.go?.comps.Remove(c);
            c.destroyed = true;
        }

        // ---- messages ----
        static MethodInfo FindMessage(Type type, string name)
        {
            if (msgCache.TryGetValue((type, name), out var m)) return m;
            for (var k = type; m == null && k != null && k != typeof(MonoBehaviour) && k != typeof(ScriptableObject); k = k.BaseType)
                foreach (var mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsAbstract && !mi.ContainsGenericParameters && mi.GetParameters().Length <= 1) { m = mi; break; }
            return msgCache[(type, name)] = m;
        }

        /// <summary>Calls the named method if the target has it; exceptions are logged. An
        /// IEnumerator result (e.g. Start as a coroutine) is started as a coroutine.</summary>
        internal static bool Send(object target, string name, object arg = null)
        {
            var m = FindMessage(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                // Any message whose method returns an IEnumerator runs as a coroutine here, Update
                // included; Unity does this only for some messages, such as Start.
                if (m.Invoke(target, args) is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCo(MonoBehaviour b, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Active(b))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = b, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine up to its next yield. A yielded IEnumerator runs nested; a yielded
        // Coroutine resumes this one when it finishes.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Kill(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    if (c.waiters != null)
                        foreach (var w in c.waiters.ToArray()) if (!w.done) { w.wait = null; Step(w); }
                    return;
                }
                var y = top.Current;
                if (y is IEnumerator sub) { c.stack.Push(sub); continue; }
                if (y is Coroutine other)
                {
                    if (other.done) continue;
                    (other.waiters ??= new List<Coroutine>()).Add(c);
                }
                else if (y is WaitForSeconds ws) c.until = Time.t + ws.seconds;
                c.wait = y;
                c.frame = Time.frameCount;
                c.seq = ++yieldSeq;
                return;
            }
        }

        // A stopped coroutine never finishes, so whatever waits on it stays waiting (dropped here).
        internal static void Kill(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            if (c.waiters != null) foreach (var w in c.waiters.ToArray()) Kill(w);
        }

        internal static void StopAll(MonoBehaviour b)
        {
            foreach (var c in coroutines.ToArray()) if (ReferenceEquals(c.owner, b)) Kill(c);
        }

        static long yieldSeq;

        static void Resume(bool endOfFrame)
        {
            var list = coroutines.GetRange(0, coroutines.Count);
            list.Sort((a, b) => a.seq.CompareTo(b.seq));
            foreach (var c in list)
            {
                if (c.done || c.wait is Coroutine || (c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && (c.frame >= Time.frameCount || (c.wait is WaitForSeconds && Time.t < c.until))) continue;
                c.wait = null;
                Step(c);
            }
        }
    }
}
