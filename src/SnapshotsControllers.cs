using System;
using UnityEngine.Audio;

namespace midafen.braneria.ClimberGame
{
/// <summary>
///   Controlls SFX sound mixer snapshot
/// </summary>
public class SFXSnapshotsController : SoundSnapshotsControllerBase
{
    /// <summary>
    /// Sound mixer snapshots of the game SFX
    /// </summary>
    public enum SFXSnapshotType
    {
        /// <summary>
        /// Default Sound mixer snapshot
        /// </summary>
        DEFAULT = 0,
        /// <summary>
        /// Raining Sound Mixer Snapshot
        /// </summary>
        RAINING,
        /// <summary>
        /// Not raining Sound Mixer Snapshot
        /// </summary>
        NOT_RAINING,
        /// <summary>
        /// Invalid Sound Mixer Snapshot (or not yet actual mixer)
        /// </summary>
        INVALID
    }

    /// <summary>
    /// Filled in the editor; the three index fields below pick entries out of this array, so each
    /// must be below its length or Initialize throws.
    /// </summary>
    public AudioMixerSnapshot[] snapshots;
    /// <summary>
    /// Static copy so the static ChooseSFXLoop can reach the snapshots without an instance; a
    /// second controller's Awake overwrites it.
    /// </summary>
    static AudioMixerSnapshot[] staticSnapshots;

    public int snapshotDefaultIndex;
    public int snapshotNotRainIndex;
    public int snapshotRainIndex;

    static AudioMixerSnapshot staticSnapshotDefault;
    static AudioMixerSnapshot staticSnapshotNotRaining;
    static AudioMixerSnapshot staticSnapshotRaining;

    /// <summary>
    /// Once set true by a switch with noMoreChange, every later switch is ignored until Initialize
    /// runs again.
    /// </summary>
    private static bool _lockSnapshotSwitch;

    private void Awake() { Initialize(); }

    private void Initialize()
    {
        // The array is copied, so later edits to the element slots of the inspector array do not
        // reach the static copy.
        staticSnapshots = new AudioMixerSnapshot[snapshots.Length];
        Array.Copy(snapshots, staticSnapshots, snapshots.Length);

        // Resolved once at Awake; an index at or past the array length throws here rather than at
        // switch time.
        staticSnapshotDefault = staticSnapshots[snapshotDefaultIndex];
        staticSnapshotNotRaining = staticSnapshots[snapshotNotRainIndex];
        staticSnapshotRaining = staticSnapshots[snapshotRainIndex];

        // Reset on every Awake so a lock left from a previous scene does not carry over.
        _lockSnapshotSwitch = false;
    }

    /// <summary>
    /// Choose the SFX sound mixer snapshot
    /// </summary>
    /// <param name="type"> Type of the SFX sound mixer snapshot </param>
    public static void ChooseSFXLoop(SFXSnapshotType type)
    {
        // RAINING and NOT_RAINING have their own snapshots; DEFAULT and INVALID both fall to the
        // default snapshot.
        switch (type)
        {
        case SFXSnapshotType.RAINING:
            MixerSwitchHelper(SFXSnapshotType.RAINING, staticSnapshotRaining);
            break;

        case SFXSnapshotType.NOT_RAINING:
            MixerSwitchHelper(SFXSnapshotType.NOT_RAINING, staticSnapshotNotRaining);
            break;

        default:
            MixerSwitchHelper(SFXSnapshotType.DEFAULT, staticSnapshotDefault);
            break;
        }
    }

    /// <summary>
    /// The type argument is not read; only the snapshot and the lock flag matter.
    /// </summary>
    private static void MixerSwitchHelper(SFXSnapshotType type, AudioMixerSnapshot snapshot, bool noMoreChange = false)
    {
        // A locked switch is dropped silently, not queued.
        if (_lockSnapshotSwitch) return;
        _lockSnapshotSwitch = noMoreChange;
        // Switches almost at once (0.01 s) rather than fading.
        SnapshotTransit(snapshot, TRANSITION_TIME_IMMEDIATE);
    }
}



/// <summary>
///   Controlls sound mixers snapshot ancestor of MusicSnapshotsController and the SFXSnapshotsController
/// </summary>
public class SoundSnapshotsControllerBase : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Transition lengths in seconds, passed to AudioMixerSnapshot.TransitionTo.
    /// </summary>
    public static readonly float TRANSITION_TIME_IMMEDIATE = 0.01f;
    public static readonly float TRANSITION_TIME_QUICK = 0.4f;
    public static readonly float TRANSITION_TIME_SHORT = 0.8f;
    public static readonly float TRANSITION_TIME_LONG = 1.8f;

    public static readonly float DEFAULT_DELAY_TIME = 0.04f;

    /// <summary>
    /// Returns the index on success and -1 for an index past the end or a null slot; a negative
    /// index is not checked and throws.
    /// </summary>
    protected static int MixerAtIndex(AudioMixerSnapshot[] snapshots, int index, float transitionTime)
    {
        if (snapshots.Length <= index || snapshots[index] == null)
        {
            UnityEngine.Debug.LogWarning(ClimberUtils.Txt("MixerAtIndex bad index: " + index));
            return -1;
        }
        return SnapshotTransitHelper(snapshots[index], transitionTime, index);
    }

    protected static int SnapshotTransit(AudioMixerSnapshot snapshot, float transitionTime)
    {
        return SnapshotTransitHelper(snapshot, transitionTime);
    }

    /// <summary>
    /// A null snapshot is skipped and reports -1; callers without an index also get -1 on success,
    /// so only MixerAtIndex's result tells success apart.
    /// </summary>
    private static int SnapshotTransitHelper(AudioMixerSnapshot snapshot, float transitionTime, int indexNew = -1)
    {
        if (snapshot == null) return -1;
        snapshot.TransitionTo(transitionTime);
        return indexNew;
    }
}
}
