/*
 * Holds the references and operations that tie a climbing character's skeleton, FinalIK solvers,
 * poser, audio and ragdoll bodies to the game rules. Awake collects bone components and builds
 * hand, foot and hip effector wrappers over the full-body IK solver. Start then poses the body,
 * makes the rigid bodies kinematic, pins any hands that start on a hold and tunes the solver. Per
 * frame it tracks height and triggers a fall when health runs out; other code drives IK weights
 * through the LerpTo methods and strips the rig down to a ragdoll through
 * RemoveComponentsFromRagdoll.
 */
namespace midafen.braneria.ClimberGame
{
    using UnityEngine;

    //-----------------------------------------------------------------------------
    // Name        : ClimberController
    // Role        : Inspector prop for databinding and side effects over the climber.
    //               Useful to break Udks into their parts.
    // For Humanoid: Used as bridging model between Humanoid <=> GameLogic.
    // For Ragdoll : Used as controller/manager that overwrite default onCollider and
    //               onHit behaviours of parts of the ragdoll.
    //-----------------------------------------------------------------------------
    public class ClimberController : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance; GameCompleteCoroutine reads it only after the delay ends, so a
        /// value assigned during that delay still takes effect.
        /// </summary>
        public static ClimberAnimationHandler.CLIMBER_ANIM_TYPE finalAnimType;

        /// <summary>
        /// Bit flags for the mask of RemoveComponentsFromRagdoll; a set bit keeps that part. Each
        /// is a distinct power of two, so they combine with '|'.
        /// </summary>
        public readonly static int NO_REMOVE_CLIMBER_CONTROLLER = 1;
        public readonly static int NO_REMOVE_POSER = 2;
        public readonly static int NO_REMOVE_ANIMATOR = 4;
        public readonly static int NO_REMOVE_FBIK = 8;
        public readonly static int NO_REMOVE_LOOKATIK = 16;

        /// <summary>
        /// Gives every body in Rigidbodies the same tag. It goes through the lazy property, so the
        /// array is filled on first use.
        /// </summary>
        private void SetupRigidbodyTag(string tag)
        {
            foreach (Rigidbody rb in Rigidbodies)
            {
                rb.gameObject.tag = tag;
            }
        }
        /// <summary>
        /// Pins both feet where they stand now: each foot's interaction point is copied from the
        /// solver's foot reference. The weights make position fully binding and leave rotation
        /// free.
        /// </summary>
        public void SetIkReferences()
        {
            _leftFootEffector.interactionPoint.position = (_fbik.references.leftFoot).transform.position;
            _leftFootEffector.interactionPoint.rotation = (_fbik.references.leftFoot).transform.rotation;
            _leftFootEffector.ikeffector.positionWeight = 1.0f;
            _leftFootEffector.ikeffector.rotationWeight = 0.0f;

            _rightFootEffector.interactionPoint.position = (_fbik.references.rightFoot).transform.position;
            _rightFootEffector.interactionPoint.rotation = (_fbik.references.rightFoot).transform.rotation;
            _rightFootEffector.ikeffector.positionWeight = 1.0f;
            _rightFootEffector.ikeffector.rotationWeight = 0.0f;
        }
        /// <summary>
        /// Looks on the humanoid itself and then its children. The humanoid must carry a
        /// FullBodyBipedIK, otherwise the null result throws on '.enabled'.
        /// </summary>
        public void TurnOnOffFBIK(GameObject humanoid, bool on)
        {
            humanoid.GetComponentInChildren<RootMotion.FinalIK.FullBodyBipedIK>().enabled = on;
        }
        public void TurnOnOffAnimator(GameObject humanoid, bool on)
        {
            humanoid.GetComponentInChildren<Animator>().enabled = on;
        }
        /// <summary>
        /// Strips the climbing logic off the humanoid so that it can act as a plain ragdoll,
        /// keeping only the parts whose bit is set in mask. Example: mask 6 (NO_REMOVE_ANIMATOR |
        /// NO_REMOVE_POSER) gives 6 &amp; 4 = 4 and 6 &amp; 2 = 2, so the animator, the animation
        /// handler and the poser stay. It gives 6 &amp; 8 = 0, 6 &amp; 16 = 0 and 6 &amp; 1 = 0, so
        /// the FBIK, the LookAtIK and this controller go. Unity's Destroy waits until the end of
        /// the frame, so fields read later in the method still hold live objects.
        /// </summary>
        public void RemoveComponentsFromRagdoll(GameObject humanoid, int mask)
        {
            RootMotion.FinalIK.FullBodyBipedIK fbik = humanoid.GetComponentInChildren<RootMotion.FinalIK.FullBodyBipedIK>();
            // Without a FullBodyBipedIK nothing at all is removed, whatever the mask asks for.
            if (fbik == null)
            {
                Debug.LogWarning(ClimberUtils.Txt("full body IK is null in RemoveComponentsFromRagdoll()"));
                return;
            }
            // The stored LookAtOverrider goes together with the FBIK when that bit is clear.
            if ((mask & NO_REMOVE_FBIK) == 0) 
            {
                Destroy(_lookAtOverrider);
                Destroy(fbik);
            } 
            if ((mask & NO_REMOVE_LOOKATIK) == 0) Destroy(humanoid.GetComponentInChildren<RootMotion.FinalIK.LookAtIK>());
            // The animation handler goes together with the Animator; both are the fields filled in
            // Awake, not looked up on the humanoid.
            if ((mask & NO_REMOVE_ANIMATOR) == 0) 
            {
                Destroy(_climberAnimationHandler);
                Destroy(_animator);
            }            
            if ((mask & NO_REMOVE_POSER) == 0)  Destroy(_poser);
            // These removals ignore the mask. Among them is a LookAtOverrider found under the
            // humanoid, which goes even when NO_REMOVE_FBIK is set.
            Destroy(humanoid.GetComponentInChildren<HoldsManager>());
            Destroy(humanoid.GetComponentInChildren<HandPoseDispatcher>());
            Destroy(humanoid.GetComponentInChildren<FootPoseDispatcher>());
            Destroy(humanoid.GetComponentInChildren<ClimberFatigue>());
            Destroy(humanoid.GetComponentInChildren<LookAtOverrider>());

            // Whole GameObjects are destroyed here, not just components, so any children they have
            // go too.
            Destroy(feetReachability.gameObject);
            Destroy(handsReachability.gameObject);

            HandPoser[] handPosers = humanoid.GetComponentsInChildren<HandPoser>();
            foreach (HandPoser handPoser in handPosers) Destroy(handPoser);

            FootGrounder[] footGrounders = humanoid.GetComponentsInChildren<FootGrounder>();
            foreach (FootGrounder footGrounder in footGrounders) Destroy(footGrounder);

            // Runs last so that every earlier step can still use this component's fields.
            if ((mask & NO_REMOVE_CLIMBER_CONTROLLER) == 0) Destroy(this);
        }

