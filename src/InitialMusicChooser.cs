/*
 * Picks the scene's starting music after a short delay and, once the user is engaged, clears the
 * music volume override on the shared mixer controller. Start launches a coroutine that waits
 * _initialDelay, polls while WaitConditions returns true (capped by _waitForceTimeout), then hands
 * initMusic to the static MusicSnapshotsController.ChooseMusic. Update checks UserEngagement every
 * frame until that reset has run once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;


namespace midafen.braneria.ClimberGame {
	
	public class InitialMusicChooser : MonoBehaviour
    {
        public MusicSnapshotsController.MusicType initMusic;

        private float _initialDelay = 0.2f;
        private float _waitPollInterval = 0.2f;
		private float _waitForceTimeout = 90.0f; // 90sec.

		private bool _resetDone = false;

        void Start ()
		{
			StartCoroutine(MusicChooseHelperCoroutine(initMusic));
        }

		void Update ()
		{
			if (!_resetDone)
			{
				if (UserEngagement.UserEngaged) {
					_resetDone = true;
					AudioMixerController.SingletonAcrossScenesInstance.MusicVolumeReset();
				}
			}
		}

		bool WaitConditions ()
		{
			return false;
		}

        IEnumerator MusicChooseHelperCoroutine(MusicSnapshotsController.MusicType type)
        {
            yield return new WaitForSeconds(_initialDelay);
			for (float _cumWait = 0.0f; WaitConditions() && _cumWait < _waitForceTimeout; _cumWait += Time.deltaTime)
				yield return new WaitForSeconds(_waitPollInterval);
            MusicSnapshotsController.ChooseMusic(initMusic);
            yield return null;
        }


	}


}
