using UnityEngine;
using System.Collections;

namespace midafen.braneria.ClimberGame
{
/// <summary>
/// Invisible box trigger that picks a music or SFX snapshot when the player enters or leaves it;
/// the switch is applied by a polling coroutine, not in the trigger callback.
/// </summary>
public class SoundSwitchByPlayerPosTrigger : MonoBehaviour
{
    public enum SoundType
    {
        Music,
        SFX
    }

    public SoundType soundType;

    /// <summary>
    /// INVALID means "no change" for that edge; SwitchHelper leaves the pending type as it was.
    /// </summary>
    public MusicSnapshotsController.MusicType musicTypeOnEnter = MusicSnapshotsController.MusicType.INVALID;
    public MusicSnapshotsController.MusicType musicTypeOnExit = MusicSnapshotsController.MusicType.INVALID;
    public ClimberGame.SFXSnapshotsController.SFXSnapshotType sfxMixerOnEnter = ClimberGame.SFXSnapshotsController.SFXSnapshotType.INVALID;
    public ClimberGame.SFXSnapshotsController.SFXSnapshotType sfxMixerOnExit = ClimberGame.SFXSnapshotsController.SFXSnapshotType.INVALID;

    private MusicSnapshotsController.MusicType _nextMusicType;
    private ClimberGame.SFXSnapshotsController.SFXSnapshotType _nextSFXType;

    private ClimberController _climber;
    private bool _suspended;
    BoxCollider _boxCollider;

    /// <summary>
    /// A pending change must last this long before it is applied. It accumulates over the polls
    /// while the change stays pending, and is reset once it is applied or no longer pending.
    /// </summary>
    private float _switchDump = 0.3f;
    /// <summary>
    /// Poll interval in seconds for the switch coroutines.
    /// </summary>
    private float _switchPoll = 0.1f;

    // Use this for initialization
    void Start () {
        // Start needs a BoxCollider, a MeshRenderer and a GameController-tagged object holding
        // ClimberPoserAccessor, or it throws.
        _boxCollider = GetComponent<BoxCollider>();

        GameObject gameController = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER);
        ClimberPoser poser = gameController.GetComponent<ClimberPoserAccessor>().poser;
        _climber = poser.climber;

        // hide the meshRendering at runtime
        GetComponent<MeshRenderer>().enabled = false;

        // The pending type begins at the exit value, so the coroutine's first baseline is "outside
        // the zone".
        _nextMusicType = musicTypeOnExit;
        _nextSFXType = sfxMixerOnExit;

        if (soundType == SoundType.Music)
            StartCoroutine(SlowMusicSwitchHelperCoroutine());
        else
            StartCoroutine(SlowSFXSwitchHelperCoroutine());
    }

    /// <summary>
    /// Suspending sets the pending type to the exit value (an INVALID one keeps it) and disables the
    /// collider, so no trigger events arrive until resumed.
    /// </summary>
    public void Suspend(bool suspend)
    {
        _suspended = suspend;

        if (_suspended)
        {
            // As on exit, an INVALID exit value leaves the pending type as it was.
            if (musicTypeOnExit != MusicSnapshotsController.MusicType.INVALID) _nextMusicType = musicTypeOnExit;
            if (sfxMixerOnExit != ClimberGame.SFXSnapshotsController.SFXSnapshotType.INVALID) _nextSFXType = sfxMixerOnExit;
            _boxCollider.enabled = false;
        }
        else
        {
            _boxCollider.enabled = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        SwitchHelper(other, true);
    }

    private void OnTriggerExit(Collider other)
    {
        SwitchHelper(other, false);
    }

    private void SwitchHelper(Collider other, bool enter)
    {
        // Ignores non-player colliders, and freezes the mix once the game is complete or the
        // climber has fallen.
        if (!_suspended && other.CompareTag(ClimberGameTags.PLAYER)
            && !_climber.IsGameComplete && !_climber.IsFallen)
        {
            if (soundType == SoundType.Music)
            {
                MusicSnapshotsController.MusicType typeNext = (enter) ? musicTypeOnEnter : musicTypeOnExit;
                if (typeNext != MusicSnapshotsController.MusicType.INVALID) _nextMusicType = typeNext;
            }
            else if (soundType == SoundType.SFX)
            {
                ClimberGame.SFXSnapshotsController.SFXSnapshotType typeNext = (enter) ? sfxMixerOnEnter : sfxMixerOnExit;
                if (typeNext != ClimberGame.SFXSnapshotsController.SFXSnapshotType.INVALID) _nextSFXType = typeNext;
            }
        }
    }

    IEnumerator SlowMusicSwitchHelperCoroutine()
    {
        float cumTime = 0f;
        MusicSnapshotsController.MusicType prevType = _nextMusicType;

        for (;;)
        {
            yield return new WaitForSeconds(_switchPoll);
            // A switch still pending when the climber falls or the game completes is dropped.
            if (_climber.IsGameComplete || _climber.IsFallen) continue;

            if (prevType != _nextMusicType)
            {
                // Adds the poll interval, so the switch follows after 0.3 s of the same pending type.
                cumTime += _switchPoll;
                if (cumTime < _switchDump) continue; //await dumping time to switch

                MusicSnapshotsController.ChooseMusic(_nextMusicType);
                prevType = _nextMusicType;
                cumTime = 0f;
            }

            // Runs after both branches, including after a switch is applied.
            cumTime = 0f;
        }
    }

    IEnumerator SlowSFXSwitchHelperCoroutine()
    {
        float cumTime = 0f;
        ClimberGame.SFXSnapshotsController.SFXSnapshotType prevType = _nextSFXType;

        for (;;)
        {
            yield return new WaitForSeconds(_switchPoll);

            if (prevType != _nextSFXType)
            {
                cumTime += _switchPoll;
                if (cumTime < _switchDump) continue; //await dumping time to switch

                ClimberGame.SFXSnapshotsController.ChooseSFXLoop(_nextSFXType);
                prevType = _nextSFXType;
                cumTime = 0f;
            }

            cumTime = 0f;
        }
    }
}
}
