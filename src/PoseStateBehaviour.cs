using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	//This is a parent wrapper of abstract state behaviour for state machine.

	//This class contains an array of IEnumerator coroutine.
	//When action initialised by PoseState class (StartCoroutine(poseState)),
	//all member coroutines are performed in order being added in the array.
	// However, coroutines can be performed at parallel by making them in the same list and yield after that list.

	//When clients wish to abort the current action,
	//Abort() method is performed while stopping all coroutines in one time.
	public abstract class PoseStateBehaviour {

		private ClimberPoser _poser;
		private bool isSerialTaskActive = false;
		private List<IEnumerator> _coroutineEnums;
		private IEnumerator _coroutineDoneEnum = null;

		public delegate void OnAbortEnd ();
		public OnAbortEnd onAbortEndDelegate = null;

		public delegate void OnBeginStart ();
		public OnBeginStart onBeginStartDelegate = null;

		public delegate void OnDone ();
		public OnDone onSerialTaskDoneDelegate = null;

		//mainly used to Manage States
		public abstract List<IEnumerator> MakeSerialCoroutines ();
		public abstract List<IEnumerator> MakeParallelCoroutines ();
		public abstract PoseStateMachine.StateEnum GetNextStateUpdate ();
		public abstract PoseStateMachine.StateEnum GetNextStateLateUpdate ();

		public PoseStateBehaviour (ClimberPoser poser, int taskId) {
			_poser = poser;
			_coroutineEnums = new List<IEnumerator> ();
			isSerialTaskActive = false;
		}

		public ClimberPoser poser {
			get {
				return _poser; 
			}
			set {
				_poser = value;
			}
		}

		/// <summary>
		/// Stops the members and then the pending Done enumerator. The state is handed on here only
		/// when no Done enumerator was ever created.
		/// </summary>
		public virtual void AbortAll (bool stateChange) {
			Abort (false);
			if (_coroutineDoneEnum != null) {
				_poser.StopCoroutine (_coroutineDoneEnum);
			} else if (stateChange) {
				_poser.StateMachine.NextStateUpdate = this.GetNextStateUpdate ();
				_poser.StateMachine.NextStateLateUpdate = this.GetNextStateLateUpdate ();
			}
		}

		/// <summary>
		/// Stops only the coroutines gathered by BeginSubCoroutines. The Done enumerator keeps
		/// running, so the done delegate and state hand-over can still follow.
		/// </summary>
		public virtual void Abort (bool stateChange) {
			foreach (IEnumerator coroutineEnum in _coroutineEnums) {
				_poser.StopCoroutine (coroutineEnum);
			}
			isSerialTaskActive = false;
			_coroutineEnums.Clear ();
			if (onAbortEndDelegate != null) {
				onAbortEndDelegate.Invoke ();
			}
			if (stateChange) {
				_poser.StateMachine.NextStateUpdate = this.GetNextStateUpdate ();
				_poser.StateMachine.NextStateLateUpdate = this.GetNextStateLateUpdate ();
			}
		}

		/// <summary>
		/// With interrupt, the previous run is stopped and the next states are set before this run
		/// starts.
		/// </summary>
		public virtual void Begin (bool interrupt) {
			if (interrupt) {
				Abort (true);
			}
			Begin ();
		}

		public virtual void Begin () {
			if (onBeginStartDelegate != null) {
				onBeginStartDelegate.Invoke ();
			}
			_poser.StartCoroutine(BeginCoroutines());
		}

		public bool IsSerialTaskActive () {
			return isSerialTaskActive;
		}

		//note: At a parent class, it's a virtual function.
		//At derived classes, it's often an override function.
		public virtual IEnumerator Done () {
			if (onSerialTaskDoneDelegate != null) {
				onSerialTaskDoneDelegate.Invoke ();
			}
			_poser.StateMachine.NextStateUpdate = this.GetNextStateUpdate ();
			_poser.StateMachine.NextStateLateUpdate = this.GetNextStateLateUpdate ();
			yield return null;
		}

		/// <summary>
		/// The Done enumerator is created once and reused. Running Begin again yields an already
		/// finished enumerator, so Done's delegate and state change do not repeat.
		/// </summary>
		private IEnumerator BeginCoroutines() {
			isSerialTaskActive = true;
			if (_coroutineDoneEnum == null) {
				_coroutineDoneEnum = Done ();
			}
			yield return _poser.StartCoroutine (BeginSubCoroutines ());
			yield return _poser.StartCoroutine (_coroutineDoneEnum);
			isSerialTaskActive = false;
		}

		/// <summary>
		/// Both lists are recorded before any of them starts, so Abort can stop all of them.
		/// Parallel ones are started without waiting. Serial ones run one after another, and this
		/// coroutine ends when the last serial one ends.
		/// </summary>
		private IEnumerator BeginSubCoroutines() {
			List<IEnumerator> coroutineSerialEnums = this.MakeSerialCoroutines ();
			List<IEnumerator> coroutineParallelEnums = this.MakeParallelCoroutines ();
			_coroutineEnums.AddRange (coroutineSerialEnums);
			_coroutineEnums.AddRange (coroutineParallelEnums);
			foreach (IEnumerator ienum in coroutineParallelEnums) {
				_poser.StartCoroutine (ienum);
			}

			foreach (IEnumerator ienum in coroutineSerialEnums) {
				yield return _poser.StartCoroutine (ienum);
			}
		}
	}
}
