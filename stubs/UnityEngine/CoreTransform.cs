// Stand-in for the engine: Transform (local values, world values through the parent chain).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// A componentwise product of the local scales up the parent chain, so rotated parents
        /// never skew it here, while the engine derives lossyScale from the world matrix, where it
        /// can differ once a parent is rotated.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);

        /// <summary>
        /// Internal in this stub, while the engine's TransformPoint is public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public Transform parent { get => parentT; set => SetParent(value, true); }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == null) p = null; // a destroyed parent counts as none
            if (ReferenceEquals(p, parentT)) return;
            for (var a = p; a != null; a = a.parentT) if (ReferenceEquals(a, this)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p == null ? ws : Div(ws, p.lossyScale);
            }
            if (was != go.activeInHierarchy) GameObject.Propagate(go, !was);
        }


        /// <summary>Finds a child (inactive too) by name or by an "a/b/c" path.</summary>
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
                if ((t = t.children.Find(c => c.go.name == part)) == null) return null;
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // AddComponent<RectTransform>() swaps the transform for the derived kind, keeping its place.
        internal Transform ReplaceWith(Type type)
        {
            var n = (Transform)Activator.CreateInstance(type, true);
            n.go = go; n.lp = lp; n.lr = lr; n.ls = ls; n.parentT = parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = n;
            n.children.AddRange(children);
            foreach (var c in children) c.parentT = n;
            go.comps[go.comps.IndexOf(this)] = n;
            go.tr = n;
            destroyed = true;
            return n;
        }
    }
}
