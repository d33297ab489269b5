/*
 * Runs the hang pose: the climber's bones are driven from a physics pendulum ragdoll that hangs
 * from the hand handles, and the feet may step onto nearby holds. MakeSerialCoroutines supplies
 * the pendulum loop, which runs while IsSerialTaskActive holds. MakeParallelCoroutines supplies a
 * pull-down step and a feet-reach step, and the feet step waits for the _pullDownDone flag that
 * the pull-down sets. The pendulum loop builds or reuses the ragdoll and joins its hands to the
 * handles. Each frame it then blends the IK skeleton's rotations toward the ragdoll's and bobs the
 * left handle. Both next-state queries always answer IDLE.
 */
using UnityEngine;
using RootMotion.FinalIK;
using System;
using System.Collections;
using System.Collections.Generic;
using midafen.braneria.ClimberGame;

namespace midafen.braneria.ClimberGame
{
	public class HangPoseState : PoseStateBehaviour
	{

		// we know the node path of climber unfortunately, but no choice.
		private static readonly string PENDULUM_PATH_HANDL = "climber/hips/spine/spine-1/chest/chest-1/clavicle.L/deltoid.L/upper_arm.L/forearm.L/hand.L";
		/// <summary>
		/// SetupForRagdoll resolves each path with Transform.Find below the ragdoll root, so the
		/// ragdoll must contain every one of these bones.
		/// </summary>
		private static readonly string PENDULUM_PATH_HANDR = "climber/hips/spine/spine-1/chest/chest-1/clavicle.R/deltoid.R/upper_arm.R/forearm.R/hand.R";
		private static readonly string PENDULUM_PATH_PELVISTRANSFORM = "climber/hips";
		private static readonly string PENDULUM_PATH_SPINE_LOTRANSFORM = "climber/hips/spine";
		private static readonly string PENDULUM_PATH_SPINE_MIDTRANSFORM = "climber/hips/spine/spine-1/chest/chest-1";
		private static readonly string PENDULUM_PATH_LEFTTHIGHTRANSFORM = "climber/hips/thigh.L";
		private static readonly string PENDULUM_PATH_LEFTSHINTRANSFORM = "climber/hips/thigh.L/shin.L";
		private static readonly string PENDULUM_PATH_RIGHTTHIGHTRANSFORM = "climber/hips/thigh.R";
		private static readonly string PENDULUM_PATH_RIGHTSHINTRANSFORM = "climber/hips/thigh.R/shin.R";
		
		/// <summary>
		/// Filled by SetupForRagdoll on each pendulum run and read by both sync methods, so setup
		/// has to come first.
		/// </summary>
		private GameObject _pendulumHandL;
		private GameObject _pendulumHandR;
		private Transform _pendulumPelvisTransform;
		private Transform _pendulumSpineLoTransform;
		private Transform _pendulumSpineMidTransform;
		private Transform _pendulumLeftThighTransform;
		private Transform _pendulumLeftShinTransform;
		private Transform _pendulumRightThighTransform;
		private Transform _pendulumRightShinTransform;
		
		// variables for foot_reach
		private bool _pullDownDone = false;
		
		/// <summary>
		/// Supplies the foot hold candidates and records which effector holds which hold.
		/// </summary>
		private HoldsManager _holdsManager;
		
		/// <summary>
		/// Seconds: the short interval comes before the first foot step and pads the gap between
		/// feet, and the long one is the polling period while the pull-down is pending.
		/// </summary>
		private float _footMoveIntervalShort = 0.05f;
		private float _footMoveIntervalLong = 0.15f;
		/// <summary>
		/// A foot step aborts once the hip is less than this far above the target hold.
		/// </summary>
		private float _minFootToHipDistY = 0.5f;

		public HangPoseState(ClimberPoser poser, HoldsManager holdsManager, int taskId) : base(poser, taskId)
		{
			_holdsManager = holdsManager;
		}


			
		/// <summary>
		/// The feet coroutine waits on the flag the pull-down coroutine sets, so both must be
		/// returned together.
		/// </summary>
		public override List<IEnumerator> MakeParallelCoroutines()
		{
			List<IEnumerator> parallelCoroutines = new List<IEnumerator>();
			parallelCoroutines.Add(HelperPullDownCoroutine());
			parallelCoroutines.Add(HelperFeetReachCoroutine());
			return parallelCoroutines;
		}
		
		
		/// <summary>
		/// The pendulum loop is the only serial task, and its IsSerialTaskActive check also cuts
		/// short the foot reach loop.
		/// </summary>
		public override List<IEnumerator> MakeSerialCoroutines()
		{
			List<IEnumerator> serialCoroutines = new List<IEnumerator>();
			serialCoroutines.Add(HelperPendulumCoroutine());
			return serialCoroutines;
		}
		
