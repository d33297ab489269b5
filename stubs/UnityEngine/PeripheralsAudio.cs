// Stand-in for the engine: audio (AudioSource, AudioClip, UnityEngine.Audio mixer and snapshots). No sound; plain state.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        // A blank clip; its length is lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    // Playing lasts the clip's length in real time (audio ignores timeScale), or until Stop; looping plays until Stop.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_Pan;
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public bool loop { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public float panStereo { get => m_Pan; set => m_Pan = Mathf.Clamp(value, -1f, 1f); }

        // Host: the clip last started by Play or PlayOneShot, and how many clips were started.
        public AudioClip lastPlayed;
        public int playCount;

        bool _playing;
        float _end, _oneShotEnd;
        static float Now => Time.realtimeSinceStartup;

        public bool isPlaying => isActiveAndEnabled && ((_playing && (loop || Now < _end)) || Now < _oneShotEnd);

        public void Play()
        {
            if (!Playable(clip)) return;
            _playing = true;
            _end = Now + clip.length;
            Started(clip);
        }

        public void Stop() { _playing = false; _oneShotEnd = 0f; }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!Playable(clip)) return;
            _oneShotEnd = Mathf.Max(_oneShotEnd, Now + clip.length);
            Started(clip);
        }

        bool Playable(AudioClip c)
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return false; }
            return c != null;
        }

        void Started(AudioClip c) { lastPlayed = c; playCount++; }
    }
}

namespace UnityEngine.Audio
{
    // An exposed parameter reads as its override (SetFloat) if any, else the current snapshot's value.
    public class AudioMixer : Object
    {
        public AudioMixerSnapshot currentSnapshot;
        readonly Dictionary<string, float> _overrides = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { _overrides[name] = value; return true; }
        public bool ClearFloat(string name) => _overrides.Remove(name);

        public bool GetFloat(string name, out float value)
        {
            if (_overrides.TryGetValue(name, out value)) return true;
            if (currentSnapshot != null && currentSnapshot.values.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;
        // Host fills: the exposed parameter values of this snapshot.
        public Dictionary<string, float> values = new Dictionary<string, float>();

        // Switches at once (timeToReach is not simulated).
        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.currentSnapshot = this;
        }
    }
}