        /// <summary>
        /// Copies the GameObject of humanoidInnerHolder, with its current state, to the world
        /// position pendulumRagdollOffset with no rotation. A second call replaces the stored
        /// reference, so DestroyPendulumRagdoll then removes only the newest copy.
        /// </summary>
        public GameObject MakePendulumRagdoll()
        {
            PendulumRagdoll = (GameObject)Instantiate(humanoidInnerHolder.gameObject, pendulumRagdollOffset, Quaternion.identity);
            return PendulumRagdoll;
        }

        /// <summary>
        /// Clears the reference after Destroy so that a repeat call does nothing.
        /// </summary>
        public void DestroyPendulumRagdoll()
        {
            if (PendulumRagdoll != null)
            {
                Destroy(PendulumRagdoll);
                PendulumRagdoll = null;
            }
        }

        /// <summary>
        /// Applies to each body in Rigidbodies, the cached set found under humanoidInnerHolder.
        /// Start calls this with true, 0.1 and 0.25, so the body follows animation and IK rather
        /// than physics.
        /// </summary>
        public void TurnToKinematic(GameObject humanoid, bool kinematic, float drag, float angularDrag)
        {
            foreach (Rigidbody rb in this.Rigidbodies)
            {
                rb.isKinematic = kinematic;
                rb.drag = drag;
                rb.angularDrag = angularDrag;
            }
        }

        /// <summary>
        /// Physics.IgnoreLayerCollision works on whole layers, so with ignore set to true no object
        /// on the climber layer collides with any object on the LAYER_NUMBER_HODLS layer, not only
        /// this climber. Passing false restores collisions.
        /// </summary>
        public void TurnOffRagdollCollisionMask(bool ignore)
        {
            Physics.IgnoreLayerCollision(ClimberGameLayers.LAYER_NUMBER_CLIMBER, ClimberGameLayers.LAYER_NUMBER_HODLS, ignore);
        }

        public void TurnToUseGravity(GameObject humanoid, bool useGravity)
        {
            foreach (Rigidbody rb in this.Rigidbodies)
            {
                rb.useGravity = useGravity;
            }
        }

        public RootMotion.FinalIK.FullBodyBipedIK fbik
        {
            get { return _fbik; }
        }

        public RootMotion.FinalIK.LookAtIK lookAtIK
        {
            get { return _lookAtIk; }
        }

        /// <summary>
        /// Holds the copy made by MakePendulumRagdoll, or null when there is none.
        /// </summary>
        public GameObject PendulumRagdoll
        {
            get { return _pendulumRagdoll; }
            set { _pendulumRagdoll = value; }
        }

        /// <summary>
        /// The effector properties wrap objects built in Awake. They are null before Awake runs,
        /// and the LerpTo methods dereference them.
        /// </summary>
        public HandEffector leftHandEffector
        {
            get { return _leftHandEffector; }
            set { _leftHandEffector = value; }
        }
        public HandEffector rightHandEffector
        {
            get { return _rightHandEffector; }
            set { _rightHandEffector = value; }
        }
        public FootEffector leftFootEffector
        {
            get { return _leftFootEffector; }
            set { _leftFootEffector = value; }
        }
        public FootEffector rightFootEffector
        {
            get { return _rightFootEffector; }
            set { _rightFootEffector = value; }
        }

        public HipEffector hipEffector
        {
            get { return _hipEffector; }
            set { _hipEffector = value; }
        }

        /// <summary>
        /// Found by InitRig. Its children supply the Rigidbodies set and it is the object that
        /// MakePendulumRagdoll copies.
        /// </summary>
        public HumanoidInnerHolder humanoidInnerHolder
        {
            get { return _humanoidInnerHolder; }
            set { _humanoidInnerHolder = value; }
        }

