/*
 * Dispatches climber pose states on two tracks, one for Update and one for LateUpdate. Each track
 * compares a requested next state with its current one and, when they differ, starts a fresh state
 * object. Reach and Fall store a request and reset the current state to NOOP, so even a repeated
 * request dispatches again. A FALL aborts every running state before it starts.
 */
using UnityEngine;
using RootMotion.FinalIK;

namespace midafen.braneria.ClimberGame
{
	public class PoseStateMachine
	{
		public enum StateEnum
		{
			NOOP,
			REACH,
			HANG,
			IDLE,
			MISS,
			FALL
		};
		
		
		// Update() or ParallelTask()
		private StateEnum	_currentStateUpdate;
		private StateEnum	_nextStateUpdate;

		// LateUpdate() or LateParallelTask()
		private StateEnum	_currentStateLateUpdate;
		private StateEnum	_nextStateLateUpdate;

		// common
		private ClimberPoser		_poser;
		private HoldsManager		_holdsManager;

		// current target
		private HoldController		_activeHold;

		// each poses
		private ReachPoseState		_reachState;
		private HangPoseState		_hangState;
		private FallPoseState		_fallState;
		private IdlePoseState		_idleState;

		public PoseStateMachine(ClimberPoser poser, HoldsManager holdsManager)
		{
			_poser = poser;
			CurrentStateUpdate = StateEnum.NOOP;
			NextStateUpdate = StateEnum.NOOP;
			CurrentStateLateUpdate = StateEnum.NOOP;
			NextStateLateUpdate = StateEnum.NOOP;
			_holdsManager = holdsManager;
		}

		public StateEnum CurrentStateUpdate
		{
			get { return _currentStateUpdate; }
			set { _currentStateUpdate = value; }
		}

		/// <summary>
		/// Once FALL is stored the setter ignores every later value, including the NOOP from
		/// AbortAll, so later Reach or Fall calls dispatch FALL again.
		/// </summary>
		public StateEnum NextStateUpdate { 
			get 
			{ 
				return _nextStateUpdate; 
			} 
			set 
			{
				if(_nextStateUpdate != StateEnum.FALL)
				{
					_nextStateUpdate = value;
				}

			} 
		}

		public StateEnum CurrentStateLateUpdate
		{
			get { return _currentStateLateUpdate; }
			set { _currentStateLateUpdate = value; }
		}
		
		public StateEnum NextStateLateUpdate
		{
			get { return _nextStateLateUpdate; }
			set { _nextStateLateUpdate = value; }
		}

		public void StateDispatchInUpdate()
		{
			if(NextStateUpdate != CurrentStateUpdate)
			{
				switch(NextStateUpdate)
				{
				case StateEnum.IDLE:
				{
					if(_idleState != null)
					{
						_idleState.Abort(false);
					}
					_idleState = new IdlePoseState(_poser, ClimberPoser.TASK_ID_IDLE);
					_idleState.Begin();
					break;
				}
				case StateEnum.REACH:
					// With a hand still moving the reach is skipped, yet the current state below
					// still becomes REACH, so the request is dropped rather than retried.
					if(_poser.IsAtLeastOneHandTransitioning()) break;
					_reachState = new ReachPoseState(_poser, ClimberPoser.TASK_ID_REACH, _holdsManager, _activeHold);
					_reachState.Begin();
					break;
				case StateEnum.FALL:
					// AbortAll's NOOP request is ignored by the FALL latch, so the current state
					// still ends up as FALL.
					AbortAll();
					_fallState = new FallPoseState(_poser, ClimberPoser.TASK_ID_FALL);
					_fallState.Begin();
					break;
				default:
					break;
				}
				CurrentStateUpdate = NextStateUpdate;
			}
		}


		public void StateDispatchInLateUpdate()
		{
			if(NextStateLateUpdate != CurrentStateLateUpdate)
			{
				switch(NextStateLateUpdate)
				{
				case StateEnum.HANG:
				{
					if(_hangState != null)
					{
						_hangState.Abort(true);
					}
					_hangState = new HangPoseState(_poser, _holdsManager, ClimberPoser.TASK_ID_HANG);
					// Clearing the reference lets the next HANG or AbortAll skip aborting a hang
					// that has already ended.
					_hangState.onAbortEndDelegate += () => { _hangState = null; };
					_hangState.Begin();
					// request next state passively.
					NextStateLateUpdate = StateEnum.IDLE;
					break;
				}
				}
				CurrentStateLateUpdate = NextStateLateUpdate;
			}
		}

		/// <summary>
		/// Aborts all.
		/// if some state require to abort all, excute this.
		/// </summary>
		public void AbortAll()
		{
			if(_reachState != null)
			{
				_reachState.Abort(true);
			}
			if(_hangState != null)
			{
				_hangState.Abort(true);
			}
			if(_fallState != null)
			{
				_fallState.Abort(true);
			}
			if(_idleState != null)
			{
				_idleState.Abort(true);
			}
			CurrentStateUpdate = StateEnum.NOOP;
			NextStateUpdate = StateEnum.NOOP;
		}

		/// <summary>
		/// Reach the specified hold.
		/// </summary>
		/// <param name="hold">Hold.</param>
		public void Reach(HoldController hold)
		{
			_activeHold = hold;
			CurrentStateUpdate = StateEnum.NOOP;
			NextStateUpdate = StateEnum.REACH;
		}

		public void Fall()
		{
			CurrentStateUpdate = StateEnum.NOOP;
			NextStateUpdate = StateEnum.FALL;
		}
	}
}
