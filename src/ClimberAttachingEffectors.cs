/*
 * Wraps FinalIK effectors together with the body part, interaction point, hold and mask that the
 * climber's poser works with, as a base class with foot, hand and hip subclasses. Side and limb
 * checks defer to ClimberPoser's static tests on the effector itself. Hands also hold a clavicle
 * bone: RollShoulder turns it from its rotation captured at construction toward the interaction
 * point, and ResetShoulder restores that rotation.
 */
using UnityEngine;
using RootMotion.FinalIK;



namespace midafen.braneria.ClimberGame
{
	public class AttachingEffector {

		public IKEffector ikeffector;
		
		public GameObject bodyPart;
		
		public Transform interactionPoint;

		public float attachSpeed;
		
		public float weightResetMulti;

		public float separationAllowance;

		private float _attachSpeedDefalut = 0.4f;
		
		private float _separationAllowanceDefalut = 0.0025f;

		private int _bodyPartMask;

		private HoldController _hold;
		
		
		/// <summary>
		/// Instance fields are still 0 when these checks run, so attachSpeed and weightResetMulti
		/// both become 0.4. Position weight starts at 0, so the effector exerts no pull until
		/// something raises it.
		/// </summary>
		public AttachingEffector(IKEffector ikeffector, GameObject bodyPart, Transform interactionPoint, int mask) {
			this.ikeffector = ikeffector;
			this.bodyPart = bodyPart;
			this.interactionPoint = interactionPoint;

			if (attachSpeed <= 0f) {
				attachSpeed = _attachSpeedDefalut;
			}


			if (weightResetMulti <= 0f) {
				weightResetMulti = _attachSpeedDefalut;
			}

			separationAllowance = _separationAllowanceDefalut;

			this.ikeffector.positionWeight = 0f;
			this.ikeffector.rotationWeight = ClimberPoser.ikBoneRotateWeight;
			
			bodyPartMask = mask;
		}

		public int bodyPartMask {
			get {
				return _bodyPartMask;
			}

			set {
				_bodyPartMask = value;
			}
		}

		public HoldController hold {
			get {
				return _hold;
			}

			set {
				_hold = value;
			}
		}

		public bool IsLeftHand() {
			return ClimberPoser.IsLeftHand(this);
		}

		public bool IsRightHand() {
			return ClimberPoser.IsRightHand(this);
		}

		public bool IsLeftFoot() {
			return ClimberPoser.IsLeftFoot(this);
		}

		public bool IsRightFoot() {
			return ClimberPoser.IsRightFoot(this);
		}

		public bool IsHip() {
			return ClimberPoser.IsHip(this);
		}
	}



	public class FootEffector : AttachingEffector{
	
		public FootEffector(IKEffector effector, GameObject foot, Transform attachment, int mask) 
			: base(effector, foot, attachment, mask) {

			bodyPartMask = mask;
		}
	
	}



	public class HandEffector : AttachingEffector{

		public float shoulderRollWeight;

		public HandPoser handPoser;

		//some thing about shoulder clavicle bone
		private GameObject clavicleBone;
		/// <summary>
		/// Captured in the constructor. Every roll is applied on top of this rotation, so repeated
		/// RollShoulder calls replace the previous roll rather than add to it.
		/// </summary>
		private Quaternion clavicleOrigLocalRot;

		/// <summary>
		/// The Lim fields are world-space offsets from the clavicle that give full roll; the Delta
		/// fields are the matching roll angles in degrees.
		/// </summary>
		public float clavicleRollHorizontalLowerLim = -0.3f;
		public float clavicleRollHorizontalUpperLim = 0.4f;
		public float clavicleRollHorizontalDeltaMin = -12.0f;
		public float clavicleRollHorizontalDeltaMax = 40f;
		public float clavicleRollVerticalLowerLim = -0.3f;
		public float clavicleRollVerticalUpperLim = 0.3f;
		public float clavicleRollVerticalDeltaMin = -18f;
		public float clavicleRollVerticalDeltaMax = 30f;