        /// <summary>
        /// The bone properties are filled by InitRig from the first matching component in this
        /// object's hierarchy. A bone missing from the rig leaves its property null.
        /// </summary>
        public HumanoidHeadBone headBone
        {
            get { return _headBone; }
            set { _headBone = value; }
        }
        public HumanoidSpineBone spineBone
        {
            get { return _spineBone; }
            set { _spineBone = value; }
        }
        public HumanoidLeftHandBone leftHandBone
        {
            get { return _leftHandBone; }
            set { _leftHandBone = value; }
        }
        public HumanoidRightHandBone rightHandBone
        {
            get { return _rightHandBone; }
            set { _rightHandBone = value; }
        }
        public HumanoidLeftFootBone leftFootBone
        {
            get { return _leftFootBone; }
            set { _leftFootBone = value; }
        }
        public HumanoidRightFootBone rightFootBone
        {
            get { return _rightFootBone; }
            set { _rightFootBone = value; }
        }
        public HumanoidHipBone hipBone
        {
            get { return _hipBone; }
            set { _hipBone = value; }
        }
        public HumanoidLeftClavicleBone leftClavicleBone
        {
            get { return _leftClavicleBone; }
            set { _leftClavicleBone = value; }
        }
        public HumanoidRightClavicleBone rightClavicleBone
        {
            get { return _rightClavicleBone; }
            set { _rightClavicleBone = value; }
        }
        public HumanoidLeftUpperArmBone leftUpperArmBone
        {
            get { return _leftUpperArmBone; }
            set { _leftUpperArmBone = value; }
        }
        public HumanoidRightUpperArmBone rightUpperArmBone
        {
            get { return _rightUpperArmBone; }
            set { _rightUpperArmBone = value; }
        }
        public HumanoidLeftForeArmBone leftForeArmBone
        {
            get { return _leftForeArmBone; }
            set { _leftForeArmBone = value; }
        }
        public HumanoidRightForeArmBone rightForeArmBone
        {
            get { return _rightForeArmBone; }
            set { _rightForeArmBone = value; }
        }
        public HumanoidLeftThighBone leftThighBone
        {
            get { return _leftThighBone; }
            set { _leftThighBone = value; }
        }
        public HumanoidRightThighBone rightThighBone
        {
            get { return _rightThighBone; }
            set { _rightThighBone = value; }
        }
        public HumanoidLeftShinBone leftShinBone
        {
            get { return _leftShinBone; }
            set { _leftShinBone = value; }
        }
        public HumanoidRightShinBone rightShinBone
        {
            get { return _rightShinBone; }
            set { _rightShinBone = value; }
        }

        /// <summary>
        /// Both flags only ever turn from false to true. Update uses them to stop a second fall.
        /// </summary>
        public bool IsGameComplete { get { return _isGameComplete; } }
        public bool IsFallen { get { return _fallen; } }       
        /// <summary>
        /// Fetched from SFXSingleShotAcessor on first use and then cached. A null result is retried
        /// on the next access.
        /// </summary>
        private AudioSource VoiceAhhAudioSource 
        { 
            get {
                if(_voiceAhhAudioSource == null)
                {
                     _voiceAhhAudioSource = SFXSingleShotAcessor.GetAudioSingleShotSource(SFXSingleShotAcessor.Type.VOICE_AHH);
                }
                return _voiceAhhAudioSource;
            } 
        }
        /// <summary>
        /// Built on first access as a bare GameObject with a kinematic Rigidbody and no gravity, so
        /// physics never moves it and only its transform setter does. The handle is created once
        /// and reused.
        /// </summary>
        public GameObject RagdollLeftHandHandle 
        { 
            get {
                if( _ragdollLeftHandHandle == null)
                {
                    _ragdollLeftHandHandle = new GameObject();
                    _ragdollLeftHandHandle.name = "Ragdoll Left Hand";
                    Rigidbody rb = _ragdollLeftHandHandle.AddComponent<Rigidbody>();
                    rb.useGravity = false;
                    rb.isKinematic = true;
                }
                return _ragdollLeftHandHandle;
            } 
        }
        public GameObject RagdollRightHandHandle 
        { 
            get {
                if(  _ragdollRightHandHandle == null)
                {
                    _ragdollRightHandHandle = new GameObject();
                    _ragdollRightHandHandle.name = "Ragdoll Right Hand";
                    Rigidbody rb =  _ragdollRightHandHandle.AddComponent<Rigidbody>();
                    rb.useGravity = false;
                    rb.isKinematic = true;
                }
                return _ragdollRightHandHandle;
            } 
        }

        /// <summary>
        /// InitHands and InitFullbodyIk read these only in Start, so they must be assigned before
        /// Start runs to pin a hand at spawn.
        /// </summary>
        public HoldController LeftHandInitHold { get { return _leftHandInitHold; } set { _leftHandInitHold = value; } }
        public HoldController RightHandInitHold { get { return _rightHandInitHold; } set { _rightHandInitHold = value; } }

        /// <summary>
        /// Height in game terms: the value given to InitializeGameHeight plus the world y of the
        /// hip bone, refreshed every Update.
        /// </summary>
        public float GameHeight { get { return _gameHeight; } }

        /// <summary>
        /// Lazy and cached like the voice source: looked up from SFXRoundRobinAcessor by type the
        /// first time, and retried while the lookup returns null.
        /// </summary>
        public RoundRobinAudioSource HandToHoldAudioRR 
        { 
            get 
            {
                if (_handToHoldAudioRR == null)
                {
                    _handToHoldAudioRR = SFXRoundRobinAcessor.GetAudioRoundRobinSource(SFXRoundRobinAcessor.Type.HAND_TO_HOLD);
                }
                return _handToHoldAudioRR;
            } 
        }

        public RoundRobinAudioSource GruntingAudioRR 
        { 
            get
            {
                if (_gruntingAudioRR == null)
                {
                    _gruntingAudioRR = SFXRoundRobinAcessor.GetAudioRoundRobinSource(SFXRoundRobinAcessor.Type.GROUNTING);
                }
                return _gruntingAudioRR;
            }
        }