		/// <summary>
		/// This state never picks a transition itself.
		/// </summary>
		public override PoseStateMachine.StateEnum GetNextStateUpdate()
		{
			return PoseStateMachine.StateEnum.IDLE;
		}
		
		public override PoseStateMachine.StateEnum GetNextStateLateUpdate()
		{
			return PoseStateMachine.StateEnum.IDLE;
		}
		
		
		#region fineTuned
		// run this coroutine after IK have finished to work.
		private IEnumerator HelperPendulumCoroutine()
		{
			// due to trigger timming, be sure to wait for trigger handle finished for input trying to detect buttomPressTriggerXXXX
			yield return new WaitForEndOfFrame();
				
			// Builds the ragdoll only on first use, but looks up the bone references on every run.
			SetupForRagdoll();
			
			// The left handle bobs through a band of ragdollHandMoveDist that starts half that
			// distance below the right handle's height at setup.
			float ragdollHandMoveSpeed = 0.18f;
			float ragdollHandMoveDist = 0.12f;
			
			float ragdollHandLYBase = poser.climber.RagdollRightHandHandle.transform.position.y - ragdollHandMoveDist/2;
			
			// With int arguments Range excludes the upper bound, so the divisor is 1, 2 or 3. With
			// 2, the handle sweeps 0.06 units at 0.09 units per second.
			int randomoInt = UnityEngine.Random.Range(1, 4);

			float weight = 0f;
			Vector3 vec3 = Vector3.zero;
			
			while(IsSerialTaskActive())
			{
				// At 1.4 per second the weight passes 1 after about 0.71 s, and from then on
				// rotations are copied outright instead of blended.
				weight += Time.deltaTime * 1.4f;
				
				SyncPlayerToRagdoll(weight);
				
				// Only the height is driven: x and z are read back from the handle each frame, so
				// physics keeps them.
				vec3.x = poser.climber.RagdollLeftHandHandle.transform.position.x;
				vec3.y = ragdollHandLYBase + Mathf.PingPong(Time.time*ragdollHandMoveSpeed/randomoInt, ragdollHandMoveDist/randomoInt);
				vec3.z = poser.climber.RagdollLeftHandHandle.transform.position.z;
				poser.climber.RagdollLeftHandHandle.transform.position = vec3;
				yield return null;
			}
			
			Debug.Log("<color=green>HelperPendulumCoroutine() << exit</color>");

			yield return null;
		}
		
		
		
		/// <summary>
		/// The ragdoll is created once per climber. A later hang reuses it and skips both the
		/// component stripping and the joining, because its joints already exist.
		/// </summary>
		private void SetupForRagdoll()
		{
			bool requireJoin = false;
			if(poser.climber.PendulumRagdoll == null)
			{
				requireJoin = true;
				
				poser.climber.MakePendulumRagdoll();
				
				// destroy all climber scripts (LeftFootController.cs, RightFootController.cs,ClimberController/cs and so on... we only need to animate.
				ClimberController cc = poser.climber.PendulumRagdoll.GetComponentInChildren<ClimberController>();
				if(cc != null)
				{
					float targetToKinematicTimeSecond = 4.8f;
					float toRagdollAnimTimeSecond = 3.5f;
					cc.TurnToKinematic(poser.climber.PendulumRagdoll, false, targetToKinematicTimeSecond, toRagdollAnimTimeSecond);
					cc.TurnToUseGravity(poser.climber.PendulumRagdoll, true);
					cc.RemoveComponentsFromRagdoll(poser.climber.PendulumRagdoll, 0);
					GameObject.Destroy(cc);
				}
				
				ClimberPoser p = poser.climber.PendulumRagdoll.GetComponentInChildren<ClimberPoser>();
				if(p != null)
				{
					p.SetIKWeight(0f, ClimberPoser.MASK_ALL);
					p.SetIKRotationWeight(0f, ClimberPoser.MASK_ALL);
					GameObject.Destroy(p);
				}
			}
			
			// Found again on every call, including reuse, so the references always point at the
			// current ragdoll's bones.
			_pendulumHandL = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_HANDL).gameObject;
			_pendulumHandR = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_HANDR).gameObject;
			
