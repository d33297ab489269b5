/*
 * Reads the SingletonAcrossScenesInstance of four controllers at Start so each is resolved early,
 * found in the scene or created. AssertOnTrue throws when its condition holds, so a null result
 * stops with an exception naming this component.
 */
using UnityEngine;

using midafen.braneria.Common;

namespace midafen.braneria.ClimberGame
{
	public class TouchStaticSingleton : MonoBehaviour
	{
		void Start()
		{
			ClimberUtils.AssertOnTrue(AudioMixerController.SingletonAcrossScenesInstance == null, 
				"AudioMixerController.SingletonAcrossScenesInstance is null", this);
			ClimberUtils.AssertOnTrue(CanvasController.SingletonAcrossScenesInstance == null,
				"CanvasController.SingletonAcrossScenesInstance is null", this);
			ClimberUtils.AssertOnTrue(NavigationController.SingletonAcrossScenesInstance == null,
				"NavigationController.SingletonAcrossScenesInstance is null", this);
			ClimberUtils.AssertOnTrue(AdsManager.SingletonAcrossScenesInstance == null,
				"AdsManager.SingletonAcrossScenesInstance is null", this);
		}
	}
}
