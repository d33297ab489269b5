/*
 * Registers its transform as a look-at candidate with the poser's overrider while the hands' reach
 * collider overlaps its trigger, and removes it on exit.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class LookAtOverrideTarget : MonoBehaviour 
	{
		private ClimberPoser _poser;

		void Start () 
		{
			_poser = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER).GetComponent<ClimberPoserAccessor>().poser;
		}

		void OnTriggerEnter(Collider other)
		{
			if( other.gameObject.name == HoldController.COLLIDER_NAME_REACHABILE_HANDS)  
			{
				_poser.TheLookAtOverrider.AddCandidate(transform);
			}
		}

		void OnTriggerExit(Collider other)
		{
			if( other.gameObject.name == HoldController.COLLIDER_NAME_REACHABILE_HANDS)  
			{
				_poser.TheLookAtOverrider.RemoveCandidate(transform);
			}
		}

	}
}
