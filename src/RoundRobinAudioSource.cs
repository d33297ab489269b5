/*
 * Plays clips through one AudioSource on the same object, stepping through the list in order, with
 * volume, pitch and stereo pan each drawn at random between the inspector limits for every shot.
 * When exclusive is set, a shot blocks further ones until a coroutine waits out the clip's length.
 * Start must run first, since it fetches the AudioSource and fills an empty clip list.
 */
using UnityEngine;
using System.Collections;

namespace midafen.braneria.ClimberGame
{

	public class RoundRobinAudioSource : MonoBehaviour
    {
        public AudioClip[] clips;
        public bool exclusive = true;
        public float volMin;
        public float volMax;
        public float pitchMin;
        public float pitchMax;
        public float panLeftMin;
        public float panRightMax;

        AudioSource _audioSource;
        int _RRindex = 0;
        bool _busy = false;

        void Start ()
        {
            Initialize();
        }

        void Initialize()
        {
            _busy = false;
            _audioSource = GetComponent<AudioSource>();
            _RRindex = 0;
            // An empty list falls back to the AudioSource's own clip, so round-robin play still
            // has one entry, which may itself be null.
            if (clips.Length == 0)
            {
                clips = new AudioClip[1];
                clips[0] = _audioSource.clip;
            }
        }

        public void PlayOnceRoundRobin()
        {
            if (_audioSource == null)
                return;

            // The index advances even when the shot is skipped because the source is busy or the
            // clip is null; with three clips, successive calls use 0, 1, 2, 0.
            PlayOnceRoundRobinAt(_RRindex);
            ++_RRindex;
            if (_RRindex >= clips.Length)
            {
                _RRindex = 0;
            }
        }

		/// <summary>
		/// There is no range check, so an index outside clips throws IndexOutOfRangeException.
		/// </summary>
		public void PlayOnceRoundRobinAt(int index)
		{
            PlayOnceWithClip(clips[index]);
		}

        public void PlayOnceWithClip(AudioClip clip)
        {
            if (exclusive && _busy)
            {
                return;
            }
            if (clip != null)
            {
                if (exclusive)
                {
                    _busy = true;
                }
                _audioSource.volume = Random.Range(volMin, volMax);
                _audioSource.pitch = Random.Range(pitchMin, pitchMax);
                _audioSource.panStereo = Random.Range(panLeftMin, panRightMax);
                _audioSource.PlayOneShot(clip);
                if (exclusive)
                {
                    // The wait lasts clip.length seconds of scaled game time, whatever pitch was
                    // drawn above.
                    StartCoroutine(WaitExclusivity(clip.length));
                }
            }
        }

        IEnumerator WaitExclusivity(float len)
        {
            yield return new WaitForSeconds(len);
            _busy = false;
        }

        public void PlayOnceAnyClip()
        {
            // If every clip is null, nothing plays.
            PlayOnceWithClip(FirstNoneNullAudioClip());
        }

        AudioClip FirstNoneNullAudioClip()
        {
            foreach (AudioClip clip in clips)
            {
                if (clip != null)
                    return clip;
            }
            return null;
        }
    }

}
