/*
 * Makes the climber fall on the first hit by a falling object and plays a stone-hit sound, then
 * removes this component so later hits do nothing.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame {
public class PlayerCollisionHandler : MonoBehaviour {

	private ClimberController _climber;
	public ClimberController Climber {
		set { _climber = value; }
	}
	
	private AudioSource _theAudioSource;
	private AudioSource TheAudioSource
	{
		get
		{
			if (_theAudioSource == null) {
				_theAudioSource = SFXSingleShotAcessor.GetAudioSingleShotSource(SFXSingleShotAcessor.Type.STONE_HIT);
			}
			return _theAudioSource;
		}
	}

	
	void OnCollisionEnter(Collision collision) {
		if (_climber == null) {
			return;
		}
		
		if (collision.gameObject.CompareTag( ClimberGameTags.FALLING_OBJECT )) {
			
			// TheAudioSource is evaluated before the argument, so the backing field is loaded when
			// its clip is read.
			TheAudioSource.PlayOneShot( _theAudioSource.clip );
			
			_climber.Fall();
			Object.Destroy(this);
		}
	}
}
}