			_pendulumPelvisTransform = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_PELVISTRANSFORM);
			_pendulumSpineLoTransform = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_SPINE_LOTRANSFORM);
			_pendulumSpineMidTransform = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_SPINE_MIDTRANSFORM);
			
			_pendulumLeftThighTransform = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_LEFTTHIGHTRANSFORM);
			_pendulumLeftShinTransform = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_LEFTSHINTRANSFORM);
			_pendulumRightThighTransform = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_RIGHTTHIGHTRANSFORM);
			_pendulumRightShinTransform = poser.climber.PendulumRagdoll.transform.Find(PENDULUM_PATH_RIGHTSHINTRANSFORM);
			
			// initial fine tune
			SyncRagdollToPlayer();
			
			if(requireJoin)
			{
				// join player hand to pendulumHand
				Rigidbody ropeLink = _pendulumHandL.GetComponent<Rigidbody>();
				ropeLink.mass = 500f;
				FixedJoint joint = _pendulumHandL.AddComponent<FixedJoint>();
				
				// The handle is moved onto the ragdoll hand before connectedBody is set, so the
				// joint locks them with no offset. The right hand below follows the same order.
				poser.climber.RagdollLeftHandHandle.transform.position = _pendulumHandL.transform.position;
				joint.connectedBody = poser.climber.RagdollLeftHandHandle.GetComponent<Rigidbody>();
				
				// join player hand to pendulumHand
				Rigidbody ropeLink2 = _pendulumHandR.GetComponent<Rigidbody>();
				ropeLink2.mass = 500f;
				FixedJoint joint2 = _pendulumHandR.AddComponent<FixedJoint>();
				
				poser.climber.RagdollRightHandHandle.transform.position = _pendulumHandR.transform.position;
				joint2.connectedBody = poser.climber.RagdollRightHandHandle.GetComponent<Rigidbody>();
			}
		}
		
		/// <summary>
		/// Copies the IK skeleton's local spine and leg rotations onto the ragdoll, so the swing
		/// starts from the player's current pose. The pelvis is not copied here.
		/// </summary>
		private void SyncRagdollToPlayer()
		{
			_pendulumSpineLoTransform.localRotation = poser.fbik.references.spine[0].localRotation;
			_pendulumSpineMidTransform.localRotation = poser.fbik.references.spine[1].localRotation;
			
			_pendulumLeftThighTransform.localRotation = poser.fbik.references.leftThigh.localRotation;
			_pendulumLeftShinTransform.localRotation = poser.fbik.references.leftCalf.localRotation;
			_pendulumRightThighTransform.localRotation = poser.fbik.references.rightThigh.localRotation;
			_pendulumRightShinTransform.localRotation = poser.fbik.references.rightCalf.localRotation;
		}
		
		/// <summary>
		/// Each call lerps from the bone's current rotation, so the blend compounds: at weight 0.1
		/// a bone closes a tenth of its remaining gap, and later frames with larger weights close
		/// the rest faster. The pelvis is blended in world space, the other bones in local space.
		/// </summary>
		private void SyncPlayerToRagdoll(float weight)
		{
			// we take over character's transform
			if( weight < 1.0f)
			{
				poser.fbik.references.pelvis.rotation = Quaternion.Lerp(poser.fbik.references.pelvis.rotation, _pendulumPelvisTransform.rotation, weight);
				
				poser.fbik.references.spine[0].localRotation = Quaternion.Lerp(poser.fbik.references.spine[0].localRotation, _pendulumSpineLoTransform.localRotation, weight);
				poser.fbik.references.spine[1].localRotation = Quaternion.Lerp(poser.fbik.references.spine[1].localRotation, _pendulumSpineMidTransform.localRotation, weight);
				
				poser.fbik.references.leftThigh.localRotation = Quaternion.Lerp(poser.fbik.references.leftThigh.localRotation, _pendulumLeftThighTransform.localRotation, weight);
				poser.fbik.references.leftCalf.localRotation = Quaternion.Lerp(poser.fbik.references.leftCalf.localRotation, _pendulumLeftShinTransform.localRotation, weight);
				
				poser.fbik.references.rightThigh.localRotation = Quaternion.Lerp(poser.fbik.references.rightThigh.localRotation, _pendulumRightThighTransform.localRotation, weight);
				poser.fbik.references.rightCalf.localRotation = Quaternion.Lerp(poser.fbik.references.rightCalf.localRotation, _pendulumRightShinTransform.localRotation, weight);
			}
			else
			{
				// weight == 1.0f
				poser.fbik.references.pelvis.rotation = _pendulumPelvisTransform.rotation;
				
				poser.fbik.references.spine[0].localRotation = _pendulumSpineLoTransform.localRotation;
				poser.fbik.references.spine[1].localRotation = _pendulumSpineMidTransform.localRotation;
				
				poser.fbik.references.leftThigh.localRotation = _pendulumLeftThighTransform.localRotation;
				poser.fbik.references.leftCalf.localRotation = _pendulumLeftShinTransform.localRotation;
				
				poser.fbik.references.rightThigh.localRotation = _pendulumRightThighTransform.localRotation;
				poser.fbik.references.rightCalf.localRotation = _pendulumRightShinTransform.localRotation;
			}
		}
		#endregion
		
		#region HelperPullDownCoroutine
		/// <summary>
		/// Positions the humanoid once, then raises the flag the feet coroutine polls.
		/// </summary>
		private IEnumerator HelperPullDownCoroutine()
		{
			poser.SetHumanoidPosition(true, 8.75f);
			_pullDownDone = true;
			yield return null;
		}
		#endregion

		#region HelperFeetReachCoroutine
		/// <summary>
		/// only climbing UPWARD, not downward!!
		/// </summary>
		private IEnumerator HelperFeetReachCoroutine()
		{
			if(!poser.IsClimbingUpward())
			{
				// leave this coroutine if climber is not climbing upward 
				yield break;
			}
			
			// The flag is polled every 0.15 s, so the first foot may start up to 0.2 s after the
			// pull-down finishes.
			while(!_pullDownDone)
			{
				yield return new WaitForSeconds(_footMoveIntervalLong);
			}
			
			yield return new WaitForSeconds(_footMoveIntervalShort);
			
			// Range(0, 10) gives 0 to 9. An even value sends the left foot first, and the value
			// also lengthens the pause between feet: 7 means right foot first and a 0.75 s pause.
			int randomoInt = UnityEngine.Random.Range(0, 10);
			
			HoldController holdLeft;
			HoldController holdRight;
			
			
			if(randomoInt % 2 == 0)
			{
				// The foot listed first takes its first candidate, and the other foot takes its
				// first candidate that differs from that pick.
				FootHolds(_holdsManager.GetHoldsLeftFootInRange(), out holdLeft, _holdsManager.GetHoldsRightFootInRange(), out holdRight);
			}
			else
			{
				FootHolds(_holdsManager.GetHoldsRightFootInRange(), out holdRight, _holdsManager.GetHoldsLeftFootInRange(), out holdLeft);
			}
			
			if(randomoInt % 2 == 0)
			{
				// Each step is yielded, so the second foot starts only after the first foot's step
				// coroutine has ended.
				yield return poser.StartCoroutine(FootToHoldCoroutine(holdLeft, poser.climber.leftFootEffector));
				yield return new WaitForSeconds(_footMoveIntervalShort + randomoInt/10f);
				yield return poser.StartCoroutine(FootToHoldCoroutine(holdRight, poser.climber.rightFootEffector));
			}
			else
			{
				yield return poser.StartCoroutine(FootToHoldCoroutine(holdRight, poser.climber.rightFootEffector));
				yield return new WaitForSeconds(_footMoveIntervalShort + randomoInt/10f);
				yield return poser.StartCoroutine(FootToHoldCoroutine(holdLeft, poser.climber.leftFootEffector));
			}
			yield return null;
		}
		
		
		/// <summary>
		/// select 2 different holds from holdCandidates1 and holdCandidates2
		/// </summary>
		private void FootHolds(HoldController[] holdCandidates1, out HoldController holdChosen1, HoldController[] holdCandidates2, out HoldController holdChosen2)
		{
			// An empty first list gives null. The second pick is the first candidate not equal to
			// the first pick, or null if there is none.
			holdChosen1 = (holdCandidates1.Length > 0) ? holdCandidates1[0] : null;
			
			holdChosen2 = null;
			foreach(var h in holdCandidates2)
			{
				if(h != holdChosen1)
				{
					holdChosen2 = h;
					break;
				}
			}
		}
		
		
		/// <summary>
		/// Foots to hold coroutine.
		/// </summary>
		/// <returns>The to hold coroutine.</returns>
		/// <param name="hold">Hold.</param>
		/// <param name="footEffector">Foot effector.</param>
		private IEnumerator FootToHoldCoroutine(HoldController hold, FootEffector footEffector)
		{
			// abort this task if no hold set. this happen if climber tries to climb upward
			if(hold == null || hold.HasEffector() || poser.IsFootTooHigh(footEffector))
			{
				yield break;
			}
			
			IKEffector fbikEffector = null;
			Vector3 ancleOffset;
			// A foot that is already transitioning is left alone instead of being restarted.
			if(footEffector.IsLeftFoot())
			{
				if(poser.IsLeftFootTransitioning())
				{
					yield break;
				}
				ancleOffset = poser.climber.footPoseDispatcher.leftFootGrabEdgeOffset;
				fbikEffector = poser.fbik.solver.leftFootEffector;
			}
			else
			{
				if(poser.IsRightFootTransitioning())
				{
					yield break;
				}
				ancleOffset = poser.climber.footPoseDispatcher.rightFootGrabEdgeOffset;
				fbikEffector = poser.fbik.solver.rightFootEffector;
			}
			
			// Lift phase: t = weight*2.5 reaches 1 after 0.4 s and pins the position weight at 0,
			// but the loop runs about a full second before the target moves.
			float weight = 0f;
			poser.UnsetHoldingFlag(footEffector);
			poser.SetTransitioningFlag(footEffector);
			while(weight <= 1)
			{
				weight += Time.deltaTime;
				fbikEffector.positionWeight = Mathf.Lerp(fbikEffector.positionWeight, 0, weight*2.5f);
				yield return null;
			}
			
			// The target is placed only after the position weight has dropped to 0.
			footEffector.interactionPoint.position = hold.transform.position + ancleOffset;
			
			// move to hold along the hold.
			footEffector.interactionPoint.parent = hold.transform;
			
			// Reach phase: weight grows by 0.3 per second, so a full reach takes about 3.3 s.
			weight = 0f;
			bool abort = false;
			while(IsSerialTaskActive() && weight <= 1)
			{
				// dont bend below hip
				if( poser.hipBoneUpdatedWorldPos.y - hold.transform.position.y < _minFootToHipDistY ||
					(footEffector.IsLeftFoot() && poser.hipBoneUpdatedWorldPos.x < hold.transform.position.x) ||
					(!footEffector.IsLeftFoot() && hold.transform.position.x < poser.hipBoneUpdatedWorldPos.x) )
				{
					// if stepping next hold make foot below pelvis, exit taskH
					abort = true;
					break;
				}
				weight += Time.deltaTime * 0.3f;
				fbikEffector.positionWeight = Mathf.Lerp(fbikEffector.positionWeight, 1, weight);
				yield return null;
			}
			

			// Bounce back: t = weight*3.2 reaches 1 once weight is 0.3125, while the loop still
			// runs about a second. After that the foot is freed without holding anything.
			if(!IsSerialTaskActive() || abort)
			{
				// return foot to original place ( bounce effect )
				weight = 0f;
				while(weight <= 1)
				{
					weight += Time.deltaTime;
					fbikEffector.positionWeight =  Mathf.Lerp(fbikEffector.positionWeight, 0f, weight*3.2f);
					yield return null;
				}
				// The foot is back in its old place and holds nothing.
				poser.UnsetTransitioningFlag(footEffector);
				_holdsManager.ReleaseEffector(footEffector);
				yield break;
			}

			
			// Reached on the completed path only.
			poser.UnsetTransitioningFlag(footEffector);
			poser.SetHoldingFlag(footEffector);
			// The counterpart of ReleaseEffector on the abort path.
			_holdsManager.AssociateEffectorToHold(footEffector, hold);

		}
		#endregion
		
	}
}