        /// <summary>
        /// Sets the solver's start-up tuning. Only the hand position weights depend on the
        /// arguments: a hand is pinned (1) when it starts on a hold and free (0) otherwise. The
        /// LerpTo methods later move many of these same values from here.
        /// </summary>
        private void InitFullbodyIk(bool leftHandHolding, bool rightHandHolding)
        { 
            // A near-zero body weight and no vertical or horizontal body pull let the limbs move
            // the torso very little.
            _fbik.solver.bodyEffector.positionWeight = 0.01f;
            _fbik.solver.spineStiffness = 0.12f;
            _fbik.solver.pullBodyVertical = 0f;
            _fbik.solver.pullBodyHorizontal = 0f;
            
            _fbik.solver.leftHandEffector.positionWeight = leftHandHolding? 1.0f:0.0f;
            _fbik.solver.leftHandEffector.rotationWeight = 1f;
            _fbik.solver.leftHandEffector.maintainRelativePositionWeight = 0.02f;
            _fbik.solver.leftShoulderEffector.positionWeight = 0.02f;
                                   
            // Full pull with 0.4 reach lets a holding arm drag the body toward the hold. A
            // pushParent of 0 keeps arm pushes from moving the parent chain.
            _fbik.solver.leftArmChain.pull = 1f;
            _fbik.solver.leftArmChain.reach = 0.4f;
            _fbik.solver.leftArmChain.push = 0.12f;
            _fbik.solver.leftArmChain.pushParent = 0f;
            _fbik.solver.leftArmChain.bendConstraint.weight = 0.75f;
            
            _fbik.solver.rightHandEffector.positionWeight = rightHandHolding? 1.0f:0.0f;
            _fbik.solver.rightHandEffector.rotationWeight =  1f;
            _fbik.solver.rightHandEffector.maintainRelativePositionWeight = 0.02f;
            _fbik.solver.rightShoulderEffector.positionWeight = 0.02f;

            _fbik.solver.rightArmChain.pull = 1f;
            _fbik.solver.rightArmChain.reach = 0.4f;
            _fbik.solver.rightArmChain.push = 0.12f;
            _fbik.solver.rightArmChain.pushParent = 0f;
            _fbik.solver.rightArmChain.bendConstraint.weight = 0.75f;
           
            // Feet start with no position weight, so they are not pinned until SetIkReferences or
            // the leg LerpTo methods raise it. High maintainRelativePositionWeight keeps them
            // moving with the body meanwhile.
            _fbik.solver.leftFootEffector.positionWeight = 0f;
            _fbik.solver.leftFootEffector.rotationWeight = 0.8f; 
            _fbik.solver.leftFootEffector.maintainRelativePositionWeight = 0.95f;
            _fbik.solver.leftLegChain.pull = 0.175f;
            _fbik.solver.leftLegChain.reach = 0.1f;
            _fbik.solver.leftLegChain.push = 0.15f;
            _fbik.solver.leftLegChain.pushParent = 0f;
            _fbik.solver.leftLegChain.bendConstraint.weight = 0.5f;

            _fbik.solver.rightFootEffector.positionWeight = 0f;
            _fbik.solver.rightFootEffector.rotationWeight = 0.8f;
            _fbik.solver.rightFootEffector.maintainRelativePositionWeight = 0.95f; 
            _fbik.solver.rightLegChain.pull = 0.175f;
            _fbik.solver.rightLegChain.reach = 0.1f;
            _fbik.solver.rightLegChain.push = 0.15f;
            _fbik.solver.rightLegChain.pushParent = 0f;
            _fbik.solver.rightLegChain.bendConstraint.weight = 0.5f;
        }

        /// <summary>
        /// Each LerpTo call moves its weights a fraction toward target. Mathf.Lerp clamps weight to
        /// 0..1, so 0 leaves them as they are and 1 snaps them. Called every frame with weight 0.5
        /// from 0 toward 1, the values run 0.5, 0.75, 0.875, closing half of the remaining gap each
        /// time.
        /// </summary>
        public void LeftArmIkPosRotLerpTo(float target, float weight)
        {
            leftHandEffector.ikeffector.positionWeight = Mathf.Lerp(leftHandEffector.ikeffector.positionWeight, target, weight);
            leftHandEffector.ikeffector.rotationWeight = Mathf.Lerp(leftHandEffector.ikeffector.rotationWeight, target, weight);
            _fbik.solver.leftShoulderEffector.positionWeight = Mathf.Lerp(_fbik.solver.leftShoulderEffector.positionWeight, target, weight); ;
            _fbik.solver.leftArmChain.bendConstraint.weight = Mathf.Lerp(_fbik.solver.leftArmChain.bendConstraint.weight, target, weight);
        }
        /// <summary>
        /// Same as LeftArmIkPosRotLerpTo but leaves the hand position weight alone, so the hand can
        /// stay pinned while rotation, shoulder and bend ease.
        /// </summary>
        public void LeftArmIkExPosLerpTo(float target, float weight)
        {
            leftHandEffector.ikeffector.rotationWeight = Mathf.Lerp(leftHandEffector.ikeffector.rotationWeight, target, weight);
            _fbik.solver.leftShoulderEffector.positionWeight = Mathf.Lerp(_fbik.solver.leftShoulderEffector.positionWeight, target, weight); ;
            _fbik.solver.leftArmChain.bendConstraint.weight = Mathf.Lerp(_fbik.solver.leftArmChain.bendConstraint.weight, target, weight);
        }
        public void LeftArmIkPosLerpTo(float target, float weight)
        {
            leftHandEffector.ikeffector.positionWeight = Mathf.Lerp(leftHandEffector.ikeffector.positionWeight, target, weight);
        }
        /// <summary>
        /// Drives pull, reach and push toward one shared target, so after enough calls all three
        /// become equal and the separate values set in InitFullbodyIk are lost.
        /// </summary>
        public void LeftArmIkPushPullLerpTo(float target, float weight)
        {
            _fbik.solver.leftArmChain.pull = Mathf.Lerp(_fbik.solver.leftArmChain.pull, target, weight);
            _fbik.solver.leftArmChain.reach = Mathf.Lerp(_fbik.solver.leftArmChain.reach, target, weight);
            _fbik.solver.leftArmChain.push = Mathf.Lerp(_fbik.solver.leftArmChain.push, target, weight);
        }

        /// <summary>
        /// Eases position, rotation and knee bend together. The Pos and Rot variants below move one
        /// weight each.
        /// </summary>
        public void LeftLegIkWeightLerpTo(float target, float weight)
        {
            leftFootEffector.ikeffector.positionWeight = Mathf.Lerp(leftFootEffector.ikeffector.positionWeight, target, weight);
            leftFootEffector.ikeffector.rotationWeight = Mathf.Lerp(leftFootEffector.ikeffector.rotationWeight, target, weight);
            _fbik.solver.leftLegChain.bendConstraint.weight = Mathf.Lerp(_fbik.solver.leftLegChain.bendConstraint.weight, target, weight);
        }
        public void LeftLegIkPosWeightLerpTo(float target, float weight)
        {
            leftFootEffector.ikeffector.positionWeight = Mathf.Lerp(leftFootEffector.ikeffector.positionWeight, target, weight);
        }
        public void LeftLegIkRotWeightLerpTo(float target, float weight)
        {
            leftFootEffector.ikeffector.rotationWeight = Mathf.Lerp(leftFootEffector.ikeffector.rotationWeight, target, weight);
        }

