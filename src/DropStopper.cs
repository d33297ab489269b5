/*
 * Forwards a pointer press on this object to the game controller's StoneDropper, passing this
 * object as a clicked caution sign.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace midafen.braneria.ClimberGame
{
	public class DropStopper : MonoBehaviour, IPointerDownHandler {

		private StoneDropper _stoneDropper;

		// Use this for initialization
		void Start () {
			// Needs an object tagged GAME_CONTROLLER that carries a StoneDropper.
			_stoneDropper = GameObject.FindGameObjectWithTag (ClimberGameTags.GAME_CONTROLLER).GetComponent<StoneDropper> ();
		}

		public void OnPointerDown (PointerEventData eventData)
		{
			_stoneDropper.AddClickedCautionSign (this.gameObject);
		}	
	}
}
