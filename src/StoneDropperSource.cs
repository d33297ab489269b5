/*
 * A trigger zone that asks the game controller's StoneDropper for a drop when the player enters
 * while the user is engaged. The drop comes after delay seconds, at screen weight position. Only
 * one drop runs at a time: _inProgress is set on trigger and cleared only by OnDropped or
 * OnCanceled, after intervalBeforeNext seconds. A limit of 0 means unlimited.
 */
using UnityEngine;
using System.Collections;

namespace midafen.braneria.ClimberGame


{
	public class StoneDropperSource :
		MonoBehaviour,
		DropperSourceInterface
	{
		public int limit;
		public float delay;
		public float position;
		public float interval;
		public bool showHint;

		float _defaultPosition = 0.5f;
		float _defaultInterval = 8.0f;

		StoneDropper _stoneDropper = null;

		/// <summary>
		/// Zero settings are replaced on first use: interval 0 becomes 8 seconds and position 0
		/// becomes 0.5, so an exact left-edge weight cannot be set.
		/// </summary>
		void InitAsNeeded ()
		{
			if (_stoneDropper == null) {
				_stoneDropper =
					GameObject.FindGameObjectWithTag
					(ClimberGameTags.GAME_CONTROLLER).GetComponent<StoneDropper> ();
			}
			if (limit == 0) {
				_unlimited = true;
			}
			if (interval == 0f) {
				interval = _defaultInterval;
			}
			if (position == 0f) {
				position = _defaultPosition;
			}
		}

		bool _inProgress = false;

		bool _unlimited = false;
		int _count = 0;

		void OnTriggerEnter (Collider other)
		{
			if (! ShouldBeEngaged ()) {
				return;
			}
			InitAsNeeded ();
			// With limit 2, the first two player entries that find no drop in progress start drops
			// and later ones are ignored. Each entry counts when its drop starts, even if that
			// drop is later cancelled.
			if (other.CompareTag (ClimberGameTags.PLAYER)) {
				if (! _inProgress) {
					if (_unlimited || _count < limit) {
						_inProgress = true;
						++_count;
						StartCoroutine (DropCoroutine(position, delay, interval));
					}
				}
			}

		}

		IEnumerator DropCoroutine (float screenXWeight, float delay, float intervalBeforeNext)
		{
			yield return new WaitForSeconds (delay);
			_stoneDropper.Drop (
				screenXWeight, Quaternion.identity, this, intervalBeforeNext, showHint);
			yield return null;
		}

		public void OnDropped (float screenXWeight, float intervalBeforeNext)
		{
			StartCoroutine (PostDropCoroutine (screenXWeight, intervalBeforeNext));
		}

		public void OnCanceled (float intervalBeforeNext)
		{
			StartCoroutine (PostCancelCoroutine (intervalBeforeNext));
		}

		IEnumerator PostDropCoroutine (float screenXWeight, float intervalBeforeNext)
		{
			yield return new WaitForSeconds (intervalBeforeNext);
			_inProgress = false;
			yield return null;
		}

		IEnumerator PostCancelCoroutine (float intervalBeforeNext)
		{
			yield return new WaitForSeconds (intervalBeforeNext);
			_inProgress = false;
			yield return null;
		}

		bool ShouldBeEngaged ()
		{
			return UserEngagement.UserEngaged;
		}

	}
}
