using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	//********************
	// ParticleEffectPool
	//********************

	/// <summary>
	/// A GameObjectPool of particle effects; each effect handed out switches itself off again.
	/// </summary>
	public class ParticleEffectPool : GameObjectPool
	{
		void Start()
		{
			IsParticleSystem = true;
		}

		/// <summary>
		/// An inactive pooled effect (the pool grows when all are in use), armed to turn itself
		/// off three seconds after the caller activates it, once out of view.
		/// </summary>
		public GameObject NextAutoDisable()
		{
			return NextAutoDisableIn3Sec();
		}
	}
}
