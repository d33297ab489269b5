/*
 * Drives one reach toward a given hold. It picks a hand and runs a reach coroutine followed by a
 * pull coroutine as the serial steps of PoseStateBehaviour. The reach moves the hand's IK
 * interaction point to the hold while easing the IK weights, reach weights and look-at target. The
 * pull then ramps the grab pose, sets the holding flags and parents the point to the hold. The
 * chosen HandMotionType is stored on the poser, where it selects the next state and biases the
 * next hand choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;

namespace midafen.braneria.ClimberGame
{
	//ReachPoseState handles a following whole motion;
	//mid-air state -> reaching for a new hold -> reached and pulling
	//We can see this state as a tightly coupled states.
	//Inside the state, it manages actions by self coroutine to transit correctly among the substates.
	public class ReachPoseState : PoseStateBehaviour {
		/// <summary>
		/// Pose roots for the current reach, set per side in HelperReachCoroutine: neutral while
		/// reaching, grab once the reach ends.
		/// </summary>
		private Transform _handNeutralPose;
		private Transform _handGrabPose;
		private HoldController _hold;
		private HoldsManager _holdsManager;

		private float _lookAtDuration; //To keep looking at hands before closing hands.
		/// <summary>
		/// Mirrors the reach's elapsed time, so the look-at blend, divided by _lookAtDuration,
		/// saturates after 0.25 s even while the hand is still moving.
		/// </summary>
		private float _lookAtCumTime;
		private ClimberPoser _poser;

		/// <summary>
		/// Divisors of a distance that give step durations in seconds, e.g. a 0.7 gap at reachSpeed
		/// 1.4 gives a 0.5 s reach.
		/// </summary>
		public float reachSpeed = 1.4f;
		public float pullSpeed = 0.5f;
		public float additional_pulldown = 1.5f;

		/// <summary>
		/// LEFT and RIGHT lead to a reach then a pull, both TOO_FAR values lead to a look-only
		/// step, and NO_FREE_HAND leads to no step.
		/// </summary>
		public enum HandMotionType {
			LEFT,
			RIGHT,
			LEFT_TOO_FAR,
			RIGHT_TOO_FAR,
			NO_FREE_HAND
		}

		public ReachPoseState (ClimberPoser poser, int taskId, HoldsManager holdsManager, HoldController hold)
			: base (poser, taskId) {
			_poser = poser;
			_hold = hold;
			_lookAtDuration = 0.25f;
			_lookAtCumTime = 0f;
			_holdsManager = holdsManager;
			// Invoked from Done after the serial steps end; Abort never invokes it, and AbortAll
			// stops a pending Done.
			base.onSerialTaskDoneDelegate += () => {
				holdsManager.UnlockHoldSwitch ();
			};
		}

		public override List<IEnumerator> MakeParallelCoroutines () {
			return new List<IEnumerator> (); //create empty list
		}

		public override List<IEnumerator> MakeSerialCoroutines() {
			HandMotionType type = GetHandMotionType (_hold);
			// Stored before any step runs; GetNextStateLateUpdate and the next IsPreferLeftHand
			// read it.
			poser.lastHandMotionType = type;

			//To make joint between right hand and _hold.targetpoint in general while ignoring
			//the claiming hand's difference between its palm, and grabbing one
			HandEffector handEffector = null;
			HandEffector anotherHandEffector = null;
			switch (type) {
			case HandMotionType.LEFT:
				handEffector = poser.climber.leftHandEffector;
				anotherHandEffector = poser.climber.rightHandEffector;
				break;
			case HandMotionType.RIGHT:
				handEffector = poser.climber.rightHandEffector;
				anotherHandEffector = poser.climber.leftHandEffector;
				break;
			// Out of reach: the effectors stay null, so the else branch below only turns the look
			// toward the hold over 0.65 s.
			case HandMotionType.LEFT_TOO_FAR:
			case HandMotionType.RIGHT_TOO_FAR:
				break;
			// NO_FREE_HAND: an empty list lets Done run at once, leading to IDLE.
			default:
				return new List<IEnumerator> (); //create empty list
			}
			if (handEffector != null) {
				float handsDistance = Vector3.Distance (_hold.transform.position, handEffector.interactionPoint.position);
				// Vertical gap from the hold to the other hand; the reach coroutine receives this
				// as handsDistance and feeds it to the reach curve.
				float verticalHandDistance = Mathf.Abs(_hold.transform.position.y - anotherHandEffector.interactionPoint.position.y);
				poser.lastVerticalHandDistance = _hold.transform.position.y - handEffector.interactionPoint.position.y;
				poser.lastHorizontalHandDistance = _hold.transform.position.x - handEffector.interactionPoint.position.x;

				List<IEnumerator> coroutines = new List<IEnumerator> ();
				coroutines.Add(HelperReachCoroutine (_hold, handEffector, poser.climber.lookAtIK, verticalHandDistance, handsDistance / reachSpeed));
				coroutines.Add(HelperPullCoroutine (_hold, handEffector, handsDistance / pullSpeed));
				return coroutines;
			} else {
				List<IEnumerator> coroutines = new List<IEnumerator> ();
				coroutines.Add(HelperLookAtOnlyCoroutine(_hold, poser.climber.lookAtIK, 0.65f));
				return coroutines;
			}
		}

		public override PoseStateMachine.StateEnum GetNextStateUpdate () {
			return PoseStateMachine.StateEnum.IDLE;
		}
		/// <summary>
		/// HANG only after a real left or right reach; look-only and no-hand runs return to IDLE.
		/// </summary>
		public override PoseStateMachine.StateEnum GetNextStateLateUpdate () {
			if (poser.lastHandMotionType == HandMotionType.LEFT || poser.lastHandMotionType == HandMotionType.RIGHT) {
				return PoseStateMachine.StateEnum.HANG;
			} else {
				return PoseStateMachine.StateEnum.IDLE;
			}
		}

		/// <summary>
		/// weight passes 1 after secToComplete seconds; the last frame has weight above 1, which
		/// Lerp clamps, so the target lands exactly on the hold.
		/// </summary>
		private IEnumerator HelperLookAtOnlyCoroutine(HoldController hold, LookAtIK lookAtIk, float secToComplete) {
			float weight = 0f;
			float lookCumTime = 0f;
			Vector3 lookAtTargetInitPos = lookAtIk.solver.target.position;
			while (weight <= 1f) {
				lookCumTime += Time.deltaTime;
				weight = lookCumTime/secToComplete;
				lookAtIk.solver.target.position = Vector3.Lerp (lookAtTargetInitPos, hold.targetPoint.position, weight);
				yield return null;
			}
		}

		//hold and effector are of the hand
		private IEnumerator HelperReachCoroutine (HoldController hold, HandEffector effector, LookAtIK lookAtIk, float handsDistance,
		                                          float secToComplete) { 
			// Kept fixed so each frame interpolates from the start rather than from the moving
			// point.
			Vector3 initInteractionObjWorldPos = effector.interactionPoint.position;
			// The hand stays in transit until the pull coroutine swaps these flags back at its
			// end.
			poser.UnsetHoldingFlag (effector);
			poser.SetTransitioningFlag (effector);

			float reachCumTime = 0f;

			//Specify left-right
			Vector3 wristOffset = Vector3.zero;
			if (effector.IsLeftHand ()) {
				_handNeutralPose = poser.climber.handPoseDispatcher.leftHandNeutral;
				_handGrabPose = poser.climber.handPoseDispatcher.leftHandGrabEdge;
				wristOffset = poser.climber.handPoseDispatcher.leftHandGrabEdgeOffset;
			} else {                         
				_handNeutralPose = poser.climber.handPoseDispatcher.rightHandNeutral;
				_handGrabPose = poser.climber.handPoseDispatcher.rightHandGrabEdge;
				wristOffset = poser.climber.handPoseDispatcher.rightHandGrabEdgeOffset;
			}

			float positionWeightInit = effector.ikeffector.positionWeight;
			float reachWeightLeftInit = poser.fbik.solver.leftArmChain.reach;
			float reachWeightRightInit = poser.fbik.solver.rightArmChain.reach;

			//upper hold
			float minHandWeight;
			float minReachLeftWeight;
			float minReachRightWeight;
			float maxReachLeftWeight;
			float maxReachRightWeight;

			// Hold above the reaching body part: reach weights first drop to 80% of their start,
			// then rise by the curve value, clamped to 1; e.g. a start of 0.5 and a curve of 0.3
			// give 0.4, then up to 0.7.
			if (ClimberPoser.IsVec1AboveVec2 (hold.targetPoint.position, effector.bodyPart.transform.position)) { 
	
				minHandWeight = 0.25f; //By lowering hand weight, hands can align with the hold.
				float curveEval = poser.armIKReachCurve.Evaluate (handsDistance / 0.85f); 
				minReachLeftWeight = reachWeightLeftInit * 0.8f;
				minReachRightWeight = reachWeightRightInit * 0.8f; 
				maxReachLeftWeight = Mathf.Clamp01 (minReachLeftWeight + curveEval);
				maxReachRightWeight = Mathf.Clamp01 (minReachRightWeight + curveEval);

			} else { //lower hold
				// Lower hold: min equals max, so the reach settles at 0.4 through the second
				// phase.
				minHandWeight = 0.75f ;
				minReachLeftWeight = 0.4f;
				minReachRightWeight = 0.4f;
				maxReachLeftWeight = minReachLeftWeight;
				maxReachRightWeight = minReachRightWeight;
			}

			//for looking at motion
			float weight = 0f;
			Vector3 lookAtTargetInitPos = lookAtIk.solver.target.position;

			//Pose poser for turning hands into grabbing from palms to fist
			effector.handPoser.weight = 0f;
			// The neutral pose blends in during the reach; the grab pose is installed only after
			// the loop.
			effector.handPoser.poseRoot = _handNeutralPose;

			while (weight <= 1f) {

				reachCumTime += Time.deltaTime;
				_lookAtCumTime = reachCumTime;
				weight = reachCumTime/secToComplete;

				float ikHandWeight;
				// Both phases take the overall weight as Lerp t, so the second phase starts 55% of
				// the way from the minimum, e.g. min 0.25 and a default of 1 give 0.66 there.
				if (weight < .55f) {
					//reach
					ikHandWeight = Mathf.Lerp (positionWeightInit, minHandWeight, weight);
					poser.fbik.solver.leftArmChain.reach = Mathf.Lerp (reachWeightLeftInit, minReachLeftWeight, weight);
					poser.fbik.solver.rightArmChain.reach = Mathf.Lerp (reachWeightRightInit, minReachRightWeight, weight);

				} else {
					//pose
					ikHandWeight = Mathf.Lerp (minHandWeight, ClimberPoser.ikWeightDefault, weight);
					poser.fbik.solver.leftArmChain.reach = Mathf.Lerp (minReachLeftWeight, maxReachLeftWeight, weight);
					poser.fbik.solver.rightArmChain.reach = Mathf.Lerp (minReachRightWeight, maxReachRightWeight, weight);
				}

				effector.ikeffector.positionWeight = ikHandWeight;
				effector.ikeffector.rotationWeight = ikHandWeight;

				// Straight-line path from the start to the hold's target plus this hand's wrist
				// offset.
				effector.interactionPoint.position = initInteractionObjWorldPos + Vector3.Lerp (
					                                     Vector3.zero,
					                                     hold.targetPoint.position + wristOffset - initInteractionObjWorldPos,
					                                     weight);

				// The look reaches the hold within _lookAtDuration, ahead of any longer reach.
				lookAtIk.solver.target.position = Vector3.Lerp (
					lookAtTargetInitPos,
					hold.targetPoint.position + wristOffset,
					Mathf.Clamp01 (_lookAtCumTime / _lookAtDuration)
				);

				effector.handPoser.weight = weight;
				if (effector.handPoser != null) {
					effector.handPoser.weight = weight;
				} //update pose
				poser.SetHumanoidPosition (false, 40f);
				yield return null;
			}

			// Resets the blend and swaps in the grab pose, which HelperPullCoroutine then ramps up
			// through handPoser.weight.
			effector.handPoser.weight = 0f;
			effector.handPoser.poseRoot = _handGrabPose;

			// Links hand and hold in the holds manager once the hand arrives, before the pull
			// starts.
			_holdsManager.AssociateEffectorToHold (effector, hold);
		}

		//this hole and effector are of/for the same hand
		private IEnumerator HelperPullCoroutine (HoldController hold, HandEffector effector, float secToComplete) {
			float pullWeight = 0f;
			// Stage one always uses 4.5 per second, about 0.22 s to pass 1; later pulling uses 4.5
			// when climbing upward and 6 otherwise, about 0.17 s.
			float pullSpeedInitMultiVH = 4.5f;
			float pullSpeedUpMultiH = 4.5f;
			float pullSpeedDownMultiH = 6f;
			float pullMultiStage1 = pullSpeedInitMultiVH;
			float pullMultiStage2;
			if (poser.IsClimbingUpward ()) {
				pullMultiStage2 = pullSpeedUpMultiH;
			} else {
				pullMultiStage2 = pullSpeedDownMultiH;
			}

			bool didEarlyBreak = false;


			while (pullWeight <= 1f) {
				// Either condition ends stage one early and sets didEarlyBreak, leaving pullWeight
				// at or below 1 for the catch-up loop below.
				if (poser.IsHandReachedOrIrrelevant ()) {
					didEarlyBreak = true;
					break;
				}
				if (poser.willTopple ()) {
					didEarlyBreak = true;
					break;
				}
				pullWeight += Time.deltaTime * pullMultiStage1;
				poser.SetHumanoidPosition (false, 7f);
				yield return null;
			}
			PlaySound (); //2 sounds arise

			float handWeight = 0f; //Weight for changing kinds of IKEffector, moving for seizing. 
			while (handWeight <= 1f) {
				if (!didEarlyBreak && pullWeight <= 1f) {
					pullWeight += Time.deltaTime * pullMultiStage2;
					poser.SetHumanoidPosition (false, 7.2f);
				}
				if (!didEarlyBreak && poser.willTopple ()) {
					didEarlyBreak = true;
				}

				handWeight += Time.deltaTime * 4.5f;
				effector.handPoser.weight = handWeight;

				yield return null;
			}

			// After an early break the rest of the pull resumes at the stage-two rate once the
			// grip is done; each frame advances before the topple check, so at least one step is
			// taken.
			if (didEarlyBreak) {
				if (pullWeight <= 1f) {
					while (pullWeight <= 1f) {
						pullWeight += Time.deltaTime * pullMultiStage2;
						poser.SetHumanoidPosition (false, 8f);
						if (poser.willTopple ()) {
							didEarlyBreak = true;
							break;
						}
						yield return null;
					}
				}
			}

			// Replaces the in-transit flag set by the reach with the holding flag.
			poser.UnsetTransitioningFlag (effector);
			poser.SetHoldingFlag (effector);

			//assume that user's fist is placed at stone's edge.
			//so FK foot and IK hand are base one the same hold.
			effector.interactionPoint.parent = hold.interactionPointparent; //Additional attachment of hand and FK foot.

			// Listeners run last, after the interaction point is parented under the hold so the
			// hand follows it.
			if (hold.OnHandAttachDelegate != null) {
				hold.OnHandAttachDelegate ();
			}
		}

		private void PlaySound() {
			_poser.climber.HandToHoldAudioRR.PlayOnceRoundRobin();
			_poser.climber.GruntingAudioRR.PlayOnceRoundRobin();
		}

		/// <summary>
		/// A held hold gives NO_FREE_HAND; otherwise the preferred hand is used if CanReachByHand
		/// allows it or the hold has noInteraction set, and if not, that side's TOO_FAR is
		/// returned.
		/// </summary>
		private HandMotionType GetHandMotionType (HoldController hold) {
			if (ClimberPoser.IsNotHeld (hold)) {
				if (IsPreferLeftHand (hold)) {
					if (_holdsManager.CanReachByHand (hold) || hold.noInteraction) {
						return HandMotionType.LEFT;
					} else {
						return HandMotionType.LEFT_TOO_FAR;
					}
				} else { //prefer right hand
					if (_holdsManager.CanReachByHand (hold) || hold.noInteraction) {
						return HandMotionType.RIGHT;
					} else {
						return HandMotionType.RIGHT_TOO_FAR;
					}
				}
			} else {
				return HandMotionType.NO_FREE_HAND;
			}
		}

		/// <summary>
		/// With both hands holding, a hold vertically in line with a hand picks that hand, then a
		/// hold outside a hand's side picks that hand; next it alternates from the last motion if
		/// reachable, and finally it falls back to the hip side.
		/// </summary>
		private bool IsPreferLeftHand (HoldController hold) {
			if (poser.AreBothHandsHolding ()) { //not inclusive case.
				//1.If it's indeed vertically line with a hand?
				if (ClimberPoser.IsVec1VerticallyInLineWithVec2 (
					    hold.targetPoint.position, 
					    poser.climber.leftHandBone.transform.position)) {
					return true;
				} else if (ClimberPoser.IsVec1VerticallyInLineWithVec2 (
					           hold.targetPoint.position,
					           poser.climber.rightHandBone.transform.position)) {
					return false;
				}

			
				//2. Is it's already the left/right hand is stably at the left/right side of the midline?
				if (ClimberPoser.IsVec1LeftOfVec2 (hold.targetPoint.position, poser.climber.leftHandBone.transform.position)) {
					return true;
				} else if (ClimberPoser.IsVec1RightOfVec2 (hold.targetPoint.position, poser.climber.rightHandBone.transform.position)) {
					return false;
				}

				//3. Try move the other hand (if not too far)
				if (poser.lastHandMotionType == HandMotionType.LEFT && _holdsManager.CanReachByHand (hold)) {
					return false;
				} else if (poser.lastHandMotionType == HandMotionType.RIGHT && _holdsManager.CanReachByHand (hold)) {
					return true;
				}
				return IsPreferLeftHandByHipPos (hold);
			} else if (poser.IsLeftHandHolding ()) {
				if (ClimberPoser.IsVec1LeftOfVec2 (hold.targetPoint.position, poser.climber.leftHandBone.transform.position)) { //left hand is already holding
					return true;
				} else {
					return false;
				}
			} else if (poser.IsRightHandHolding ()) {
				if (ClimberPoser.IsVec1RightOfVec2 (hold.targetPoint.position, poser.climber.rightHandBone.transform.position)) { //right hand is already holding
					return false;
				} else {
					return true;
				}
			} else {
				// No hand holding: alternate from the last motion, or else decide by hip side.
				if (poser.lastHandMotionType == HandMotionType.LEFT) {
					return false;
				} else if (poser.lastHandMotionType == HandMotionType.RIGHT) {
					return true;
				}
				return IsPreferLeftHandByHipPos (hold);
			}
		}

		private bool IsPreferLeftHandByHipPos (HoldController hold) {
			return ClimberPoser.IsVec1LeftOfVec2 (hold.targetPoint.position, poser.climber.hipBone.transform.position);
		}
	}
}
