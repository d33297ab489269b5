/*
 * Idle pose state: both state-machine queries return IDLE and there are no serial steps. One
 * endless parallel coroutine eases the look-at IK target toward the look-at overrider's
 * recommendation, polling every 0.1 s while one exists and every 1 s otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;

namespace midafen.braneria.ClimberGame {
	public class IdlePoseState : PoseStateBehaviour {

		private ClimberPoser _poser;
		private float _intervalShort = 0.1f;
		private float _intervalLong = 1f;

		public IdlePoseState (ClimberPoser poser, int taskId) : base (poser, taskId) {
			_poser = poser;
		}

		public override PoseStateMachine.StateEnum GetNextStateLateUpdate() {
			return PoseStateMachine.StateEnum.IDLE;
		}

		public override PoseStateMachine.StateEnum GetNextStateUpdate() {
			return PoseStateMachine.StateEnum.IDLE;
		}


		public override List<IEnumerator> MakeParallelCoroutines() {
			List<IEnumerator> coroutines = new List<IEnumerator> ();
			coroutines.Add (HelperIdleCoroutine ());
			return coroutines;
		}

		public override List<IEnumerator> MakeSerialCoroutines() {
			List<IEnumerator> coroutines = new List<IEnumerator> ();
			return coroutines;
		}

		private IEnumerator HelperIdleCoroutine () {
			float smooth = 20f;
			IKSolverLookAt ikSolver = _poser.climber.lookAtIK.solver;
			// Never returns; it stops only when Abort stops the parallel coroutines.
			while (true) {
				Transform lookAtTarget = _poser.TheLookAtOverrider.GetRecommendation ();
				if (lookAtTarget != null) {
					// Moves Time.deltaTime * 20 of the remaining gap each step, e.g. 40% at 0.02 s
					// per frame; Lerp clamps t at 1.
					ikSolver.target.position = Vector3.Lerp (ikSolver.target.position, lookAtTarget.position,  Time.deltaTime * smooth);
					yield return new WaitForSeconds (_intervalShort);
				} else {
					yield return new WaitForSeconds (_intervalLong);
				}
			}
		}
	}
}
