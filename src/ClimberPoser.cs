/*
 * Drives a climbing character's full-body IK by moving the IK target (attachment) transforms and
 * setting per-limb IK weights, with limbs picked by single-bit masks. Each Update it stores the
 * bone positions, then lets a PoseStateMachine dispatch; the machine gets a second dispatch in
 * LateUpdate. Two int bit fields record which limbs are on a hold and which are mid-motion, and
 * the state machine and foot coroutines read and change them through the Set/Unset methods. Start
 * wires each effector's target to its attachment transform, builds the state machine and starts an
 * endless coroutine that releases feet. The body holder is lerped to keep a fixed offset from the
 * head.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

namespace midafen.braneria.ClimberGame
{
    public class ClimberPoser : MonoBehaviour
    {
        // Tasks
        public static readonly int TASK_ID_IDLE = 1;
        /// <summary>
        /// Task ids, like the body-part masks below, are distinct powers of two, so several can be
        /// combined in one int with bitwise OR.
        /// </summary>
        public static readonly int TASK_ID_REACH = 2;
        public static readonly int TASK_ID_HANG = 4;
        public static readonly int TASK_ID_FOOT = 8;
        public static readonly int TASK_ID_FALL = 16;
        // Body parts
        public static readonly int MASK_LEFT_HAND = 1;
        /// <summary>
        /// Each body part owns one bit: left hand 1, right hand 2, left foot 4, right foot 8, hip
        /// 16, so MASK_ALL below is 31.
        /// </summary>
        public static readonly int MASK_RIGHT_HAND = 2;
        public static readonly int MASK_LEFT_FOOT = 4;
        public static readonly int MASK_RIGHT_FOOT = 8;
        public static readonly int MASK_HIP = 16;
        // Body Part Group
        public static readonly int MASK_ALL = ClimberPoser.MASK_LEFT_HAND + ClimberPoser.MASK_RIGHT_HAND + ClimberPoser.MASK_LEFT_FOOT + ClimberPoser.MASK_RIGHT_FOOT + ClimberPoser.MASK_HIP;
        /// <summary>
        /// Groups are built by adding single bits, which only works because no bit repeats: both
        /// hands 3, below hands 28, hands and feet 15 (every limb but the hip), feet 12, above hip
        /// 19.
        /// </summary>
        public static readonly int MASK_BOTH_HANDS = ClimberPoser.MASK_LEFT_HAND + ClimberPoser.MASK_RIGHT_HAND;
        public static readonly int MASK_BELOW_HANDS = ClimberPoser.MASK_LEFT_FOOT + ClimberPoser.MASK_RIGHT_FOOT + ClimberPoser.MASK_HIP;
        public static readonly int MASK_HANDS_FEET = ClimberPoser.MASK_LEFT_HAND + ClimberPoser.MASK_RIGHT_HAND + ClimberPoser.MASK_LEFT_FOOT + ClimberPoser.MASK_RIGHT_FOOT;
        public static readonly int MASK_FEET = ClimberPoser.MASK_LEFT_FOOT + ClimberPoser.MASK_RIGHT_FOOT;
        public static readonly int MASK_ABOVE_HIP = ClimberPoser.MASK_LEFT_HAND + ClimberPoser.MASK_RIGHT_HAND + ClimberPoser.MASK_HIP;

        /// <summary>
        /// These statics are shared by every ClimberPoser instance, and Start writes
        /// ikWeightDefault and separationAllowance back to 1.0 and 0.017, so values set earlier are
        /// lost. separationAllowance is the y tolerance used by IsReachedVertically.
        /// </summary>
        public static float ikWeightDefault = 1.0f;
        public static float ikBoneRotateWeight = 0.0f;
        public static float separationAllowance = 0.017f;

        public ClimberController climber;
        public RootMotion.FinalIK.FullBodyBipedIK fbik;
        /// <summary>
        /// Null until Start and again after DestoryStateMachine; Update, LateUpdate, Reach and Fall
        /// check for null, so they do nothing outside that window.
        /// </summary>
        private PoseStateMachine _stateMachine;

        /// <summary>
        /// When true, Start puts both hands into the grab-edge hand pose and queues HANG as the
        /// state machine's next LateUpdate state.
        /// </summary>
        public bool doHangAtStart = false;

        /// <summary>
        /// Start sets both to ikWeightDefault, and every Update clamps them to the 0..1 range.
        /// </summary>
        public float leftHandWeight = 1.0f;
        public float rightHandWeight = 1.0f;

        /// <summary>
        /// Horizontal tolerance for IsVec1VerticallyInLineWithVec2; Start puts back 0.03 if it
        /// finds zero.
        /// </summary>
        public static float verticallyInLineMergine = 0.03f;

        private HoldsManager _holdsManager;
        /// <summary>
        /// Resolved on first use from the game controller's HoldsManagerAccessor. It needs
        /// _gameController, which is only found in Start, so it must not be read before Start.
        /// </summary>
        private HoldsManager TheHoldsManager
        {
            get
            {
                if (_holdsManager == null)
                {
                    _holdsManager = _gameController.GetComponent<HoldsManagerAccessor>().holdsManager;
                }
                return _holdsManager;
            }
        }

        private LookAtOverrider _lookAtOverrider;
        /// <summary>
        /// Fetched from this GameObject on first use. If the component is absent the cache stays
        /// null, so the lookup runs again on every later access.
        /// </summary>
        public LookAtOverrider TheLookAtOverrider
        {
            get
            {
                if (_lookAtOverrider == null)
                {
                    _lookAtOverrider = gameObject.GetComponent<LookAtOverrider>();
                }
                return _lookAtOverrider;
            }
        }

        public int debugCoroutineMask = 0;

        //============================
        // WaitFor + coroutine param
        //============================
        [HideInInspector]
        public Vector3 headBoneUpdatedWorldPos;
        /// <summary>
        /// Update copies these positions once per frame, before the state machine dispatch, so
        /// every reader that frame sees the same values. Coroutines read them instead of asking the
        /// transforms.
        /// </summary>
        [HideInInspector]
        public Vector3 hipBoneUpdatedWorldPos;
        [HideInInspector]
        public Vector3 leftHandUpdatedBoneWorldPos;
        [HideInInspector]
        public Vector3 rightHandUpdatedBoneWorldPos;
        [HideInInspector]
        public Vector3 leftFootUpdatedBoneWorldPos;
        [HideInInspector]
        public Vector3 rightFootUpdatedBoneWorldPos;
        /// <summary>
        /// Start treats zero as unset and fills (-0.225, -0.6, 0) for the left foot and (0.225,
        /// -0.6, 0) for the right, so an offset that is meant to be zero cannot be kept.
        /// </summary>
        public Vector3 leftFootRelaxedOffset = Vector3.zero;
        public Vector3 rightFootRelaxedOffset = Vector3.zero;
        /// <summary>
        /// This is the hip's local position, yet IsFootTooHigh subtracts a foot's world y from its
        /// y.
        /// </summary>
        public Vector3 hipUpdatedBoneLocalPos;

        public AnimationCurve armIKReachCurve;

        
        //============================
        // Per update
        // 
        // holding state transition flag
        //============================
        private int _holdingState = 0;
        /// <summary>
        /// Both fields use the MASK_ bits: a bit is set in _holdingState while that limb is on a
        /// hold and in _transitioningState while it is moving. The helpers recognise only the four
        /// limb effectors, so the hip bit is never set through them.
        /// </summary>
        private int _transitioningState = 0;

        //============================
        // Per Pose
        //============================
        // The last vertical distance between left and right hand
        private float _lastVerticalHandDistance = 0;
        /// <summary>
        /// Only the sign is used: IsClimbingUpward counts values &gt;= 0 as upward, so the starting
        /// value of 0 reads as upward.
        /// </summary>
        public float lastVerticalHandDistance
        {
            get { return _lastVerticalHandDistance; }
            set { _lastVerticalHandDistance = value; }
        }
        // The last horizontal distance between left and right hand
        private float _lastHorizontalHandDistance = 0;
        /// <summary>
        /// Same sign rule as the vertical distance: values &gt;= 0, including the starting 0, count
        /// as toward the right.
        /// </summary>
        public float lastHorizontalHandDistance
        {
            get { return _lastHorizontalHandDistance; }
            set { _lastHorizontalHandDistance = value; }
        }

        private bool _isRagdoll = false;
        public bool isRagdoll {
            get { return _isRagdoll; }
            set { _isRagdoll = value; }
        }

        //============================
        // Per Climber character
        //============================
        private Vector3 _headToHumanoidOriginOffset;

        //Max distance tolerance between the hand and the target hold.
        //If the hand exceed this distance, it will be released from the hold
        private float _maxHandToHoldDist;

        /// <summary>
        /// Default local rotations of the hip, thighs and shins, filled by SetUp.
        /// </summary>
        private Quaternion _hipLocalRotDefault;
        public Quaternion HipLocalRotDefault
        {
            get { return _hipLocalRotDefault; }
            set { _hipLocalRotDefault = value; }
        }

        private Quaternion _leftThighLocalRotDefault;
        public Quaternion LeftThighLocalRotDefault
        {
            get { return _leftThighLocalRotDefault; }
            set { _leftThighLocalRotDefault = value; }
        }
        private Quaternion _rightThighLocalRotDefault;
        public Quaternion RightThighLocalRotDefault
        {
            get { return _rightThighLocalRotDefault; }
            set { _rightThighLocalRotDefault = value; }
        }

        private Quaternion _leftShinLocalRotDefault;
        public Quaternion LeftShinLocalRotDefault
        {
            get { return _leftShinLocalRotDefault; }
            set { _leftShinLocalRotDefault = value; }
        }
        private Quaternion _rightShinLocalRotDefault;
        public Quaternion RightShinLocalRotDefault
        {
            get { return _rightShinLocalRotDefault; }
            set { _rightShinLocalRotDefault = value; }
        }

        /// <summary>
        /// Defaults are set in Start only when a value is zero: 0.25 is the threshold in
        /// IsFootTooHigh, and 0.5 is the drop below the hip at which FeetRelaseCoroutine releases a
        /// foot.
        /// </summary>
        private float _hipToFootMinDist;
        private float _hipToKneeMinDist;

        public PoseStateMachine StateMachine
        {
            get { return _stateMachine; }
        }

        /// <summary>
        /// Seconds that the foot-release loop waits after each pass over both feet.
        /// </summary>
        private float _footReleaseInterval = 0.1f;

        private ReachPoseState.HandMotionType _lastHandMotionType;
        public ReachPoseState.HandMotionType lastHandMotionType
        {
            get { return _lastHandMotionType; }
            set { _lastHandMotionType = value; }
        }

        /// <summary>
        /// Found by tag in Start; TheHoldsManager depends on it.
        /// </summary>
        private GameObject _gameController;

        void Start()
        {

            //================
            // Init
            //================
            _gameController = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER);
            // Because these statics are shared, the values set here apply to every poser in the
            // scene.
            ikWeightDefault = 1.0f;
            separationAllowance = 0.017f;
            leftHandWeight = ikWeightDefault;
            rightHandWeight = ikWeightDefault;
            // Zero means unset here, so each threshold gets its default only if nothing has
            // written a value before Start.
            if(_maxHandToHoldDist == 0)
            {
                _maxHandToHoldDist = 0.95f;
            }
            if(_hipToFootMinDist == 0)
            {
                _hipToFootMinDist = 0.25f;
            }
            if(_hipToKneeMinDist == 0)
            {
                _hipToKneeMinDist = 0.5f;
            }
            if(verticallyInLineMergine == 0)
            {
                verticallyInLineMergine = 0.03f;
            }
            //For undetermined state
            if(leftFootRelaxedOffset == Vector3.zero)
            {
                leftFootRelaxedOffset = new Vector3(-0.225f, -0.6f, 0.0f);
            }
            if(rightFootRelaxedOffset == Vector3.zero)
            {
                rightFootRelaxedOffset = new Vector3(0.225f, -0.6f, 0.0f);
                
            }
            lastHandMotionType = ReachPoseState.HandMotionType.NO_FREE_HAND;
            // Once each limb's IK target is its attachment transform, SetPose and
            // FixFeetToCurrentPos can move a limb just by moving that transform.
            climber.leftHandEffector.ikeffector.target = climber.leftHandAttachement.transform;
            climber.rightHandEffector.ikeffector.target = climber.rightHandAttachement.transform;
            climber.leftFootEffector.ikeffector.target = climber.leftFootAttachement.transform;
            climber.rightFootEffector.ikeffector.target = climber.rightFootAttachement.transform;
            //=============================
            // Init StateMachine
            //=============================
            _stateMachine = new PoseStateMachine(this, TheHoldsManager);

            // The current LateUpdate state becomes NOOP and the next becomes HANG, which leaves
            // the switch into hanging to the state machine's LateUpdate dispatch.
            if (doHangAtStart)
            {
                _stateMachine.CurrentStateLateUpdate = PoseStateMachine.StateEnum.NOOP;
                _stateMachine.NextStateLateUpdate = PoseStateMachine.StateEnum.HANG;
                InitialHandPose();
            }

            //============================
            // Init IK weights
            // Make foot weight 0.0f
            //============================
            SetIKRotationWeight(1.0f, MASK_BOTH_HANDS);//Hands rotation IK is turned on here, and will never be changed
            SetIKRotationWeight(0.0f, MASK_FEET);//Feet rotation IK is turned off here

            //String Direction Init
            _isRagdoll = false;
            _lastVerticalHandDistance = 0.0f;
            _lastHorizontalHandDistance = 0.0f;

            //=======================
            // Y axis difference between downward(original) and upward pose
            //=======================
            _headToHumanoidOriginOffset =
                climber.humanoidOuterHolder.transform.position - climber.headBone.transform.position;

            // The head-to-holder offset taken just above is what SetHumanoidPosition adds back to
            // the head position. _lastVerticalHandDistance was just set to 0, so IsClimbingUpward
            // is true and force is false: feet are released only by the range and height checks.
            StartCoroutine(FeetRelaseCoroutine(!IsClimbingUpward()));
            return;
        }

        /// <summary>
        /// Sets both hand posers to their grab-edge pose roots at full weight.
        /// </summary>
        void InitialHandPose()
        {
            InitialHandPoseHelper(climber.leftHandEffector, climber.handPoseDispatcher.leftHandGrabEdge);
            InitialHandPoseHelper(climber.rightHandEffector, climber.handPoseDispatcher.rightHandGrabEdge);
        }

        void InitialHandPoseHelper(HandEffector effector, Transform handGrabPose)
        {
            effector.handPoser.poseRoot = handGrabPose;
            effector.handPoser.weight = 1.0f;
        }

        // Update is called once per frame
        void Update()
        {
            //============================
            // WaitFor + coroutine param
            //============================
            headBoneUpdatedWorldPos = climber.headBone.transform.position;
            hipBoneUpdatedWorldPos = climber.hipBone.transform.position;
            leftHandUpdatedBoneWorldPos = climber.leftHandBone.transform.position;
            rightHandUpdatedBoneWorldPos = climber.rightHandBone.transform.position;
            leftFootUpdatedBoneWorldPos = climber.leftFootBone.transform.position;
            rightFootUpdatedBoneWorldPos = climber.rightFootBone.transform.position;
            hipUpdatedBoneLocalPos = climber.hipBone.transform.localPosition;

            // Clamping keeps any value written to these weights in the 0..1 range.
            leftHandWeight = Mathf.Clamp01(leftHandWeight);
            rightHandWeight = Mathf.Clamp01(rightHandWeight);

            // Dispatching after the position copy lets the states see this frame's values.
            if (_stateMachine != null)
            {
                _stateMachine.StateDispatchInUpdate();
            }
        }

        void OnDestroy()
        {
            // Aborts the state machine's work before the component goes away.
            DestoryStateMachine();
        }

        /// <summary>
        /// Each pair is an exact complement, so exactly one direction is true at a time, and zero
        /// counts as upward or toward the right.
        /// </summary>
        public bool IsClimbingUpward()
        {
            return _lastVerticalHandDistance >= 0.0f;
        }
        public bool IsClimbingDownward()
        {
            return _lastVerticalHandDistance < 0.0f;
        }

        public bool IsClimbingTowardRight()
        {
            return _lastHorizontalHandDistance >= 0.0f;
        }
        public bool IsClimbingTowardLeft()
        {
            return _lastHorizontalHandDistance < 0.0f;
        }

        private void LateUpdate()
        {
            // A second dispatch each frame, which Unity runs after every Update call.
            if(_stateMachine != null)
                _stateMachine.StateDispatchInLateUpdate();
        }

        //---------------
        // Interface
        //---------------
        public void SetUp(Quaternion hipLocalRot,
                          Quaternion leftThighLocalRot,
                          Quaternion rightThighLocalRot,
                          Quaternion leftShinLocalRot,
                          Quaternion rightShinLocalRot)
        {
            this.HipLocalRotDefault = hipLocalRot;
            this.LeftThighLocalRotDefault = leftThighLocalRot;
            this.RightThighLocalRotDefault = rightThighLocalRot;
            this.LeftShinLocalRotDefault = leftShinLocalRot;
            this.RightShinLocalRotDefault = rightShinLocalRot;
        }

        /// <summary>
        /// Takes the world positions of the four attachment targets; the hip is not part of a Pose.
        /// </summary>
        public Pose GetCurrentPose()
        {
            return new Pose(climber.leftHandAttachement.transform.position,
                            climber.rightHandAttachement.transform.position,
                            climber.leftFootAttachement.transform.position,
                            climber.rightFootAttachement.transform.position);
        }

        public void SetPose(Pose pose, int mask)
        {
            // Each bit in mask chooses one limb. For example, MASK_FEET (12) moves only the two
            // foot attachments, and the hip bit has no effect because a Pose has no hip.
            if ((mask & MASK_LEFT_HAND) == MASK_LEFT_HAND)
            {
                climber.leftHandAttachement.transform.localPosition = pose.leftHandAttachementPos;
            }
            if ((mask & MASK_RIGHT_HAND) == MASK_RIGHT_HAND)
            {
                climber.rightHandAttachement.transform.localPosition = pose.rightHandAttachementPos;
            }
            if ((mask & MASK_LEFT_FOOT) == MASK_LEFT_FOOT)
            {
                climber.leftFootAttachement.transform.localPosition = pose.leftFootAttachementPos;
            }
            if ((mask & MASK_RIGHT_FOOT) == MASK_RIGHT_FOOT)
            {
                climber.rightFootAttachement.transform.localPosition = pose.rightFootAttachementPos;
            }
        }

        public void SetIKWeight(float weight, int mask)
        {
            // Sets position weights and, unlike SetPose, honours the hip bit: SetIKWeight(0,
            // MASK_BELOW_HANDS) (28) zeroes both feet and the hip.
            if ((mask & MASK_LEFT_HAND) == MASK_LEFT_HAND)
            {
                climber.leftHandEffector.ikeffector.positionWeight = weight;
            }
            if ((mask & MASK_RIGHT_HAND) == MASK_RIGHT_HAND)
            {
                climber.rightHandEffector.ikeffector.positionWeight = weight;
            }
            if ((mask & MASK_LEFT_FOOT) == MASK_LEFT_FOOT)
            {
                climber.leftFootEffector.ikeffector.positionWeight = weight;
            }
            if ((mask & MASK_RIGHT_FOOT) == MASK_RIGHT_FOOT)
            {
                climber.rightFootEffector.ikeffector.positionWeight = weight;
            }
            if ((mask & MASK_HIP) == MASK_HIP)
            {
                climber.hipEffector.ikeffector.positionWeight = weight;
            }
        }

        public void SetIKRotationWeight(float weight, int mask)
        {
            // Sets rotation weights with the same bit selection; Start sets the hands to 1 and the
            // feet to 0.
            if ((mask & MASK_LEFT_HAND) == MASK_LEFT_HAND)
            {
                climber.leftHandEffector.ikeffector.rotationWeight = weight;
            }
            if ((mask & MASK_RIGHT_HAND) == MASK_RIGHT_HAND)
            {
                climber.rightHandEffector.ikeffector.rotationWeight = weight;
            }
            if ((mask & MASK_LEFT_FOOT) == MASK_LEFT_FOOT)
            {
                climber.leftFootEffector.ikeffector.rotationWeight = weight;
            }
            if ((mask & MASK_RIGHT_FOOT) == MASK_RIGHT_FOOT)
            {
                climber.rightFootEffector.ikeffector.rotationWeight = weight;
            }
            if ((mask & MASK_HIP) == MASK_HIP)
            {
                climber.hipEffector.ikeffector.rotationWeight = weight;
            }
        }
        /////////////////////////
        //
        // General
        //
        /////////////////////////

        public void FixFeetToCurrentPos()
        {
            // Pins both foot targets where the foot bones were in this frame's Update copy, then
            // gives foot IK full weight so the feet stay there.
            climber.leftFootAttachement.transform.position = leftFootUpdatedBoneWorldPos;
            climber.rightFootAttachement.transform.position = rightFootUpdatedBoneWorldPos;
            SetIKWeight(1.0f, MASK_FEET);
        }
        public void Reach(HoldController hold)
        {
            // Reach and Fall forward to the state machine and do nothing when it is null.
            if(_stateMachine != null)
                _stateMachine.Reach(hold);
        }
        public void Fall()
        {
            if(_stateMachine != null)
                _stateMachine.Fall();
        }


        public void DestoryStateMachine()
        {
            // Aborts and then nulls the machine, so later dispatches stop; a second call does
            // nothing.
            if(_stateMachine != null)
            {
                _stateMachine.AbortAll();
                _stateMachine = null;
            }
        }

        /////////////////////////
        //
        // Static Methods
        //
        /////////////////////////
        public static bool IsLeftHand(AttachingEffector effector)
        {
            // Tests a single bit of the effector's mask, so an effector whose mask has several
            // bits can pass more than one of these checks.
            return (ClimberPoser.MASK_LEFT_HAND & effector.bodyPartMask) == ClimberPoser.MASK_LEFT_HAND;
        }

        public static bool IsRightHand(AttachingEffector effector)
        {
            return (ClimberPoser.MASK_RIGHT_HAND & effector.bodyPartMask) == ClimberPoser.MASK_RIGHT_HAND;

        }

        public static bool IsLeftFoot(AttachingEffector effector)
        {
            return (ClimberPoser.MASK_LEFT_FOOT & effector.bodyPartMask) == ClimberPoser.MASK_LEFT_FOOT;

        }

        public static bool IsRightFoot(AttachingEffector effector)
        {
            return (ClimberPoser.MASK_RIGHT_FOOT & effector.bodyPartMask) == ClimberPoser.MASK_RIGHT_FOOT;

        }

        public static bool IsHip(AttachingEffector effector)
        {
            return (ClimberPoser.MASK_HIP & effector.bodyPartMask) == ClimberPoser.MASK_HIP;

        }

        public static bool IsNotHeld(HoldController hold)
        {
            // A hold counts as free when it has no HandEffector; nothing else on the hold is
            // checked.
            return hold.HandEffector == null;
        }
        /////////////////////////
        //
        // Getter methods
        //
        /////////////////////////
        private bool IsTransitioning(int mask)
        {
            // Every bit in mask must be set: with MASK_BOTH_HANDS (3), both hands must be moving.
            // The AtLeastOne methods below test instead whether any bit is set (> 0).
            return (_transitioningState & mask) == mask;
        }
        public bool IsHolding(int mask)
        {
            return (_holdingState & mask) == mask;
        }
        public bool IsLeftHandHolding()
        {
            return IsHolding(ClimberPoser.MASK_LEFT_HAND);
        }
        public bool IsRightHandHolding()
        {
            return IsHolding(ClimberPoser.MASK_RIGHT_HAND);
        }
        public bool AreBothHandsHolding()
        {
            return IsHolding(ClimberPoser.MASK_BOTH_HANDS);
        }
        public bool IsLeftFootHolding()
        {
            return  IsHolding(ClimberPoser.MASK_LEFT_FOOT);
        }
        public bool IsRightFootHolding()
        {
            return IsHolding(ClimberPoser.MASK_RIGHT_FOOT);
        }
        public bool IsAtLeastOneRimHolding()
        {
            // MASK_HANDS_FEET leaves out the hip bit, so only the four limbs count.
            return (_holdingState & MASK_HANDS_FEET) > 0;
        }
        public bool IsAtLeastOneHandHolding()
        {
            return (_holdingState & MASK_BOTH_HANDS) > 0;
        }

        public bool IsLeftHandTransitioning()
        {
            return IsTransitioning(ClimberPoser.MASK_LEFT_HAND);
        }
        public bool IsRightHandTransitioning()
        {
            return IsTransitioning(ClimberPoser.MASK_RIGHT_HAND);
        }
        public bool IsLeftFootTransitioning()
        {
            return IsTransitioning(ClimberPoser.MASK_LEFT_FOOT);
        }
        public bool IsRightFootTransitioning()
        {
            return IsTransitioning(ClimberPoser.MASK_RIGHT_FOOT);
        }
        public bool AreBothHandsTransitioning()
        {
            return (_transitioningState & MASK_BOTH_HANDS) == MASK_BOTH_HANDS;
        }
        public bool IsAtLeastOneRimTransitioning()
        {
            return (_transitioningState & ClimberPoser.MASK_HANDS_FEET) > 0;
        }
        public bool IsAtLeastOneHandTransitioning()
        {
            return (_transitioningState & ClimberPoser.MASK_BOTH_HANDS) > 0;
        }

        /////////////////////////
        //
        // Humanoid's position
        //
        /////////////////////////

        /// <summary>
        /// Correct the humanoid position, so that the volume of head and hip will be in the air of hands
        /// </summary>
        public void SetHumanoidPosition(bool asCoroutine, float speed, float offset)
        {
            // The target keeps the head-to-holder offset measured in Start and then drops by
            // offset. Without a coroutine, the lerp factor is deltaTime * speed: at 60 fps and
            // speed 3 it is 0.05, so each call covers 5% of the remaining distance and has to be
            // repeated every frame.
            Vector3 target = this.headBoneUpdatedWorldPos + this._headToHumanoidOriginOffset;
            target += Vector3.down * offset;
            if (asCoroutine)
            {
                // The coroutine records the start position once and reaches the target after about
                // 1/speed seconds. Calling again starts a separate coroutine, and both keep
                // writing the position.
                StartCoroutine(HumanoidPosCoroutine(climber.humanoidOuterHolder.transform.position, target, speed));
            }
            else
            {
                HumanoidPosHelper(climber.humanoidOuterHolder.transform.position, target, Time.deltaTime * speed);
            }
        }
        public void SetHumanoidPosition(bool asCoroutine, float speed)
        {
            float offset = 0.0f;
            // The body sits lower when not climbing upward: 0.45 below the head-based target
            // instead of 0.35.
            if (!IsClimbingUpward())
            {
                offset = 0.45f;
            }
            else
            {
                offset = 0.35f;
            }
            SetHumanoidPosition(asCoroutine, speed, offset);
        }

        IEnumerator HumanoidPosCoroutine(Vector3 initPos, Vector3 target, float speed)
        {
            float weight = 0.0f;
            // speed must be positive, or weight never reaches 1 and the loop never ends. The last
            // step can push weight past 1, but Vector3.Lerp clamps it, so the holder ends exactly
            // at the target.
            while (weight < 1.0f)
            {
                weight += Time.deltaTime * speed;
                
                HumanoidPosHelper(initPos, target, weight);
                yield return null;
            }
        }
        void HumanoidPosHelper(Vector3 initPos, Vector3 target, float weight)
        {
            climber.humanoidOuterHolder.transform.position = Vector3.Lerp(initPos, target, weight);
        }

        /////////////////////////
        //
        // Hands' position
        //
        /////////////////////////

        public bool IsHandReachable(HoldController hold)
        {
            // Vector2.Distance drops z when given these positions, so reach is measured in x and y
            // only. A hand that is holding must be within _maxHandToHoldDist (0.95 by default);
            // hands that are not holding are not checked, so with no hand holding, every hold
            // counts as reachable.
            if (IsLeftHandHolding())
            {
                float distance = Vector2.Distance(climber.leftHandBone.transform.position, hold.targetPoint.position);
                if (distance > _maxHandToHoldDist)
                {
                    return false;
                }
            }
            if (IsRightHandHolding())
            {
                float distance = Vector2.Distance(climber.rightHandBone.transform.position, hold.targetPoint.position);
                if (distance > _maxHandToHoldDist)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsHandReachedOrIrrelevant()
        {
            // True when no hand is moving, or when any moving hand that has a hold is within
            // separationAllowance of that hold's y. For example, hold at y 1.50 and hand at 1.49
            // gives 0.01 <= 0.017, so true.
            if (!IsAtLeastOneHandTransitioning())
            {
                return true;
            }
            else
            {
                if (IsLeftHandTransitioning())
                {
                    if (climber.leftHandEffector.hold != null)
                    {
                        if (IsReachedVertically(climber.leftHandEffector.hold.transform.position, leftHandUpdatedBoneWorldPos))
                        {
                            return true;
                        }
                    }
                }
                if (IsRightHandTransitioning())
                {
                    if (climber.rightHandEffector.hold != null)
                    {
                        if (IsReachedVertically(climber.rightHandEffector.hold.transform.position, rightHandUpdatedBoneWorldPos))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// If one of hands is attached on the lower position than hips, the humanoid is leaning back like wait up from a hammock,
        /// that means climber will topple.
        /// Currently, it is not supported that the climber's animation.
        /// </summary>
        /// <returns></returns>
        public bool willTopple()
        {
            // True when either hand bone is less than 0.045 above the hip bone, which includes a
            // hand below the hip. For example, hand y 1.04 and hip y 1.00 give a gap of 0.04, so
            // true.
            float minLeaningBackGap = 0.045f;
            if (climber.leftHandBone.transform.position.y - climber.hipBone.transform.position.y < minLeaningBackGap
                ||
                climber.rightHandBone.transform.position.y - climber.hipBone.transform.position.y < minLeaningBackGap)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set the the holding flag trigged by the creating effector
        /// According to the detecting state transition (ex, PoseStateMachine) 
        ///, the target state(pose) goal will be determined
        /// </summary>
        /// <param name="effector"></param>
        private void SetEffectorFlagHelper(AttachingEffector effector, ref int flag)
        {
            // Finds the limb by comparing references with the climber's four effectors; any other
            // effector leaves flag unchanged. Because it uses OR, setting the same bit twice is
            // harmless.
            if (effector == climber.leftHandEffector)
            {
                flag |= MASK_LEFT_HAND;
            }
            else if (effector == climber.rightHandEffector)
            {
                flag |= MASK_RIGHT_HAND;
            }
            else if (effector == climber.leftFootEffector)
            {
                flag |= MASK_LEFT_FOOT;
            }
            else if (effector == climber.rightFootEffector)
            {
                flag |= MASK_RIGHT_FOOT;
            }
        }

        private void UnsetEffectorFlagHelper(AttachingEffector effector, ref int flag)
        {
            if (effector == climber.leftHandEffector)
            {
                // MASK_ALL minus one bit keeps every other limb bit, for example 31 - 1 = 30, so
                // the AND clears only that limb (and any bit above the hip's).
                flag &= MASK_ALL - MASK_LEFT_HAND;
            }
            else if (effector == climber.rightHandEffector)
            {
                flag &= MASK_ALL - MASK_RIGHT_HAND;
            }
            else if (effector == climber.leftFootEffector)
            {
                flag &= MASK_ALL - MASK_LEFT_FOOT;
            }
            else if (effector == climber.rightFootEffector)
            {
                flag &= MASK_ALL - MASK_RIGHT_FOOT;
            }
        }
        /// <summary>
        /// Clear all flags
        /// </summary>
        /// <param name="flag"></param>
        private void UnsetAllFlagsHelper(ref int flag)
        {
            flag = 0;
        }

        public void SetTransitioningFlag(AttachingEffector effector)
        {
            SetEffectorFlagHelper(effector, ref _transitioningState);
        }

        public void UnsetTransitioningFlag(AttachingEffector effector)
        {
            UnsetEffectorFlagHelper(effector, ref _transitioningState);
        }

        public void SetHoldingFlag(AttachingEffector effector)
        {
            SetEffectorFlagHelper(effector, ref _holdingState);
        }

        public void UnsetHoldingFlag(AttachingEffector effector)
        {
            UnsetEffectorFlagHelper(effector, ref _holdingState);
        }
        /// <summary>
        /// Only the transitioning field has a clear-all; holding bits stay as they are.
        /// </summary>
        public void UnsetAllTransitioningFlags()
        {
            UnsetAllFlagsHelper(ref _transitioningState);
        }

        /// <summary>
        /// Get which one of the holding hands is located higher in the world space.
        /// If no hand is holding a hold, return zero vector.
        /// </summary>
        /// <returns></returns>
        public Vector3 GetHigherHandHoldPosition()
        {
            // Uses the attachment targets, not the holds themselves. With equal heights the right
            // hand wins, because the comparison is strict, and the zero vector for no holding hand
            // looks the same as a real position at the origin.
            Vector3 leftHandPos = climber.leftHandAttachement.transform.position;
            Vector3 rightHandPos = climber.rightHandAttachement.transform.position;
            if (AreBothHandsHolding())
            {
                if (IsVec1AboveVec2(leftHandPos, rightHandPos))
                {
                    return leftHandPos;
                }
                else
                {
                    return rightHandPos;
                }
            }
            else if (IsLeftHandHolding())
            {
                return leftHandPos;
            }
            else if (IsRightHandHolding())
            {
                return rightHandPos;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Check if vec1 is located higher or not
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        public static bool IsVec1AboveVec2(Vector3 vec1, Vector3 vec2)
        {
            // These comparisons are strict, so points at equal height or x are neither above/below
            // nor left/right of each other.
            return vec1.y > vec2.y;
        }

        public static bool IsVec1BelowVec2(Vector3 vec1, Vector3 vec2)
        {
            return vec1.y < vec2.y;
        }
        public static bool IsVec1LeftOfVec2(Vector3 vec1, Vector3 vec2)
        {
            return vec1.x < vec2.x;
        }
        public static bool IsVec1RightOfVec2(Vector3 vec1, Vector3 vec2)
        {
            return vec1.x > vec2.x;
        }

        /// <summary>
        /// Check wheter vec1 is located vertically in line with(x pos equal) vec2(upper one)
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        public static bool IsVec1VerticallyInLineWithVec2(Vector3 vec1, Vector3 vec2)
        {
            // Strictly under the margin: with 0.03, an x difference of 0.02 counts as in line, and
            // 0.03 does not.
            return Mathf.Abs(vec1.x - vec2.x) < verticallyInLineMergine;
        }

        /// <summary>
        /// Check wheter two points are virtually in same altitude
        /// Virtual is because there is an allowance range
        /// </summary>
        /// <returns></returns>
        public static bool IsReachedVertically(Vector3 vec1, Vector3 vec2)
        {
            // Inclusive bound: a y difference equal to separationAllowance still counts as
            // reached.
            return Mathf.Abs(vec1.y - vec2.y) <= separationAllowance;
        }

        /// <summary>
        /// If left hand is still holding, return the length between the holding position and the current position.
        /// If not holding, reutrn inifinity.
        /// </summary>
        /// <returns></returns>
        private float GetLeftHandToHoldDistance()
        {
            // Returning Infinity for a hand that is not holding makes any distance limit treat
            // that hand as out of range.
            if (!IsLeftHandHolding())
            {
                return Mathf.Infinity;
            }
            return Mathf.Abs(Vector3.Distance(climber.leftHandBone.transform.position, climber.leftHandEffector.interactionPoint.position));
        }


        //////////////////////////////
        //
        // Foot 
        //
        //////////////////////////////
        private IEnumerator FeetRelaseCoroutine(bool force)
        {
            // Runs for as long as the coroutine lives. For each foot: a foot with a hold is
            // released when force is set or when its hold is not in the manager's in-range list
            // for that foot; a foot with no hold is released when the hip is more than
            // _hipToKneeMinDist above it. The helper itself checks the holding and transitioning
            // bits, so it may do nothing.
            FootEffector[] footEffectors = { climber.leftFootEffector, climber.rightFootEffector };
            while (true)
            {
                foreach (FootEffector footEffector in footEffectors)
                {
                    if (footEffector.hold != null)
                    {
                        // if foot is holding, check it is in the range
                        if (footEffector.IsLeftFoot())
                        {
                            if (force || !TheHoldsManager.GetHoldsLeftFootInRange().Contains(footEffector.hold))
                            {
                                // Awaiting the nested coroutine means one foot fades out
                                // completely before the next foot is checked.
                                yield return StartCoroutine(HelperFootRelaseCoroutine(footEffector));
                            }
                        }
                        if (footEffector.IsRightFoot())
                        {
                            if (force || !TheHoldsManager.GetHoldsRightFootInRange().Contains(footEffector.hold))
                            {
                                yield return StartCoroutine(HelperFootRelaseCoroutine(footEffector));
                            }
                        }
                    }
                    else if(footEffector.IsLeftFoot())
                    {
                        if(hipBoneUpdatedWorldPos.y - leftFootUpdatedBoneWorldPos.y > _hipToKneeMinDist)
                        {
                            yield return StartCoroutine(HelperFootRelaseCoroutine(footEffector));
                        }
                    }
                    else
                    {
                        if (hipBoneUpdatedWorldPos.y - rightFootUpdatedBoneWorldPos.y > _hipToKneeMinDist)
                        {
                            yield return StartCoroutine(HelperFootRelaseCoroutine(footEffector));
                        }
                    }
                    // Waits a frame after each foot, and then _footReleaseInterval after each full
                    // pass.
                    yield return null;
                }
                yield return new WaitForSeconds(_footReleaseInterval);

            }
        }
        #region Humanoid-Foot Set
        #region Setter methods


        public bool IsFootTooHigh(FootEffector footEffector)
        {
            if (footEffector.IsLeftFoot())
            {
                // True when the difference exceeds _hipToFootMinDist (0.25 by default).
                return hipUpdatedBoneLocalPos.y - leftFootUpdatedBoneWorldPos.y > _hipToFootMinDist;
            }
            else
            {
                return hipUpdatedBoneLocalPos.y - rightFootUpdatedBoneWorldPos.y > _hipToFootMinDist;
            }
        }

        private IEnumerator HelperFootRelaseCoroutine(FootEffector footEffector)
        {
            // release if it is holding and not in transition
            if (!IsTransitioning(footEffector.bodyPartMask) && IsHolding(footEffector.bodyPartMask))
            {
                // Order matters: the hold is released, the holding bit is cleared, and the
                // transitioning bit is set, so repeat calls skip this foot while it fades.
                TheHoldsManager.ReleaseEffector(footEffector);
                UnsetHoldingFlag(footEffector);
                SetTransitioningFlag(footEffector);
                float feetWeight = 0.0f;
                float feetCumTime = 0.0f;
                RootMotion.FinalIK.IKEffector ikeffector = footEffector.ikeffector;
                float weightInit = ikeffector.positionWeight;
                const float feetWeightRatio = 3.0f;
                // The position weight fades from its current value to 0 in about 1/3 s: at 60 fps
                // feetWeight grows by 0.05 per frame. The loop ends once it passes 1, and Lerp
                // clamps that step to exactly 0 before the transitioning bit is cleared.
                while (feetWeight <= 1.0f)
                {
                    feetCumTime += Time.deltaTime;
                    feetWeight = feetCumTime * feetWeightRatio;
                    ikeffector.positionWeight = Mathf.Lerp(weightInit, 0.0f, feetWeight);
                    yield return null;
                }
                UnsetTransitioningFlag(footEffector);
                yield return null;
            }
        }
        #endregion
        #endregion
    }
}
