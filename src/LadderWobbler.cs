/*
 * Sways a ladder's yaw back and forth while the climber holds any of its child holds. Each frame
 * it counts how many of its holds are among HoldsManager's holds in use. While that count is
 * positive, it pins the ladder to its start position and swings it between the minLimit and
 * maxLimit yaw offsets, speeding up toward maxSpeed and squeaking while either hand moves. When
 * the ladder is unused, it stops at whatever angle it had.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace midafen.braneria.ClimberGame
{
	public class LadderWobbler : MonoBehaviour
	{
		public float minLimit;
		public float maxLimit;
		public float minSpeed;
		public float maxSpeed;
		public float smooth;

		private GameObject 		_gameController;
		private ClimberPoser 	_poser;
		private HoldsManager 	_holdsManager;
		
		private float 			_initXAngle;
		private float 			_initYAngle;
		private float			_initZAngle;
		
		private Vector3			_initPos;
		private float 			_currentSpeed;
		private HashSet<HoldController> _holds;

		private Vector3 _leftAngle;
		private Vector3 _rightAngle;

		private RoundRobinAudioSource _audioSqueakRR;
		private int _inUseHolderCount;

		void Start ()
		{
			_gameController  = GameObject.FindGameObjectWithTag (ClimberGameTags.GAME_CONTROLLER);
			_poser 			 = _gameController.GetComponent<ClimberPoserAccessor>().poser;
			_holdsManager 	 = _gameController.GetComponent<HoldsManagerAccessor>().holdsManager;
			
			_initXAngle 	= transform.rotation.eulerAngles.x;
			_initYAngle 	= transform.rotation.eulerAngles.y;
			_initZAngle 	= transform.rotation.eulerAngles.z;
			
			_initPos = transform.position;

			_currentSpeed 	= minSpeed;
			_holds 			= new HashSet<HoldController>();
			// Only the active child holds found at Start are tracked; holds added later are not.
			foreach (var item in GetComponentsInChildren<HoldController>()) {
				_holds.Add(item);
			}

			// These are yaw offsets from the starting rotation; for example, start yaw 90 with
			// limits -5 and 5 swings between 85 and 95. The ladder starts at the left end.
			_leftAngle  = new Vector3(_initXAngle, _initYAngle + minLimit, _initZAngle);
			_rightAngle = new Vector3(_initXAngle, _initYAngle + maxLimit, _initZAngle);
			transform.eulerAngles = _leftAngle;

			_audioSqueakRR = SFXRoundRobinAcessor.GetAudioRoundRobinSource(SFXRoundRobinAcessor.Type.WOOD_SQUEAK);
			ClimberUtils.AssertOnTrue(_audioSqueakRR == null, "RoundRobinAudioSource not set", this);
		}

		void Update()
		{
			// This is recomputed each frame, so grabbing or releasing any child hold takes effect
			// on the next Update.
			_inUseHolderCount = _holds.Intersect(_holdsManager.HoldsInUse).Count();
			
			if (IsInUse()) {
				Wobble ();
			}
		}
		
		void Wobble ()
		{
		
			// reset position and angle in case something push the ladder (moving etc)
			transform.position = this._initPos;
			
			// Speed rises toward maxSpeed at rate deltaTime but falls three times faster; for
			// example, at speed 1 and smooth 1 a full sway takes 2 seconds.
			if (IsInUse() &&
			    (_poser.IsRightHandTransitioning() ||
			     _poser.IsLeftHandTransitioning())) {
				// smoothly set speed to max as long as climber moves hand
				_currentSpeed = Mathf.Lerp(_currentSpeed, maxSpeed, Time.deltaTime);
				
				// This is called on every frame that either hand is moving.
				_audioSqueakRR.PlayOnceRoundRobin();
			} else {
				// smoothly reduce speed to min
				_currentSpeed = Mathf.Lerp(_currentSpeed, minSpeed, Time.deltaTime * 3);
			}			
			
			// Sin() returns value in [-1, 1]
			// Convert it to [0, 1]
			var t = (Mathf.Sin(Time.time * _currentSpeed * Mathf.PI * smooth) + 1)/2f;

			// wobbling
			transform.eulerAngles = Vector3.Lerp (_leftAngle, _rightAngle, t);
		}

		/// <summary>
		/// True when at least one child hold was counted as in use this frame.
		/// </summary>
		public bool IsInUse()
		{
			return _inUseHolderCount > 0;
		}
	}
} // namespace
