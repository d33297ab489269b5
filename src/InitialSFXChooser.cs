/*
 * Picks the scene's looping SFX snapshot in Start, then clears the SFX volume override once, on
 * the first frame the user is engaged, with _resetDone stopping any repeat.
 */
using UnityEngine;
using UnityEngine.Audio;


namespace midafen.braneria.ClimberGame
{
	public class InitialSFXChooser : MonoBehaviour
    {
		public SFXSnapshotsController.SFXSnapshotType type;

		private bool _resetDone = false;

		void Start()
		{
			SFXSnapshotsController.ChooseSFXLoop(type);
		}

		void Update ()
		{
			if (!_resetDone)
			{
				if (UserEngagement.UserEngaged) {
					_resetDone = true;
					AudioMixerController.SingletonAcrossScenesInstance.SFXVolumeReset();
				}
			}
		}
	}


}
