/*
 * Plays the heartbeat clip repeatedly while turnedOn is set, with speed as the seconds between
 * beats. A coroutine polls every 0.75 s, starting or stopping the repeat coroutine only when
 * turnedOn changed since the last poll, so a toggle back and forth within one interval goes
 * unnoticed.
 */
using UnityEngine;
using System.Collections;

namespace midafen.braneria.ClimberGame {
public class HeartBeatSFXController : MonoBehaviour {

	public static readonly float HEARTBEAT_SPEED_MIN = 0.4f;
	public static readonly float HEARTBEAT_SPEED_MAX = 1f;

	public bool turnedOn;
	[Range(0.4f, 1f)]
	public float speed;
	
	private AudioSource _audioSource;
	private AudioSource TheAudioSource
	{
		get
		{
			// A null source is looked up again on each access.
			if (_audioSource == null) {
				_audioSource = SFXSingleShotAcessor.GetAudioSingleShotSource(SFXSingleShotAcessor.Type.HEART_BEAT);
			}
			return _audioSource;
		}
	}
	
	private ClimberController _climber;
	private IEnumerator _co;
	private float _lessFrequentInterval = 0.75f;
	private bool _prevTurnedOn;

	// Use this for initialization
	void Start () {
		
		GameObject gameController =  GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER);
		ClimberPoser climberPoser = gameController.GetComponent<ClimberPoserAccessor>().poser;
		
		_climber = climberPoser.climber;
		
		speed = HEARTBEAT_SPEED_MAX;
		
		StartCoroutine( LessFrequentUpdateCoroutine(_lessFrequentInterval) );
		_prevTurnedOn = turnedOn = false;
	}
	
	private IEnumerator LessFrequentUpdateCoroutine(float interval)
	{
		while (true) {
			LessFrequentUpdate();
			yield return new WaitForSeconds(interval);
		}
	}
	
	private void LessFrequentUpdate()
	{
		// Once the climber completes the game or falls, all coroutines stop, including this poll,
		// so the heartbeat does not resume.
		if (_climber.IsGameComplete || _climber.IsFallen ) {
			_prevTurnedOn = turnedOn = false;
			StopAllCoroutines();
			return;
		}

		if (turnedOn != _prevTurnedOn) {
			
			_prevTurnedOn = turnedOn;
			if (turnedOn) {
				_co = RepeatPlayCoroutine();
				StartCoroutine( _co );
			} else {
				if (_co != null ) {
					StopCoroutine( _co );
				}
			}
		}
	}
	
	private IEnumerator RepeatPlayCoroutine()
	{
		// The loop also ends by itself when turnedOn is cleared or no source is found.
		while(turnedOn && TheAudioSource != null) {
			TheAudioSource.PlayOneShot ( TheAudioSource.clip );
			yield return new WaitForSeconds(speed);
		}
	}
	
}
}
