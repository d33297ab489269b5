/*
 * On start, switches music to silence and asynchronously loads the level whose name
 * ClimberUtils.MadLevelGetArgName returns.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class AsyncSceneDispatcher : MonoBehaviour {
		
		void Start ()
		{
			MusicSnapshotsController.ChooseMusic(MusicSnapshotsController.MusicType.SILENCE);
			MadLevelManager.MadLevel.LoadLevelByNameAsync (ClimberUtils.MadLevelGetArgName());
		}
	}

}
