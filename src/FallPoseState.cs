/*
 * Turns the climber into a falling ragdoll: one serial coroutine removes the pendulum ragdoll,
 * resets the shoulders, reconfigures the inner humanoid's physics and sets the poser's ragdoll
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace midafen.braneria.ClimberGame
{
	public class FallPoseState : PoseStateBehaviour
	{
		public FallPoseState(
			ClimberPoser poser,
			int taskId) : base(poser, taskId) 
		{
		}
		
		/// <summary>
		/// Both update checks return IDLE unconditionally, so this state has no exit condition of
		/// its own.
		/// </summary>
		public override PoseStateMachine.StateEnum GetNextStateUpdate()
		{
			return PoseStateMachine.StateEnum.IDLE;
		}

		public override PoseStateMachine.StateEnum GetNextStateLateUpdate()
		{
			return PoseStateMachine.StateEnum.IDLE;
		}
		
		public override List<IEnumerator> MakeParallelCoroutines()
		{
			return new List<IEnumerator>();
		}
		
		/// <summary>
		/// The drop runs as one serial coroutine, so every step before its yield happens in order
		/// within one frame.
		/// </summary>
		public override List<IEnumerator> MakeSerialCoroutines()
		{
			List<IEnumerator> coroutines = new List<IEnumerator>();
			
			coroutines.Add(HelperDropCoroutine());
			
			return coroutines;
		}
		
		IEnumerator HelperDropCoroutine()
		{
			poser.climber.DestroyPendulumRagdoll();
			
			poser.climber.ResetShoulders();
			
			poser.climber.TurnToKinematic(poser.climber.humanoidInnerHolder.gameObject, false, 0.1f, 0.25f);
			poser.climber.TurnToUseGravity(poser.climber.humanoidInnerHolder.gameObject, true);
			poser.climber.RemoveComponentsFromRagdoll(poser.climber.humanoidInnerHolder.gameObject, 0);
			poser.climber.TurnOffRagdollCollisionMask(true);
			
			// Set only after the physics calls above have run.
			poser.isRagdoll = true;
			
			yield return null;
		}
	}
}
