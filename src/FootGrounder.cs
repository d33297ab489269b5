/*
 * Blends one foot bone's rotation while the ClimberPoser reports that foot as holding. On the
 * first holding frame it records the foot's rotation, then each LateUpdate lerps toward the
 * over-edge rotation and then on to the on-edge rotation, writing after Update. Update copies both
 * target rotations from the foot pose dispatcher only while inactive, so they stay fixed for the
 * whole blend.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
    /// <summary>
    /// FootGrounder turns a holding foot onto the hold, first over the edge and then onto it.
    /// This does feels more realistic, but is not very visible to the eye in this perspective. 
    /// </summary>
    public class FootGrounder : MonoBehaviour
    {
        public bool isLeftFoot;
        private float _smooth;
        private FootEffector _footEffector;
        private Quaternion _origFootRot;
        private Quaternion _targetOnRot;
        private Quaternion _targetOverRot;
        private float _cumTime;
        private float _overshootPoint;
        private bool _active;
        private ClimberPoser _poser;

        private void Start()
        {
            _poser = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER).GetComponent<ClimberPoserAccessor>().poser;
            _smooth = 1.5f;
            _overshootPoint = 0.55f;
            if(isLeftFoot)
            {
                _footEffector = _poser.climber.leftFootEffector;
            }
            else
            {
                _footEffector = _poser.climber.rightFootEffector;
            }
        }

        private void Update()
        {
            if(!_active)
            {
                if(isLeftFoot)
                {
                    _targetOnRot = _poser.climber.footPoseDispatcher.leftFootOnEdgeRotation;
                    _targetOverRot = _poser.climber.footPoseDispatcher.leftFootOverEdgeRotation;
                }else
                {
                    _targetOnRot = _poser.climber.footPoseDispatcher.rightFootOnEdgeRotation;
                    _targetOverRot = _poser.climber.footPoseDispatcher.rightFootOverEdgeRotation;
                }
            }
        }
        void LateUpdate()
        {
            if (_poser == null || _footEffector == null)//Before start is null
            {
                return;
            }
            // if active, run
            if(_poser.IsHolding(_footEffector.bodyPartMask))
            {
                // Resetting on the first holding frame makes each new hold start blending from
                // wherever the foot is.
                if(!_active)
                {
                    _cumTime = 0.0f;
                    _origFootRot = _footEffector.bodyPart.transform.rotation;
                    _active = true;
                }
                GroundFoot();
            }else
            {
                _active = false;
            }
        }
        void GroundFoot()
        {
            // _cumTime grows 1.5 per second: the first phase lasts until 0.55 (about 0.37 s), and
            // the second covers the remaining 0.45 and reaches the on-edge rotation at 1.0. After
            // that Quaternion.Lerp clamps, so the foot stays on target.
            _cumTime += Time.deltaTime * _smooth;
            // Lerp to target
            if(_cumTime < _overshootPoint)
            {
                _footEffector.bodyPart.transform.rotation = Quaternion.Lerp(_origFootRot, _targetOverRot, _cumTime / (_overshootPoint));
            }else
            {
                _footEffector.bodyPart.transform.rotation = Quaternion.Lerp(_targetOverRot, _targetOnRot, (_cumTime - _overshootPoint) / (1.0f - _overshootPoint));
            }
        }
    }
}
