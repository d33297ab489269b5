/*
 * Hands a climber over from IK poses to Animator clips. TurnToAnimation picks a foot landing point
 * from the higher holding hand and starts AnimStartCoroutine, which fades the hip IK, rebuilds IK
 * references, removes the poser's state machine and only then enables the Animator. While the
 * Animator runs, Update blends IK weights in phases chosen by flags that animation-event callbacks
 * set. The standing event then evens the foot gap with raise-and-drop moves that run one at a
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;

namespace midafen.braneria.ClimberGame
{
	public class ClimberAnimationHandler : MonoBehaviour {

		public enum CLIMBER_ANIM_TYPE {
			IDLE,
			LOSE_BALANCE,
			CELEBRATE
		}
		
		/// <summary>
		/// Must match the Animator Controller's integer parameter. TurnToAnimation writes the enum
		/// there as an int, so IDLE is 0, LOSE_BALANCE 1 and CELEBRATE 2.
		/// </summary>
		public static readonly string PARAM_NAME_ANIM_TYPE = "AminStateType";

		private bool _animOnFoot;
		
		private bool _animHandRelease;

		private Animator _animator;

		private ClimberPoser _poser;

		private bool _onFeetInitDone;
		
		private bool _onFeetFinDone;

		/// <summary>
		/// Set by TurnToAnimation from the higher hand hold; the feet and the body root are driven
		/// toward this height plus _footYOffset.
		/// </summary>
		private float _footLandingPosY;

		private float _footLandingPosZ;

		private CameraController _cameraController;

		/// <summary>
		/// Target X gap between the feet: 0.35 for CELEBRATE and 0.29 otherwise. MoveFeetCoroutine
		/// leaves gaps within _feetDistApartMargin of it alone.
		/// </summary>
		private float _feetDistApart;

		private float _feetDistApartMargin = 0.01f;

		private bool _legAdjusting;
		
		private bool _stomping;

		private float _footRaiseAmount = 0.05f;

		private float _leg_adj_poll_time = 0.02f;

		private float _feetUpSmooth = 6.5f;

		private float _feetDownSmooth = 5.0f;

		private float _footYOffset = 0.075f;  // adjust height of foot for the sake of aesthetic


		void Awake() {
			_animator = GetComponent<Animator>();
			_animator.enabled = true;
		}


		void Start() {
			_poser = GetComponent<ClimberPoser>();

			_cameraController = Camera.main.GetComponent<CameraController>();

			_animHandRelease = false;
			_animOnFoot = false;
			_onFeetInitDone = false;

			// Awake turned the Animator on and this turns it off, so nothing plays and Update does
			// nothing until AnimStartCoroutine calls StartAnimator.
			StopAnimator();
		}
			
		private void StopAnimator() {
			_animator.enabled = false;
		}

		private void StartAnimator() {
			_animator.enabled = true;
		}

		private bool IsAnimatorRunning() {
			return _animator.enabled;
		}		
		
		void Update() {
			if (IsAnimatorRunning()) {
				// Phases in order: before the hand-release event the arms blend out. After it,
				// once the foot event has fired, the feet take over until either foot effector
				// reaches position weight 1. Without the foot event, arm targets and look-at fade
				// instead. After the feet finish, only the body height keeps settling.
				if (!_animHandRelease) {
					// IK weights
					_poser.climber.LeftArmIkPushPullLerpTo(0f, Time.deltaTime * 1.25f);
					_poser.climber.RightArmIkPushPullLerpTo(0f, Time.deltaTime * 1.25f);
					_poser.climber.LeftArmIkExPosLerpTo(0f, Time.deltaTime * 1.25f);
					_poser.climber.RightArmIkExPosLerpTo(0f, Time.deltaTime * 1.25f);
					
					_poser.climber.LeftArmIkPosLerpTo(0f, Time.deltaTime * 0.4f);
					_poser.climber.RightArmIkPosLerpTo(0f, Time.deltaTime * 0.4f);

					_poser.climber.LeftLegIkWeightLerpTo(0.02f, Time.deltaTime * 4f);
					_poser.climber.RightLegIkWeightLerpTo(0.02f, Time.deltaTime * 4f);

				} else if (_animOnFoot && !_onFeetFinDone) {
					if (!_onFeetInitDone) {
						_onFeetInitDone = true;
						_poser.climber.SetCustomShaderDepthOffset(0f);
						
						_poser.SetIKWeight(0f, ClimberPoser.MASK_FEET);
						_poser.fbik.solver.IKPositionWeight = 0.25f;
					} 
					
					if (_poser.climber.leftFootEffector.ikeffector.positionWeight < 1f 
					    		&& _poser.climber.rightFootEffector.ikeffector.positionWeight < 1f) {
						_poser.climber.LeftArmIkPushPullLerpTo(0f, Time.deltaTime * 2.0f);
						_poser.climber.RightArmIkPushPullLerpTo(0f, Time.deltaTime * 2.0f);
						
						_poser.climber.LeftArmIkPosRotLerpTo(0f, Time.deltaTime * 2.0f);
						_poser.climber.RightArmIkPosRotLerpTo(0f, Time.deltaTime * 2.0f);
						
						_poser.climber.LookAtLerpTo(0f, Time.deltaTime * 2.0f);

						SetBodyTargetHeight();
						
					} else {
						_onFeetFinDone = true;
						_poser.SetIKWeight(0f, ClimberPoser.MASK_BOTH_HANDS);
					}

				} else if (!_onFeetFinDone) {
					_poser.climber.LeftArmIkPosRotLerpTo(0f, Time.deltaTime * 2.0f);
					_poser.climber.RightArmIkPosRotLerpTo(0f, Time.deltaTime * 2.0f);
					
					_poser.climber.LookAtLerpTo(0f, Time.deltaTime * 2.0f);
					
				} else if (_onFeetFinDone) {
					SetBodyTargetHeight();
				}

			}
		}

		private void LessFrequentUpdate() {
			SetFootTargetHeight();
			_poser.climber.LeftLegIkPosWeightLerpTo(1f, Time.deltaTime * 4.0f);
			_poser.climber.LeftLegIkRotWeightLerpTo(0f, Time.deltaTime * 4.0f);
			
			_poser.climber.RightLegIkPosWeightLerpTo(1f, Time.deltaTime * 4.0f);
			_poser.climber.RightLegIkRotWeightLerpTo(0f, Time.deltaTime * 4.0f);
			
			// Time.deltaTime here is the length of the frame the coroutine resumes in, not the 0.1
			// s interval, so at 60 fps each call adds about 0.13.
			_poser.fbik.solver.IKPositionWeight += Time.deltaTime * 8f;
		}

		private IEnumerator LessFrequentUpdateCoroutine(float interval) {
			while (true) {
				LessFrequentUpdate();
				yield return new WaitForSeconds(interval);
			}
		}

		private void SetFootTargetHeight() {
			// Keeps each foot's X. For a hold at y 3.2, z 0.5, both feet go to y 3.275, z 0.75.
			_poser.climber.rightFootAttachement.transform.position = new Vector3(
					_poser.climber.rightFootAttachement.gameObject.transform.position.x,
					_footLandingPosY + _footYOffset,
					_footLandingPosZ + 0.25f);
			
			_poser.climber.leftFootAttachement.gameObject.transform.position = new Vector3(
					_poser.climber.leftFootAttachement.gameObject.transform.position.x,
					_footLandingPosY + _footYOffset,
					_footLandingPosZ + 0.25f);
		}
		
		private void SetBodyTargetHeight() {
			// Only Y moves, by Time.deltaTime * 1.2 of the remaining gap per frame, which is about
			// 2 percent at 60 fps.
			_poser.climber.fbik.references.root.transform.position = new Vector3(
					_poser.climber.fbik.references.root.transform.position.x,
					Mathf.Lerp(_poser.climber.fbik.references.root.transform.position.y, _footLandingPosY + _footYOffset, Time.deltaTime * 1.2f),
					_poser.climber.fbik.references.root.transform.position.z);
		}


		public void TurnToAnimation(ClimberFinalHold finalHold, CLIMBER_ANIM_TYPE animType) {
			_animator.SetInteger(PARAM_NAME_ANIM_TYPE, (int)animType);

			if (animType == CLIMBER_ANIM_TYPE.CELEBRATE) {
				_feetDistApart = 0.35f;
			} else {
				_feetDistApart = 0.29f;
			}

			float leftHandY = 0;
			float rightHandY = 0;

			if (_poser.IsLeftHandHolding()) {
				leftHandY = _poser.climber.leftHandEffector.hold.targetPoint.transform.position.y;
			}
			
			if (_poser.IsRightHandHolding()) {
				rightHandY = _poser.climber.rightHandEffector.hold.targetPoint.transform.position.y;
			}

			// Ties, including neither hand holding, take the right-hand branch. Left at 2.0
			// against right at 1.6 takes the landing point from the left hold and sends the right
			// hand to finalHold.rightPeer.
			if (leftHandY > rightHandY) {
				_footLandingPosY = leftHandY;
				_footLandingPosZ = _poser.climber.leftHandEffector.hold.targetPoint.transform.position.z;
				_poser.Reach(finalHold.rightPeer);
			} else {
				_footLandingPosY = rightHandY;
				_footLandingPosZ = _poser.climber.rightHandEffector.hold.targetPoint.transform.position.z;
				_poser.Reach(finalHold.leftPeer);
			}

			StartCoroutine(AnimStartCoroutine());
		}

		private IEnumerator AnimStartCoroutine() {

			yield return new WaitForSeconds(0.5f);
			float weight = 0.0f;

			if (_cameraController != null) {
				_cameraController.noVerticalMove = true;
				_cameraController.rotateSmoothing = 1.0f;
			}

			_poser.SetHumanoidPosition(true, 50f, 0f);

			// Growing by Time.deltaTime * 20, the weight passes 1 in about four frames at 60 fps.
			while (weight <= 1f) {
				weight += Time.deltaTime * 20f;
				_poser.climber.HipIkWeightLerpTo(0f, weight);

				yield return null;
			}

			// 2016/3/2 added for the avoidance of weird inverse kinematic motion.
			yield return new WaitForEndOfFrame();
			_poser.climber.SetIkReferences();
			yield return new WaitForEndOfFrame();

			_poser.DestoryStateMachine();
			_poser.climber.StopRollShoulders();

			// Enabled last so that Update's phases start only after the hip is released and the
			// poser's state machine is gone.
			StartAnimator();
	
			yield return null;
		}

		private void AdjustFeetPos() {
			StartCoroutine(MoveFeetCoroutine());
		}

		private IEnumerator MoveFeetCoroutine() {
			_legAdjusting = true;

			float iniFeetDist = Mathf.Abs(_poser.climber.rightFootAttachement.gameObject.transform.position.x - 
												_poser.climber.leftFootAttachement.gameObject.transform.position.x);
			
			// Positive diffX means the feet are too wide. A right foot at x 0.2 and a left at
			// -0.19 give a gap of 0.39 and diffX 0.1, so the right foot moves to 0.15, then the
			// left to -0.14, leaving 0.29.
			float diffX = iniFeetDist - _feetDistApart;

			if (Mathf.Abs(diffX) < _feetDistApartMargin) {
				yield break;

			} else {
				MoveFoot(_poser.climber.rightFootAttachement.gameObject.transform, 
								_footRaiseAmount, diffX / (-2), _feetUpSmooth, _feetDownSmooth);

				// Waits for the right foot's move to clear _legAdjusting, since MoveFoot ignores a
				// call while another move has _stomping set.
				while (_legAdjusting) {
					yield return new WaitForSeconds(_leg_adj_poll_time);
				}

				MoveFoot(_poser.climber.leftFootAttachement.gameObject.transform, 
								_footRaiseAmount, diffX / 2, _feetUpSmooth, _feetDownSmooth);
			}

			yield return null;
		}

		public void MoveFoot(Transform t, float highY, float distX, float upSmooth, float downSmooth) {
			if (_stomping) {
				// quits if this is already in process.
				return;
			}

			float op_x = t.position.x;
			float op_y = t.position.y;
			float op_z = t.position.z;
			
			float tp_x = t.position.x + distX;
			float tp_y = t.position.y;
			float tp_z = t.position.z;
			
			// The path peaks halfway along X, highY above the start, and ends at the start height
			// shifted by distX.
			float mp_x = op_x + distX / 2;
			float mp_y = op_y + highY;
			float mp_z = op_z;
			
			Vector3 mp = new Vector3(mp_x, mp_y, mp_z);
			Vector3 tp = new Vector3(tp_x, tp_y, tp_z);
			
			StartCoroutine(MoveTwoPointsCoroutine(t, mp, tp, upSmooth, downSmooth));
		}

		public void Stomp(Transform t, float highY, float smooth1, float smooth2) {
			MoveFoot(t, highY, 0f, smooth1, smooth2);
		}

		private IEnumerator MoveTwoPointsCoroutine(Transform t, Vector3 midPoint, Vector3 targetPoint, float upSmooth, float downSmooth) {
			
			float weight = 0f;

			_legAdjusting = true;
			_stomping = true;

			// Each frame covers a growing fraction of the remaining distance. Vector3.Lerp clamps
			// that fraction to 1, so the last frame of each loop lands exactly on the point.
			while (weight <= 1f) {
				weight += Time.deltaTime * upSmooth;
				t.position = Vector3.Lerp(t.position, midPoint, weight);

				yield return null;
			}

			weight = 0f;

			while (weight <= 1f) {
				weight += Time.deltaTime * downSmooth;
				t.position = Vector3.Lerp(t.position, targetPoint, weight);

				yield return null;
			}

			_legAdjusting = false;
			_stomping = false;
		}

		public void AnimEndSandingUpState() {

		}

	
		#region callbacks from animation clips.
		void AnimOnStanding() {
			_poser.FixFeetToCurrentPos();
			AdjustFeetPos();
		}

		void AminOnPeakHightFired() {}

		void AnimOnFootFired() {
			_animOnFoot = true;
			StartCoroutine(LessFrequentUpdateCoroutine(0.1f));
		}

		void AnimHandReleaseFired() {
			_animHandRelease = true;
		}

		#endregion
	}
}
