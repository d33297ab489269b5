/*
 * Moves a lever between two fixed local positions when a hand grabs the linked hold, and can
 * return it up after restoreTime seconds. _upPosition gates the grab callback, so the lever only
 * drops from the up state. The down coroutine chains the up coroutine when asked.
 */
using System.Collections;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class ElectricSwitchController : MonoBehaviour
	{
		public GameObject lever;
		public float smooth;
		public float restoreTime;
		public HoldController hold;
	
		private Vector3 _leverUpPos;
		private Vector3 _leverDownPos;
		private bool   _upPosition;

		// Use this for initialization
		void Start ()
		{
			_upPosition = true;
			_leverUpPos   = new Vector3 (0.92f ,  0f, 0.54f);
			_leverDownPos = new Vector3 (0.33f,   0f, 0.54f);
			// This overrides any smooth value set in the inspector.
			smooth = 0.25f;	
	
			// Runs on each hand attach, and only reacts while the lever is up and the hold has a
			// hand effector.
			hold.OnHandAttachDelegate +=
				() => {
					if (_upPosition == true && hold.HasHandEffector()) {
						LeverDown (restoreTime > 0);
					}
				};
		}
	
		public void LeverDown(bool backOn)
		{
			StartCoroutine (LeverDownCoroutine(backOn));
		}
	
		public void LeverUp(float delay)
		{
			StartCoroutine (LeverUpCoroutine(delay));
		}

		IEnumerator LeverDownCoroutine(bool backOn)
		{
			// The state is flipped as the motion starts, so a hand attaching mid-motion does not
			// start a second move.
			_upPosition = false;
			// The starting weight reflects progress already made; for example, x at 0.625 gives
			// (0.92-0.625)/0.59 = 0.5, and the up position gives 0.
			float weight = (_leverUpPos.x - lever.transform.localPosition.x) / (_leverUpPos.x - _leverDownPos.x);
			while (weight < 1f) {
				weight += Time.deltaTime * smooth;
				lever.transform.localPosition = 
					Vector3.Slerp(lever.transform.localPosition, 
					_leverDownPos,
					weight);
				yield return null;
			}
		
			// A positive restoreTime leads here, and LeverUp waits that long before raising the
			// lever.
			if (backOn == true) {
				LeverUp(restoreTime);
			}
		}
	
		IEnumerator LeverUpCoroutine(float delay)
		{
			if (delay > 0) {
				yield return new WaitForSeconds (delay);
			}

			// This is the same progress measure mirrored: 0 at the down x and 1 at the up x.
			float weight = (lever.transform.localPosition.x - _leverDownPos.x) / (_leverUpPos.x - _leverDownPos.x);
			while (weight < 1f) {
				weight += Time.deltaTime * smooth;
				lever.transform.localPosition = 
					Vector3.Slerp(lever.transform.localPosition, 
					_leverUpPos,
					weight);
				yield return null;
			}
			_upPosition = true;
		}

	}
}
