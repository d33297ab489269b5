/*
 * Keeps the camera trailing the climber's head bone. Start finds the poser through the
 * game-controller tag, takes the head bone as target and records the starting offset to it. Each
 * physics step then either eases the position in x and y, or, when vertical moves are off, there
 * is no poser or it is a ragdoll, only turns to face the head.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
public class CameraController : MonoBehaviour
{
    public float moveSmoothing;
    public float rotateSmoothing;

	Transform _target;
    ClimberPoser _poser;
    bool _noVerticalMove;
    Vector3 _offset;

    public bool noVerticalMove
    {
        get{ return _noVerticalMove; }
        set{ _noVerticalMove = value; }
    }

    // Use this for initialization
    void Start()
    {
        _poser = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER).GetComponent<ClimberPoserAccessor>().poser;

        _target = _poser.climber.headBone.transform; // headbone as camera target, better than headlight
        _offset = transform.position - _target.position;

        // A zero from the inspector counts as unset; a real zero would freeze the camera, since
        // the interpolation factor would stay 0.
        if (moveSmoothing == 0)
            moveSmoothing = 0.9f;
        if (rotateSmoothing == 0)
            rotateSmoothing = 3f;
    }

    // Called every fixed framerate frame
    void FixedUpdate()
    {
        if (noVerticalMove || _poser == null || _poser.isRagdoll)
        {
            // Look at and dampen the rotation
            gameObject.transform.localRotation = Quaternion.Slerp(gameObject.transform.localRotation, Quaternion.LookRotation(_target.position - transform.position), Time.deltaTime * rotateSmoothing);
        }
        else
        {
            // z stays where it is, so only x and y follow. With a 0.02 s fixed step and smoothing
            // 0.9, the factor is 0.018, and the camera covers 1.8% of the gap per step.
            Vector3 newPos = new Vector3(_target.position.x, _target.position.y, transform.position.z) + new Vector3(_offset.x, _offset.y, 0); 
            transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime * moveSmoothing);
        }
    }
}
}