		public HandEffector(IKEffector effector, GameObject hand, Transform attachment, GameObject shoulder, int mask) 
				: base(effector, hand, attachment, mask) {
			
			this.clavicleBone = shoulder;
			bodyPartMask = mask;
			clavicleOrigLocalRot = new Quaternion(clavicleBone.transform.localRotation.x, 
			                                      clavicleBone.transform.localRotation.y, 
			                                      clavicleBone.transform.localRotation.z, 
			                                      clavicleBone.transform.localRotation.w);

			shoulderRollWeight = 0.75f;

			handPoser = bodyPart.GetComponent<HandPoser>();
		}


		/*
		 * resets rool of claivicle(shoulder) bone to its original oroentation. 
		 * 
		 */
		public void ResetShoulder() {
			clavicleBone.transform.localRotation = clavicleOrigLocalRot;
		}


		public void RollShoulder() {
			if (interactionPoint == null) {
				return;
			}			
			
			float lim;
			
			// The left hand rolls toward clavicleRollHorizontalDeltaMax when the point lies at
			// higher X and toward DeltaMin at lower X; the right hand swaps them.
			if (ClimberPoser.IsLeftHand(this)) {
				lim = clavicleRollHorizontalDeltaMax;
			} else if (ClimberPoser.IsRightHand(this)) {
				lim = clavicleRollHorizontalDeltaMin;
			} else {
				// this is not gonna happen
				return;
			}
			
			float diffY = interactionPoint.position.y - clavicleBone.transform.position.y;
			float diffX = interactionPoint.position.x - clavicleBone.transform.position.x;
			
			float deltaX = ClimberPoser.IsLeftHand(this) ? clavicleRollHorizontalDeltaMin : clavicleRollHorizontalDeltaMax;
			float deltaY, deltaZ;

			// Below the clavicle, dividing by the negative lower limit gives a positive weight.
			// For example, diffY -0.15 gives weight 0.5 and deltaY -9, and anything 0.3 or more
			// below caps at -18.
			if (diffY < 0f) {
				float lerpWeight = Mathf.Min(1f, diffY / clavicleRollVerticalLowerLim);
				deltaY = Mathf.Lerp(0f, clavicleRollVerticalDeltaMin, lerpWeight);
			} else {				
				float lerpWeight = Mathf.Min(1f, diffY / clavicleRollVerticalUpperLim);
				deltaY = Mathf.Lerp(0f, clavicleRollVerticalDeltaMax, lerpWeight);
			}
			
			if (diffX < 0f) {
				float lerpWeight = Mathf.Min(1f, diffX / clavicleRollHorizontalLowerLim);
				deltaZ = Mathf.Lerp(0f, deltaX, lerpWeight);
			} else {
				float lerpWeight = Mathf.Min(1f, diffX / clavicleRollHorizontalUpperLim);
				deltaZ = Mathf.Lerp(0f, lim, lerpWeight);
			}
			
			// The same horizontal angle feeds both the Y and Z Euler axes. For a left hand with
			// diffY 0.15 and diffX 0.2, deltaY is 15 and deltaZ is 20, and the rotation is then
			// blended 75 percent of the way from identity.
			Quaternion v1Rot = Quaternion.Euler(new Vector3(deltaY, deltaZ, deltaZ));
			Quaternion v2Rot = Quaternion.Lerp(Quaternion.identity, v1Rot, shoulderRollWeight);
			
			clavicleBone.transform.localRotation = clavicleOrigLocalRot * v2Rot;
		}
	}
	
	
	
	

	public class HipEffector : AttachingEffector {

		public HipEffector(IKEffector effector, GameObject hip, Transform attachment, int mask) 
			: base(effector, hip, attachment, mask) {

			bodyPartMask = mask;
		}
	}
}
