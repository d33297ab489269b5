/*
 * Tracks the interactive holds: which are in hand or foot reach and which an effector holds. Start
 * registers each child HoldController not flagged noInteraction, which gives that hold its
 * manager. Each Update, unless the game is complete, sends at most one queued click to the poser
 * and locks switching until UnlockHoldSwitch. It also rebuilds the confirmed hand-reach set.
 * Effector links are stored on both the hold and the effector, and the release methods undo both
 * sides.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace midafen.braneria.ClimberGame {
	public class HoldsManager : MonoBehaviour
	{
		public ParticleEffectPool highlightEffectNormalPool;
		public ParticleEffectPool highlightEffectFinalPool;

		ClimberPoser _poser;

		HashSet<HoldController> _holds;

		HashSet<HoldController> _holdsHandInRange;
		/// <summary>
		/// This set is fed by hold trigger events, and _holdsHandInRange is the subset the poser
		/// can reach, recomputed every frame.
		/// </summary>
		HashSet<HoldController> _holdsHandPotensialInRange;

		HashSet<HoldController> _holdsLeftFootInRange;
		HashSet<HoldController> _holdsRightFootInRange;
		
		HashSet<HoldController> _holdsInUse;

		GameObject _gameController;

		// When true, disallow the key action that change the selection of hold.
		// The reason is that the key event often interfere with the animation.
		bool _holdSwitchLocked;

		Queue<HoldController> _holdCandidateQueue;

		void Start ()
		{
			_gameController = GameObject.FindGameObjectWithTag (ClimberGameTags.GAME_CONTROLLER);
			_poser = _gameController.GetComponent<ClimberPoserAccessor> ().poser;

			_holds = new HashSet<HoldController> ();

			_holdsHandInRange = new HashSet<HoldController>();
			_holdsHandPotensialInRange = new HashSet<HoldController>();

			_holdsLeftFootInRange = new HashSet<HoldController>();
			_holdsRightFootInRange = new HashSet<HoldController>();

			_holdsInUse = new HashSet<HoldController> ();

			_holdCandidateQueue = new Queue<HoldController> (5);

			foreach (HoldController hold in GetComponentsInChildren<HoldController>()) {
				if (! hold.noInteraction) {
					Register (hold);
				}
			}
		}

		void Update ()
		{
			if (_poser.climber.IsGameComplete) {
				return; // Nothing to do for the rest ...
			}

			// The lock is set before Reach. While it holds, clicks still queue but none is
			// dequeued until UnlockHoldSwitch runs.
			if (! _holdSwitchLocked && _holdCandidateQueue.Count > 0) {
				LockHoldSwitch ();
				HoldController hold = _holdCandidateQueue.Dequeue ();
				_poser.Reach (hold);
			}

			UpdateHandReachable ();
		}

		public void UnlockHoldSwitch ()
		{
			_holdSwitchLocked = false;
		}

		void LockHoldSwitch ()
		{
			_holdSwitchLocked = true;
		}

		public void AddHoldCandidate (HoldController hold)
		{
			if (! _holdCandidateQueue.Contains (hold)) {
				_holdCandidateQueue.Enqueue (hold);
			}
		}

		public HashSet<HoldController> HoldsInUse {
			get {
				return _holdsInUse;
			}
		}

		public void Register (HoldController hold)
		{
			hold.HoldsManager = this;
			_holds.Add (hold);
		}

		public HoldController[] GetHolds ()
		{
			HoldController[] ret = new HoldController[_holds.Count];
			// Returns a fresh array in the HashSet's unspecified order.
			_holds.CopyTo (ret);
			return ret;
		}

		void UpdateHandReachable ()
		{
			// Every flag from the last pass is cleared first. So after a trigger exit, a hold is
			// not re-added and stays unreachable.
			foreach (HoldController hold in _holdsHandInRange) {
				hold.IsReachableByHands = false;
			}
			_holdsHandInRange.Clear ();
			
			foreach (HoldController hold in _holdsHandPotensialInRange) {
				if (_poser.IsHandReachable (hold)) {
					hold.IsReachableByHands = true;
					_holdsHandInRange.Add (hold);
				} else {
					hold.IsReachableByHands = false;
					_holdsHandInRange.Remove (hold);
				}
			}
		}

		public bool CanReachByHand (HoldController hold)
		{
			return _holdsHandInRange.Contains (hold);
		}

		/// <summary>
		/// HashSet ignores a duplicate add, so repeated trigger enters record the hold once, and
		/// each Remove returns whether it was present.
		/// </summary>
		public void AddHoldsHandPotentialInRange (HoldController hold)
		{
			_holdsHandPotensialInRange.Add (hold);
		}

		public bool RemoveHoldsHandPotentialInRange (HoldController hold)
		{
			return _holdsHandPotensialInRange.Remove (hold);
		}
		
		public int HoldsHandPotentialInRangeCount ()
		{
			return _holdsHandPotensialInRange.Count;
		}
		
		public HoldController[] GetHoldsLeftFootInRange ()
		{
			HoldController[] ret = new HoldController[_holdsLeftFootInRange.Count];
			_holdsLeftFootInRange.CopyTo (ret);
			return ret;
		}

		public void AddHoldsLeftFootInRange (HoldController hold)
		{
			_holdsLeftFootInRange.Add (hold);
		}

		public bool RemoveHoldsLeftFootInRange (HoldController hold)
		{
			return _holdsLeftFootInRange.Remove (hold);
		}
		
		public int HoldsLeftFootInRangeCount ()
		{
			return _holdsLeftFootInRange.Count;
		}
		
		public HoldController[] GetHoldsRightFootInRange ()
		{
			HoldController[] ret = new HoldController[_holdsRightFootInRange.Count];
			_holdsRightFootInRange.CopyTo (ret);
			return ret;
		}
		
		public void AddHoldsRightFootInRange (HoldController hold)
		{
			_holdsRightFootInRange.Add (hold);
		}
		
		public bool RemoveHoldsRightFootInRange (HoldController hold)
		{
			return _holdsRightFootInRange.Remove (hold);
		}

		public int HoldsRightFootInRangeCount ()
		{
			return _holdsRightFootInRange.Count;
		}

		public void AssociateEffectorToHold (AttachingEffector effector, HoldController hold)
		{
			// Releasing first unlinks the effector from its previous hold, so it is linked to one
			// hold at a time.
			ReleaseEffector (effector);
			if (effector is HandEffector) {
				hold.HandEffector = (HandEffector)effector;
			} else if (effector is FootEffector) {
				hold.FootEffector = (FootEffector)effector;
			}
			// An effector that is neither a hand nor a foot still gets hold set, and the hold is
			// marked in use.
			effector.hold = hold;
			_holdsInUse.Add (hold);
		}

		public void ReleaseEffector (AttachingEffector effector)
		{
			// effector.hold is cleared before ReleaseHold, so when ReleaseHold calls back into
			// here it finds hold null and the recursion ends.
			if (effector != null && effector.hold != null) {
				HoldController releasedHold = effector.hold;
				effector.hold = null;
				ReleaseHold (releasedHold);
			}
		}

		public void ReleaseHold (HoldController hold)
		{
			// A direct call on a hold with both effectors frees both. The foot still points here,
			// so the hand goes. ReleaseEffector(hand) then re-enters with only the foot linked,
			// which is released too, and the hold leaves the in-use set.
			if (hold != null) {
				AttachingEffector releasedEffector = null;
				// A hold with both effectors gives up its foot effector when that one has already let
				// go of it, else its hand effector; the other stays linked and keeps the hold in use.
				if (hold.HandEffector != null && (hold.FootEffector == null || hold.FootEffector.hold == hold)) {
					releasedEffector = hold.HandEffector;
					hold.HandEffector = null;
				} else if (hold.FootEffector != null) {
					releasedEffector = hold.FootEffector;
					hold.FootEffector = null;
				}

				// The hold stays in use while either effector remains linked.
				if (hold.HandEffector == null && hold.FootEffector == null) {
					_holdsInUse.Remove (hold);
				}

				ReleaseEffector (releasedEffector);
			}
		}
	}
}