        public void RightArmIkPosRotLerpTo(float target, float weight)
        {
            rightHandEffector.ikeffector.positionWeight = Mathf.Lerp(rightHandEffector.ikeffector.positionWeight, target, weight);
            rightHandEffector.ikeffector.rotationWeight = Mathf.Lerp(rightHandEffector.ikeffector.rotationWeight, target, weight);
            _fbik.solver.rightShoulderEffector.positionWeight = Mathf.Lerp(_fbik.solver.rightShoulderEffector.positionWeight, target, weight); ;
            _fbik.solver.rightArmChain.bendConstraint.weight = Mathf.Lerp(_fbik.solver.rightArmChain.bendConstraint.weight, target, weight);
        }
        public void RightArmIkExPosLerpTo(float target, float weight)
        {
            rightHandEffector.ikeffector.rotationWeight = Mathf.Lerp(rightHandEffector.ikeffector.rotationWeight, target, weight);
            _fbik.solver.rightShoulderEffector.positionWeight = Mathf.Lerp(_fbik.solver.rightShoulderEffector.positionWeight, target, weight); ;
            _fbik.solver.rightArmChain.bendConstraint.weight = Mathf.Lerp(_fbik.solver.rightArmChain.bendConstraint.weight, target, weight);
        }
        public void RightArmIkPosLerpTo(float target, float weight)
        {
            rightHandEffector.ikeffector.positionWeight = Mathf.Lerp(rightHandEffector.ikeffector.positionWeight, target, weight);
        }
        public void RightArmIkPushPullLerpTo(float target, float weight)
        {
            _fbik.solver.rightArmChain.pull = Mathf.Lerp(_fbik.solver.rightArmChain.pull, target, weight);
            _fbik.solver.rightArmChain.reach = Mathf.Lerp(_fbik.solver.rightArmChain.reach, target, weight);
            _fbik.solver.rightArmChain.push = Mathf.Lerp(_fbik.solver.rightArmChain.push, target, weight);
        }

        public void RightLegIkWeightLerpTo(float target, float weight)
        {
            rightFootEffector.ikeffector.positionWeight = Mathf.Lerp(rightFootEffector.ikeffector.positionWeight, target, weight);
            rightFootEffector.ikeffector.rotationWeight = Mathf.Lerp(rightFootEffector.ikeffector.rotationWeight, target, weight);
            _fbik.solver.rightLegChain.bendConstraint.weight = Mathf.Lerp(_fbik.solver.rightLegChain.bendConstraint.weight, target, weight);
        }
        public void RightLegIkPosWeightLerpTo(float target, float weight)
        {
            rightFootEffector.ikeffector.positionWeight = Mathf.Lerp(rightFootEffector.ikeffector.positionWeight, target, weight);
        }
        public void RightLegIkRotWeightLerpTo(float target, float weight)
        {
            rightFootEffector.ikeffector.rotationWeight = Mathf.Lerp(rightFootEffector.ikeffector.rotationWeight, target, weight);
        }

        /// <summary>
        /// Works on the solver's body effector through the wrapper built in Awake with the hip
        /// bone.
        /// </summary>
        public void HipIkWeightLerpTo(float target, float weight)
        {
            hipEffector.ikeffector.positionWeight = Mathf.Lerp(hipEffector.ikeffector.positionWeight, target, weight);
            hipEffector.ikeffector.rotationWeight = Mathf.Lerp(hipEffector.ikeffector.rotationWeight, target, weight);
        }
        /// <summary>
        /// Eases the whole LookAtIK solver, whose target Start sets to the object tagged
        /// LOOK_AT_TARGET.
        /// </summary>
        public void LookAtLerpTo(float target, float weight)
        {
            lookAtIK.solver.IKPositionWeight = Mathf.Lerp(lookAtIK.solver.IKPositionWeight, target, weight);
        }
        /// <summary>
        /// Goes through the poser's own FBIK reference rather than _fbik, and changes the solver's
        /// master weight, which scales every effector at once.
        /// </summary>
        public void FBIKLerpTo(float target, float weight)
        {
            _poser.fbik.solver.IKPositionWeight = Mathf.Lerp(_poser.fbik.solver.IKPositionWeight, target, weight);
        }
        /// <summary>
        /// InitRig must come first because the effector wrappers below need the bones it finds. The
        /// IK components and the Animator are taken from this same GameObject, not from its
        /// children, and the effectors expect a FullBodyBipedIK there.
        /// </summary>
        private void Awake()
        {
            InitRig();

            _animator = GetComponent<Animator>();
            _fbik = GetComponent<RootMotion.FinalIK.FullBodyBipedIK>();
            _lookAtIk = GetComponent<RootMotion.FinalIK.LookAtIK>();
            // Must be filled before SetCustomShaderDepthOffset, which loops over this array.
            _customShaderControllers = GetComponentsInChildren<CustomShaderController>();
            _climberAnimationHandler = GetComponent<ClimberAnimationHandler>();

            SetCustomShaderDepthOffset(shaderZOffset);

            ///////////////////////////////////////////////////////////////////////////////////////
            // Effectors

            _leftHandEffector = new HandEffector
                (
                            effector:     _fbik.solver.leftHandEffector,
                            hand:         leftHandBone.gameObject,
                            attachment:   leftHandAttachement.transform,
                            shoulder:     leftClavicleBone.gameObject, // Fix wierd wrist rotation when the character's wrist bends 
                            mask:         ClimberPoser.MASK_LEFT_HAND
                );
            _rightHandEffector = new HandEffector
                (
                            effector:      _fbik.solver.rightHandEffector,
                            hand:          rightHandBone.gameObject,
                            attachment:    rightHandAttachement.transform,
                            shoulder:      rightClavicleBone.gameObject,  // Fix wierd wrist rotation when the character's wrist bends
                            mask:          ClimberPoser.MASK_RIGHT_HAND
                );
            _leftFootEffector = new FootEffector
                (
                            effector:     _fbik.solver.leftFootEffector,
                            foot:         leftFootBone.gameObject,
                            attachment:   leftFootAttachement.transform,
                            mask:         ClimberPoser.MASK_LEFT_FOOT
                );
            _rightFootEffector = new FootEffector
                (
                            effector:     _fbik.solver.rightFootEffector,
                            foot:         rightFootBone.gameObject,
                            attachment:   rightFootAttachement.transform,
                            mask:         ClimberPoser.MASK_RIGHT_FOOT
                );
            // The hip has no attachment transform, unlike the hands and feet.
            _hipEffector = new HipEffector
                (
                            effector:    _fbik.solver.bodyEffector,
                            hip:         hipBone.gameObject,
                            attachment:  null,
                            mask:        ClimberPoser.MASK_HIP
                );         
        }


