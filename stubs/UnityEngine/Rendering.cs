// Stand-in for the engine: renderers and materials as state holders, and a camera with a real
// perspective projection (no drawing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        internal Renderer owner; // the renderer this is the own copy of
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            foreach (var kv in source._floats) _floats[kv.Key] = kv.Value;
        }
        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // The first access gives this renderer its own copy, which then is also its shared material
        // (a clone of the renderer gets its own copy again).
        public Material material
        {
            get
            {
                if (sharedMaterial == null || !ReferenceEquals(sharedMaterial.owner, this))
                {
                    var m = new Material(sharedMaterial) { owner = this };
                    m.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    sharedMaterial = m;
                }
                return sharedMaterial;
            }
        }

        // A unit box under the transform's position, rotation and lossy scale.
        public Bounds bounds => Physics.WorldBox(transform, Vector3.zero, Vector3.one);
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f; // vertical, degrees
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public static Camera main =>
            Object.HostAll<Camera>().FirstOrDefault(c => c != null && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));

        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
        internal float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Screen pixels (origin bottom left); z is the depth along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float ty = TanHalfFov, tx = ty * aspect;
            float z = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            float nx = p.x / (z * tx), ny = p.y / (z * ty);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float ty = TanHalfFov, tx = ty * aspect, z = position.z;
            float nx = Screen.width > 0 ? 2f * position.x / Screen.width - 1f : 0f;
            float ny = Screen.height > 0 ? 2f * position.y / Screen.height - 1f : 0f;
            return transform.position + transform.rotation * new Vector3(nx * z * tx, ny * z * ty, z);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 pos = camera.transform.position;
            Quaternion r = camera.transform.rotation;
            float ty = camera.TanHalfFov, tx = ty * camera.aspect;
            Vector3 fwd = r * Vector3.forward;
            return new[]
            {
                new Plane(r * new Vector3(1f, 0f, tx), pos),
                new Plane(r * new Vector3(-1f, 0f, tx), pos),
                new Plane(r * new Vector3(0f, 1f, ty), pos),
                new Plane(r * new Vector3(0f, -1f, ty), pos),
                new Plane(fwd, pos + fwd * camera.nearClipPlane),
                new Plane(-fwd, pos + fwd * camera.farClipPlane),
            };
        }

        // False only when the box lies wholly outside one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                if (Vector3.Dot(n, c) + p.distance + Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z < 0f) return false;
            }
            return true;
        }
    }
}
