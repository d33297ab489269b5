/*
 * Animator state behaviour that caches the object's ClimberAnimationHandler on state entry and
 * calls it on state exit, but only when the animated object is tagged as the player.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class AnimStateMachineBehaviourStandingUp : StateMachineBehaviour {
		private ClimberAnimationHandler _animHandler;
		
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			_animHandler = animator.gameObject.GetComponent<ClimberAnimationHandler>();
		}
		
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			if (animator.gameObject.CompareTag(ClimberGameTags.PLAYER)) {
				_animHandler.AnimEndSandingUpState();
			}
		}
	}
}