        /// <summary>
        /// Cached once found. It stays null, and Update skips its health check, while no object
        /// carries the GAME_CONTROLLER tag or that object has no HealthManager.
        /// </summary>
        private HealthManager Health
        {
            get
            {
                if (_health == null && GameController != null)
                {
                    _health = GameController.GetComponent<HealthManager>();
                }
                return _health;
            }
        }

        /// <summary>
        /// Searched by tag until found, then cached.
        /// </summary>
        private GameObject GameController
        {
            get
            {
                if (_gameController == null)
                {
                    _gameController = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER);
                }
                return _gameController;
            }
        }

        /// <summary>
        /// Searched again whenever the cache is null or empty, so a hierarchy with no bodies is
        /// searched on every access.
        /// </summary>
        public Rigidbody[] Rigidbodies
        {
            get
            {
                if(_rigidbodies == null || _rigidbodies.Length <= 0)
                {
                    _rigidbodies = humanoidInnerHolder.gameObject.GetComponentsInChildren<Rigidbody>();
                }
                return _rigidbodies;
            }
        }
        /// <summary>
        /// Runs after every Awake, so the effectors, bones and solver references exist here. Start
        /// order matters: the poser is set up before InitAttachments poses it, and bodies turn
        /// kinematic before the hands are pinned.
        /// </summary>
        private void Start()
        {
            _poser = GetComponent<ClimberPoser>();

            // Must run before NullCheck, which checks the result.
            _lookAtTarget = GameObject.FindGameObjectWithTag(ClimberGameTags.LOOK_AT_TARGET).transform;
            _lookAtOverrider = GetComponent<LookAtOverrider>();

            NullCheck();

            ///////////////////////////////////////////////////////////////
            // Poser

            _poser.SetUp
                 (
                        hipLocalRot              :hipBone.transform.localRotation,
                        leftThighLocalRot        :leftThighBone.transform.localRotation,
                        rightThighLocalRot       :rightThighBone.transform.localRotation,
                        leftShinLocalRot         :leftShinBone.transform.localRotation,
                        rightShinLocalRot        :rightShinBone.transform.localRotation
                 );  

            ///////////////////////////////////////////////////////////////
            // Attachment
             
            InitAttachments();

            TurnToKinematic(humanoidInnerHolder.gameObject, true, 0.1f, 0.25f);
            TurnToUseGravity(humanoidInnerHolder.gameObject, false);

            /////////////////////////////////////////////////////////////////////////
            // Hand/holds
           
            InitHands();
            // Uses the same hold references as InitHands, so a hand's position weight is 1 exactly
            // when InitHands pinned it.
            InitFullbodyIk(LeftHandInitHold != null, RightHandInitHold != null);

            ////////////////////////////////////////////////////////////////////////
            // IK

            lookAtIK.solver.target = _lookAtTarget;

            // Hooks RollShoulders onto each solver pass. OnDestroy and StopRollShoulders remove
            // it.
            _fbik.solver.OnPostUpdate += this.RollShoulders;
            SetupRigidbodyTag(ClimberGameTags.PLAYER);
            // Runs after the tag step; every solid child collider gets a handler pointing back at
            // this controller.
            AddCollisionHandlers();
        }

        /// <summary>
        /// Both fields get the same start value, so GameHeight equals it until Update adds the hip
        /// height.
        /// </summary>
        public void InitializeGameHeight(float height)
        {
            _gameHeightInit = _gameHeight = height;
        }

        /// <summary>
        /// Each frame, checks for death before refreshing the height.
        /// </summary>
        private void Update()
        {
            // Fires once: Fall sets _fallen, which closes this branch. With DivineMode on, Fall
            // returns without setting _fallen, so this branch and its sound repeat every frame
            // while health stays at or below zero.
            if(!_isGameComplete && !_fallen && Health != null && Health.Value <= 0)
            {
                this.VoiceAhhAudioSource.PlayOneShot(VoiceAhhAudioSource.clip);
                Fall();
            }
            // Example: an initial height of 10 and a hip at world y 1.5 give 11.5.
            _gameHeight = _gameHeightInit + hipBone.transform.position.y;
        }
        /// <summary>
        /// Checks every inspector reference that later code uses, plus the look-at target found in
        /// Start, and reports each missing one through ClimberUtils.AssertOnTrue.
        /// </summary>
        private void NullCheck()
        {
            ClimberUtils.AssertOnTrue(humanoidOuterHolder == null, "humanoidOuterHolder is null.", this);
            ClimberUtils.AssertOnTrue(leftHandAttachement == null, "leftHandAttachement is null.", this);
            ClimberUtils.AssertOnTrue(rightHandAttachement == null, "rightHandAttachement is null.", this);
            ClimberUtils.AssertOnTrue(leftFootAttachement == null, "leftFootAttachement is null.", this);
            ClimberUtils.AssertOnTrue(rightFootAttachement == null, "rightFootAttachement is null.", this);
            ClimberUtils.AssertOnTrue(feetReachability == null, "feetReachability is null.", this);
            ClimberUtils.AssertOnTrue(handsReachability == null, "handsReachability is null.", this);
            ClimberUtils.AssertOnTrue(handPoseDispatcher == null, "handPoseDispatcher is null.", this);
            ClimberUtils.AssertOnTrue(footPoseDispatcher == null, "footPoseDispatcher is null.", this);
            ClimberUtils.AssertOnTrue(_lookAtTarget == null, "_lookAtTarget is null.", this);
        }

        /// <summary>
        /// Each lookup takes the first matching component under this object. The results back the
        /// bone properties and Awake's effectors.
        /// </summary>
        private void InitRig()
        {
            _humanoidInnerHolder   = GetComponentInChildren<HumanoidInnerHolder>();

            _headBone = GetComponentInChildren<HumanoidHeadBone>();
            _spineBone = GetComponentInChildren<HumanoidSpineBone>();
            _leftHandBone = GetComponentInChildren<HumanoidLeftHandBone>();
            _rightHandBone = GetComponentInChildren<HumanoidRightHandBone>();
            _leftFootBone = GetComponentInChildren<HumanoidLeftFootBone>();
            _rightFootBone = GetComponentInChildren<HumanoidRightFootBone>();
            _hipBone = GetComponentInChildren<HumanoidHipBone>();
            _leftClavicleBone = GetComponentInChildren<HumanoidLeftClavicleBone>();
            _rightClavicleBone = GetComponentInChildren<HumanoidRightClavicleBone>();
            _leftUpperArmBone = GetComponentInChildren<HumanoidLeftUpperArmBone>();
            _rightUpperArmBone = GetComponentInChildren<HumanoidRightUpperArmBone>();
            _leftForeArmBone = GetComponentInChildren<HumanoidLeftForeArmBone>();
            _rightForeArmBone = GetComponentInChildren<HumanoidRightForeArmBone>();
            _leftThighBone = GetComponentInChildren<HumanoidLeftThighBone>();
            _rightThighBone = GetComponentInChildren<HumanoidRightThighBone>();
            _leftShinBone = GetComponentInChildren<HumanoidLeftShinBone>();
            _rightShinBone = GetComponentInChildren<HumanoidRightShinBone>();
        }

        /// <summary>
        /// Filled in Awake from all children; the depth offset is written to each of them.
        /// </summary>
        private CustomShaderController[] _customShaderControllers;

        public void SetCustomShaderDepthOffset(float z)
        {
            foreach (CustomShaderController ctl in _customShaderControllers)
            {
                ctl.shaderVertexZOffset = z;
            }
        }

        /// <summary>
        /// Pins each hand that has an initial hold to that hold, using the grab edge pose and
        /// offset from the hand pose dispatcher for its side.
        /// </summary>
        private void InitHands()
        {
            if(LeftHandInitHold != null)
            { 
                InitHandsHelper(LeftHandInitHold, _leftHandEffector, handPoseDispatcher.leftHandGrabEdge, handPoseDispatcher.leftHandGrabEdgeOffset);
            }
            if(RightHandInitHold != null)
            {
                InitHandsHelper(RightHandInitHold, _rightHandEffector, handPoseDispatcher.rightHandGrabEdge, handPoseDispatcher.rightHandGrabEdgeOffset);
            }
        }

        /// <summary>
        /// Sets the poser flags so the hand counts as holding rather than moving to a hold. The
        /// interaction point is positioned in world space first; Transform.parent keeps the world
        /// position, so re-parenting then makes the point follow the hold without jumping.
        /// </summary>
        private void InitHandsHelper(HoldController hold, HandEffector effector, Transform handPose, Vector3 wristOffset)
        { 
            _poser.UnsetTransitioningFlag(effector);
            _poser.SetHoldingFlag(effector);
            
            effector.hold                            = hold;
            effector.interactionPoint.position       = hold.targetPoint.position + wristOffset;
            effector.interactionPoint.parent         = hold.transform;
            effector.handPoser.poseRoot              = handPose;
            // The hand poser fully adopts the grab pose at once.
            effector.handPoser.weight                = 1.0f;
        }

        /// <summary>
        /// Unsubscribes so that the solver holds no delegate to a destroyed controller.
        /// </summary>
        private void OnDestroy()
        {
            StopRollShoulders();
        }

        private void InitAttachments()
        {
            // Initial Setup
            _poser.SetPose(new Pose(), ClimberPoser.MASK_ALL);
        }

        public void StopRollShoulders()
        {
            if (_fbik != null)
            {
                _fbik.solver.OnPostUpdate -= this.RollShoulders;
            }
        }

        /// <summary>
        /// Runs after each solver pass and then starts one more pass by hand, so the shoulders are
        /// rolled and the arms solved again from that new state. The second pass fires this handler
        /// again; _doneUpdate is true then, so the handler clears it and returns. Trace: pass one
        /// rolls and sets true; pass two finds true and resets to false; the next frame starts
        /// again from false.
        /// </summary>
        public void RollShoulders()
        {            
            if (_fbik == null)
            {
                return;
            }
            if (_doneUpdate == true)
            {
                _doneUpdate = false;
                return;
            }
            _leftHandEffector.RollShoulder();
            _rightHandEffector.RollShoulder();
            _doneUpdate = true;
            // Calling the solver from inside its own post-update is what the _doneUpdate flag
            // guards, stopping endless nesting.
            _fbik.solver.Update();
        }

        public void ResetShoulders()
        {
           _leftHandEffector.ResetShoulder();
           _rightHandEffector.ResetShoulder();
        }

        /// <summary>
        /// Does nothing if already fallen or if DivineMode is on. Otherwise it sets _fallen first,
        /// so a call made during the steps below returns, then makes the poser fall, reports game
        /// over and aborts the stone dropper on the tagged game controller.
        /// </summary>
        public void Fall()
        {
            if(_fallen || SROptions.Current.DivineMode)
            {
                return;
            }
            _fallen = true;
            _poser.Fall();
            NavigationController.SingletonAcrossScenesInstance.GameOver();
            GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER).GetComponent<StoneDropper>().AbortAll();
        }

        /// <summary>
        /// Sets the flag, which also stops Update from triggering a fall, reports the win, then
        /// plays the final animation after animDelaySec seconds.
        /// </summary>
        public void GameComplete(ClimberFinalHold finalHold)
        {
            _isGameComplete = true;
            NavigationController.SingletonAcrossScenesInstance.YouWin();
            StartCoroutine(GameCompleteCoroutine(finalHold, animDelaySec));
        }

        /// <summary>
        /// Child colliders with isTrigger set are skipped; every other collider's GameObject gets a
        /// new PlayerCollisionHandler.
        /// </summary>
        private void AddCollisionHandlers()
        {
            Collider[] colliders = GetComponentsInChildren<Collider>();
            foreach(Collider collider in colliders)
            {
                if (collider.isTrigger == false)
                {
                    PlayerCollisionHandler handler = collider.gameObject.AddComponent<PlayerCollisionHandler>();
                    handler.Climber = this;
                }
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a time scale of zero holds the animation back.
        /// </summary>
        private System.Collections.IEnumerator GameCompleteCoroutine(ClimberFinalHold finalHold, float delay)
        {
            yield return new WaitForSeconds(delay);
            _climberAnimationHandler.TurnToAnimation(finalHold, finalAnimType);
        }

        /// <summary>
        /// Applied once in Awake; a later change needs a call to SetCustomShaderDepthOffset to
        /// reach the shaders.
        /// </summary>
        public float shaderZOffset = -1.0f;
        /// <summary>
        /// Default delay of 0.6 seconds between a win and the final animation.
        /// </summary>
        public float animDelaySec = 0.6f;

        public HumanoidOuterHolder humanoidOuterHolder;

        public HandLeftAttachement  leftHandAttachement;
        public HandRightAttachement rightHandAttachement;

        public FootLeftAttachement  leftFootAttachement;
        public FootRightAttachement rightFootAttachement;

        /// <summary>
        /// RemoveComponentsFromRagdoll destroys the GameObjects these point at, not only the
        /// components.
        /// </summary>
        public FeetReachabilityController feetReachability;
        public HandReachabilityController handsReachability;

        public HandPoseDispatcher handPoseDispatcher;
        public FootPoseDispatcher footPoseDispatcher;

        /// <summary>
        /// World position, not an offset from the climber, because Instantiate receives it as an
        /// absolute position.
        /// </summary>
        public Vector3 pendulumRagdollOffset;

        private HealthManager _health;
        private RoundRobinAudioSource _handToHoldAudioRR;
        private RoundRobinAudioSource _gruntingAudioRR;
        /// <summary>
        /// Toggles on each RollShoulders call so that only every other call rolls the shoulders and
        /// re-solves.
        /// </summary>
        private bool _doneUpdate = false;

        // IK
        private RootMotion.FinalIK.FullBodyBipedIK _fbik;
        private RootMotion.FinalIK.LookAtIK _lookAtIk;
        private Animator _animator;
        private ClimberPoser _poser;
        private HandEffector  _leftHandEffector;
        private HandEffector  _rightHandEffector;
        private FootEffector _leftFootEffector;
        private FootEffector _rightFootEffector;
        private HipEffector _hipEffector;
        private ClimberAnimationHandler _climberAnimationHandler;

        // Owned GameObject
        private GameObject _pendulumRagdoll;
        private AudioSource _voiceAhhAudioSource;



        private HoldController _leftHandInitHold;
        private HoldController _rightHandInitHold;

        // For fast access
        private HumanoidInnerHolder _humanoidInnerHolder;
        private HumanoidHeadBone _headBone;
        private HumanoidSpineBone _spineBone;
        private HumanoidLeftHandBone _leftHandBone;
        private HumanoidRightHandBone _rightHandBone;
        private HumanoidLeftFootBone _leftFootBone;
        private HumanoidRightFootBone _rightFootBone;
        private HumanoidLeftClavicleBone _leftClavicleBone;
        private HumanoidRightClavicleBone _rightClavicleBone;
        private HumanoidLeftUpperArmBone _leftUpperArmBone;
        private HumanoidRightUpperArmBone _rightUpperArmBone;
        private HumanoidLeftForeArmBone _leftForeArmBone;
        private HumanoidRightForeArmBone _rightForeArmBone;
        private HumanoidHipBone _hipBone;
        private HumanoidLeftThighBone _leftThighBone;
        private HumanoidRightThighBone _rightThighBone;
        private HumanoidLeftShinBone _leftShinBone;
        private HumanoidRightShinBone _rightShinBone;

        /// <summary>
        /// Base height fixed by InitializeGameHeight; Update adds the hip's world y to it.
        /// </summary>
        private float _gameHeightInit;

        private bool _fallen = false;
        private bool _isGameComplete = false;

        /// <summary>
        /// Built lazily by the handle properties and never destroyed here.
        /// </summary>
        private GameObject _ragdollLeftHandHandle;
        private GameObject _ragdollRightHandHandle;

        private float _gameHeight;

        private GameObject _gameController;

        private Transform _lookAtTarget;
        private LookAtOverrider _lookAtOverrider;
        /// <summary>
        /// Cache for Rigidbodies, refilled while null or empty.
        /// </summary>
        private Rigidbody[] _rigidbodies;
    }
}
