// Stand-in for the engine: a plain animator that plays the state chosen by one integer parameter
// from a plain controller (states with a length, animation events and state machine behaviours),
// and animation curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public string parameterName;
        public List<AnimatorState> states = new List<AnimatorState>();
    }

    public class AnimatorState
    {
        public string name;
        public int parameterValue;
        public float length = 1f;
        public bool loop;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        AnimatorState _state;
        float _time;

        // FNV-1a: stable across runs.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
            return (int)h;
        }

        public void SetInteger(string name, int value) => _ints[StringToHash(name)] = value;
        public int GetInteger(string name) => _ints.TryGetValue(StringToHash(name), out int v) ? v : 0;

        /// <summary>
        /// Looping time wraps each cycle, so normalizedTime stays below 1 here; in Unity its
        /// integer part counts completed loops.
        /// </summary>
        AnimatorStateInfo Info(AnimatorState s) =>
            new AnimatorStateInfo { _name = s.name, length = s.length, normalizedTime = s.length > 0f ? _time / s.length : 1f };

        void CallBehaviours(AnimatorState s, int kind)
        {
            AnimatorStateInfo info = Info(s);
            foreach (StateMachineBehaviour b in s.behaviours.ToList())
            {
                if (b == null) continue;
                try
                {
                    if (kind < 0) b.OnStateExit(this, info, 0);
                    else if (kind > 0) b.OnStateEnter(this, info, 0);
                    else b.OnStateUpdate(this, info, 0);
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void Step(float dt)
        {
            RuntimeAnimatorController c = runtimeAnimatorController;
            int value = GetInteger(c.parameterName);
            // The matching state takes over at once, with none of the transitions, exit times or
            // blending of Unity's state machine.
            AnimatorState next = c.states.FirstOrDefault(s => s.parameterValue == value);
            bool entered = false;
            if (next != _state)
            {
                if (_state != null) CallBehaviours(_state, -1);
                _state = next;
                _time = 0f;
                entered = true;
                if (_state != null) CallBehaviours(_state, 1);
            }
            AnimatorState st = _state;
            if (st == null || !enabled || !gameObject.activeInHierarchy) return;
            float len = Mathf.Max(st.length, 1e-4f), start = _time, end = _time + dt;
            if (!st.loop) end = Mathf.Min(end, len);
            var fire = new List<AnimationEvent>();
            if (end > start || entered)
            {
                int k0 = st.loop ? (int)Math.Floor(start / len) : 0, k1 = st.loop ? Math.Min((int)Math.Floor(end / len), k0 + 100) : 0;
                for (int k = k0; k <= k1; k++)
                    foreach (AnimationEvent e in st.events.OrderBy(e => e.time))
                    {
                        float t = k * len + e.time;
                        if ((t > start || (entered && t >= start)) && t <= end) fire.Add(e);
                    }
            }
            _time = st.loop ? end % len : end;
            foreach (AnimationEvent e in fire)
            {
                if (this == null || !enabled) break;
                // The function is called with no argument, and a missing receiver is ignored;
                // Unity passes the event's parameter and logs an error when no receiver has the
                // function.
                gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
            }
            if (this != null) CallBehaviours(st, 0);
        }

        public static void InternalUpdateAll(float dt)
        {
            foreach (Animator a in Object.HostAll<Animator>().ToList())
            {
                if (a == null || !a.enabled || a.runtimeAnimatorController == null || !a.gameObject.activeInHierarchy) continue;
                try { a.Step(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
        public float time { get; set; }
        public float value { get; set; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        // Linear between keys, clamped to the end values outside them.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            Keyframe[] k = keys.OrderBy(x => x.time).ToArray();
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                {
                    // Straight lines join the keys here; Unity interpolates each segment as a
                    // cubic curve from the keys' tangents, so values between keys differ.
                    float span = k[i].time - k[i - 1].time;
                    return span > 0f ? k[i - 1].value + (k[i].value - k[i - 1].value) * (time - k[i - 1].time) / span : k[i].value;
                }
            return k[k.Length - 1].value;
        }
    }
}
