/*
 * Groups the AudioSources under this object so they can be started or stopped together;
 * MusicSnapshotsController finds these components by their type field and drives them when music
 * changes.
 */
using UnityEngine;
using UnityEngine.Audio;


namespace midafen.braneria.ClimberGame
{
	public class MultipleAudioSourceController : MonoBehaviour
	{
        public MusicSnapshotsController.MusicType type;

		public AudioSource[] audioSources_runtime;
		void Start()
		{
			// Replaces any inspector value and includes sources on this object itself; until Start
			// runs, the play and stop loops see whatever the array held before.
			audioSources_runtime = transform.GetComponentsInChildren<AudioSource>();
		} // Use this for initialization

		public void PlayAllSubAudio () {
			foreach (var a in audioSources_runtime)
			{
				a.Play();
			}
		} // public void PlayAllSubAudio () {

		public void StopAllSubAudio () {
			foreach (var a in audioSources_runtime)
			{
				a.Stop();
			}
		} // public void StopAllSubAudio () {
	}


}
