// Stand-in for the engine: ParticleSystem, textures and the analytics service.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Plain state holder: no particles are simulated.
    public sealed class ParticleSystem : Component
    {
        [field: SerializeField] public Color startColor { get; set; } = Color.white;
        [field: SerializeField] public bool enableEmission { get; set; } = true;
        bool _playing;

        public bool isPlaying => _playing && gameObject.activeInHierarchy;

        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p._playing = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) p._playing = false; }
        public void Clear(bool withChildren = true) { } // nothing emitted to remove

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // The stand-in's screen is blank, so reading it leaves the texture blank.
    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; }
        /// <summary>
        /// mipChain is ignored here, while the engine gives the texture a chain of mip levels when
        /// it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            if (source.x < 0 || source.y < 0 || source.x + source.width > Screen.width || source.y + source.height > Screen.height
                || destX < 0 || destY < 0 || destX + source.width > width || destY + source.height > height)
                Debug.LogError("Trying to read pixel out of bounds");
        }

        /// <summary>
        /// Empty here, while the engine's Apply uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    // Logs each event and keeps it in HostEvents for the host to read.
    public static class Analytics
    {
        public static List<KeyValuePair<string, IDictionary<string, object>>> HostEvents =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            if (eventData != null && eventData.Count > 10) return AnalyticsResult.TooManyItems;
            HostEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            var args = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + args + "}");
            return AnalyticsResult.Ok;
        }
    }
}
