// Stand-in for the engine: the object model (Object, GameObject, Component, Behaviour,
// ScriptableObject), cloning, and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public class Object
    {
        // Every live object in creation order; destroyed ones are dropped at the end of a frame.
        internal static readonly List<Object> registry = new List<Object>();
        static int nextId;
        readonly int id = ++nextId;
        string _name = "";
        internal bool destroyed;

        public Object() { registry.Add(this); }

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : _name; }
            set { if (this is Component c && c.go != null) c.go.name = value; else _name = value; }
        }

        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // The engine's null rule: a destroyed object equals null.
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>Every live object of type T (inactive ones too), in creation order.</summary>
        public static IEnumerable<T> HostAll<T>() where T : Object
        {
            for (int i = 0; i < registry.Count; i++)
                if (registry[i] is T t && !t.destroyed) yield return t;
        }

        public static void Destroy(Object obj) { if (!Dead(obj)) EngineLoop.pendingDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            if (Dead(g)) return;
            if (g.tr.parentT != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            g.keep = true;
        }

        static bool InScene(Object o) => o is Component c ? c.go != null && c.go.activeInHierarchy : !(o is GameObject g) || g.activeInHierarchy;

        public static Object[] FindObjectsOfType(Type type) =>
            HostAll<Object>().Where(o => type.IsInstanceOfType(o) && InScene(o)).ToArray();
        public static Object FindObjectOfType(Type type) =>
            HostAll<Object>().FirstOrDefault(o => type.IsInstanceOfType(o) && InScene(o));
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        // ---- Instantiate ----
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, position, rotation);

        static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var src = original as GameObject ?? ((Component)original).go;
            var root = CloneTree(src, map);
            foreach (var kv in map.ToArray())
                if (kv.Key is Component sc) CopyFields(sc, kv.Value, map);
            root.name = src.name + "(Clone)";
            var t = root.tr;
            // A root at the given pose, or at the original's world pose.
            t.lp = pos ?? src.tr.position;
            t.lr = rot ?? src.tr.rotation;
            if (root.activeInHierarchy) GameObject.Propagate(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = g;
            foreach (var c in src.comps)
            {
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(d);
                map[c] = d;
            }
            foreach (var ch in src.tr.children)
            {
                var cg = CloneTree(ch.go, map);
                cg.tr.parentT = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        // Core base classes whose own fields are not copied field by field.
        static readonly HashSet<Type> coreTypes = new HashSet<Type> {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };
        static readonly object Skip = new object();

        // Engine classes (this assembly) get all their instance fields copied; script classes only
        // their public and [SerializeField] fields. References into the clone are remapped.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            if (src is Transform st)
            {
                var dt = (Transform)dst;
                dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls;
            }
            if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
            for (var k = src.GetType(); k != null && !coreTypes.Contains(k) && k != typeof(object); k = k.BaseType)
            {
                bool engine = k.Assembly == typeof(Object).Assembly;
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized && !engine) continue;
                    if (!engine && !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (f.IsInitOnly && !engine) continue;
                    var v = CopyValue(f.GetValue(src), map, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the clone, unlike Unity, whose serializer gives a
                // null field of a [Serializable] script class a new default instance on
                // Instantiate.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case string _: case ValueType _: return v;
                case Delegate _: return Skip;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Elem(a.GetValue(i), map, depth), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(Elem(e, map, depth));
                return nl;
            }
            // Nested [Serializable] objects are copied only while depth is under 7, so deeper ones
            // are left as their constructor made them. Unity's serializer goes down to a depth of
            // 10.
            if (t.IsSerializable && !t.FullName.StartsWith("System.") && depth < 7)
            {
                var n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }

        static object Elem(object e, Dictionary<Object, Object> map, int depth)
        {
            var c = CopyValue(e, map, depth);
            return c == Skip ? e : c;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true, keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) Attach(new Transform());
        }

        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is Transform t) tr = t;
        }

        /// <summary>
        /// Any string can be set as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => tr;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = tr; t != null; t = t.parentT) if (!t.go.activeSelfFlag) return false;
                return true;
            }
        }
        /// <summary>
        /// An undefined tag just gives false here, where Unity also logs an error that the tag is
        /// not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (was != activeInHierarchy) Propagate(this, !was);
        }

        // Runs the activation (Awake/OnEnable) or deactivation (OnDisable, coroutines stopped)
        // messages through the part of the hierarchy whose active state just changed.
        internal static void Propagate(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (on)
                {
                    if (EngineLoop.building || !g.activeInHierarchy) continue;
                    EngineLoop.Wake(b);
                }
                else
                {
                    EngineLoop.StopAll(b);
                    if (b.awoken && b.enabledFlag) EngineLoop.Send(b, "OnDisable");
                }
            }
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go.activeSelfFlag) Propagate(ch.go, on);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return tr.GetType() == type ? tr : tr.ReplaceWith(type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b && activeInHierarchy && !EngineLoop.building) EngineLoop.Wake(b);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T x) return x; return default; }
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        static bool Collect<T>(GameObject g, List<T> res, bool inactive, bool one)
        {
            foreach (var c in g.comps) if (c is T x) { res.Add(x); if (one) return true; }
            foreach (var ch in g.tr.children)
                if ((inactive || ch.go.activeSelfFlag) && Collect(ch.go, res, inactive, one)) return true;
            return false;
        }
        List<T> InChildren<T>(bool inactive, bool one)
        {
            var res = new List<T>();
            if (inactive || activeInHierarchy) Collect(this, res, inactive, one);
            return res;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive, true).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive, false).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentT)
                if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        /// <summary>
        /// Only a whole name match counts in this stub, unlike Unity, which also accepts a
        /// hierarchy path with '/' separators.
        /// </summary>
        public static GameObject Find(string name) =>
            HostAll<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            HostAll<GameObject>().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) found |= EngineLoop.Send(b, methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour b && b.awoken && !destroyed && go.activeInHierarchy)
                    EngineLoop.Send(b, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var s = (T)Activator.CreateInstance(typeof(T), true);
            EngineLoop.Send(s, "Awake");
            EngineLoop.Send(s, "OnEnable");
            return s;
        }
    }
}
