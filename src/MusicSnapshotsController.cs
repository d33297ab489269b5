/*
 * Switches music by moving the mixer to a snapshot and then playing the matching group of child
 * audio sources. Awake copies the inspector snapshots into static fields so the static ChooseMusic
 * can be called from anywhere; ChooseMusic transitions the mixer at once and records the requested
 * type in _nextMusicType. Update compares that with _prevMusicType and, on a change, starts a
 * delayed coroutine that plays the chosen group and stops the rest, or stops every group at once
 * for SILENCE. The snapshot and switch state is static, shared by every instance and reset by each
 * Initialize.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

namespace midafen.braneria.ClimberGame
{

	public class MusicSnapshotsController : SoundSnapshotsControllerBase
	{
        public AudioMixerSnapshot[] snapshots = null;
        public int snapshotSilenceIndex = 0;
        public int snapshotHomeIndex;
        public int snapshotIdleIndex;
        public int snapshotChaseIndex;
        public int snapshotFearIndex;
        public int snapshotGameOverIndex;
        public int snapshotYouWinIndex;

		static private AudioMixerSnapshot[] staticSnapshots = null;
		static private AudioMixerSnapshot staticSnapshotSilence = null;
		static private AudioMixerSnapshot staticSnapshotHome = null;
		static private AudioMixerSnapshot staticSnapshotGameOver = null;
		static private AudioMixerSnapshot staticSnapshotYouWin = null;
		static private AudioMixerSnapshot staticSnapshotIdle = null;
		static private AudioMixerSnapshot staticSnapshotChase = null;
		static private AudioMixerSnapshot staticSnapshotFear = null;
        /// <summary>
        /// SILENCE through YOU_WIN are 0 to 6, and MusicTypeToIndex uses these values directly as
        /// snapshot indices; INVALID (10) marks that nothing has been chosen yet.
        /// </summary>
        public enum MusicType { SILENCE = 0, HOME, IDLE, CHASE, FEAR, GAME_OVER, YOU_WIN, INVALID = 10 };
        Dictionary<MusicType, MultipleAudioSourceController> _mapMultiAudioSources = null; 
        /// <summary>
        /// _nextMusicType is the latest request; _prevMusicType is the last request that Update has
        /// acted on.
        /// </summary>
        static MusicType _nextMusicType = MusicType.INVALID;
        static MusicType _prevMusicType = MusicType.INVALID;

        // 行ったり来たりする場合は禁止とする。
		static private bool _lockMusicSwitch = false;


        void Awake()
        {
        	Initialize(); // to make it available just in Start(), for example
        } // void Awake()
  

 
   



		/// <summary>
		/// Each index field must lie inside snapshots, or the lookup throws
		/// IndexOutOfRangeException.
		/// </summary>
		void Initialize()
		{
			staticSnapshots = new AudioMixerSnapshot[snapshots.Length];
			System.Array.Copy(snapshots, staticSnapshots, snapshots.Length);
			staticSnapshotSilence = staticSnapshots[snapshotSilenceIndex];
			staticSnapshotHome = staticSnapshots[snapshotHomeIndex];
			staticSnapshotGameOver = staticSnapshots[snapshotGameOverIndex];
			staticSnapshotYouWin = staticSnapshots[snapshotYouWinIndex];
			staticSnapshotIdle = staticSnapshots[snapshotIdleIndex];
			staticSnapshotChase = staticSnapshots[snapshotChaseIndex];
			staticSnapshotFear = staticSnapshots[snapshotFearIndex];

            _mapMultiAudioSources = new Dictionary<MusicType, MultipleAudioSourceController>();
            foreach (var a in transform.GetComponentsInChildren<MultipleAudioSourceController>())
            {
                // When two child groups share a type, the first one returned by
                // GetComponentsInChildren is kept and the other is never played or stopped by this
                // class.
                if (!_mapMultiAudioSources.ContainsKey(a.type))
                {
                    _mapMultiAudioSources.Add(a.type, a);
                }
            }

            // Resetting both to INVALID keeps Update idle until the first request arrives.
            _prevMusicType = MusicType.INVALID;
			_nextMusicType = MusicType.INVALID;
			_lockMusicSwitch = false;
		} // void Initialize()

        void Update()
        {
        	// Only the last request made between two frames is seen; for example
        	// ChooseMusic(CHASE) then ChooseMusic(FEAR) in the same frame starts a single
        	// coroutine, for FEAR.
        	if (_prevMusicType != _nextMusicType)
            {
                if (_nextMusicType != MusicType.SILENCE)
                {
                    StartCoroutine(MusicSwitchHelperCoroutine(_nextMusicType, DEFAULT_DELAY_TIME));
                }
                else
                {
                    StopAllMultiAudioSource();
                }
                _prevMusicType = _nextMusicType;
            }
        } // void Update ()


         /// <summary>
         /// Indexes staticSnapshots by the enum value, so on this path the snapshots array must be
         /// ordered like MusicType, unlike ChooseMusic, which uses the configured index fields.
         /// When locked, neither the mixer nor _nextMusicType changes.
         /// </summary>
         static void MixerByType(MusicType type, float transitionTime) {
 			if (_lockMusicSwitch)
 			{
 				return;
 			}
            MixerAtIndex(staticSnapshots, MusicTypeToIndex(type), transitionTime);
            SetNextMusicType(type);
       } // static void MixerByType(MusicType type, float transitionTime) {


		/// <summary>
		/// Even when the lock makes MixerSwitchHelper skip the transition, the type is still
		/// recorded below, so the audio groups can change while the snapshot stays.
		/// </summary>
		public static void ChooseMusic(MusicType type)
		{
            switch (type)
            {
                case MusicType.SILENCE: MixerSwitchHelper(staticSnapshotSilence, false); break;
                case MusicType.HOME: MixerSwitchHelper(staticSnapshotHome, false); break;
				case MusicType.IDLE: MixerSwitchHelper(staticSnapshotIdle, false); break;
				case MusicType.CHASE: MixerSwitchHelper(staticSnapshotChase, false); break;
				case MusicType.FEAR: MixerSwitchHelper(staticSnapshotFear, false); break;
                case MusicType.GAME_OVER: MixerSwitchHelper(staticSnapshotGameOver, false); break;
				case MusicType.YOU_WIN: MixerSwitchHelper(staticSnapshotYouWin, false); break;
                // INVALID changes no snapshot but is still recorded, so Update starts a coroutine
                // that finds no group for it and stops every group whose type differs.
                default: break;
            } // switch (type)
            // 以前の状態にはしない
            SetNextMusicType(type);
        }

        static void SetNextMusicType(MusicType next)
        {
            _nextMusicType = next;
        }

		static void MixerSwitchHelper(AudioMixerSnapshot snapshot, bool noMoreChange)
		{
			if (_lockMusicSwitch)
				return;
 			// ChooseMusic always passes false; passing true freezes every later switch until
 			// Initialize runs again.
 			_lockMusicSwitch = noMoreChange;
            SnapshotTransit(snapshot, TRANSITION_TIME_IMMEDIATE);
		}


        static int MusicTypeToIndex(MusicType type)
        {
            return (int)type;
        }

        /// <summary>
        /// A type with no registered group, such as INVALID, plays nothing.
        /// </summary>
        void PlayMultiAudioSource(MusicType type)
        {
            MultipleAudioSourceController source;
            _mapMultiAudioSources.TryGetValue(type, out source);
            if (source != null)
            {
                source.PlayAllSubAudio();
            }
        } // void PlayMultiAudioSource(MusicType type)

        void StopAllMultiAudioSource()
        {
            foreach (var key in _mapMultiAudioSources.Keys)
            {
                _mapMultiAudioSources[key].StopAllSubAudio();
            }
        } // void StopAllMultiAudioSource()

        void StopAllButMultiAudioSource(MusicType type)
        {
            foreach (var key in _mapMultiAudioSources.Keys)
            {
                if (type != key)
                {
                    _mapMultiAudioSources[key].StopAllSubAudio();
                }
            }
        } // void StopAllButMultiAudioSource(MusicType type)

        IEnumerator MusicSwitchHelperCoroutine(MusicType type, float delay)
        {
            yield return new WaitForSeconds(delay);
            // A music chosen since (silence too) supersedes this one.
            if (type != _nextMusicType) yield break;
            // Play on a group already playing restarts its sources; the group being played is
            // skipped by the stop loop that follows.
            PlayMultiAudioSource(type);
            StopAllButMultiAudioSource(type);
            yield return null;
        }

    }

}
