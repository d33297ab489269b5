/*
 * Maps pool names to the ParticleEffectPool components on this object, filled once on the first
 * request, so pools added later are not found. Two pools sharing a poolName make Dictionary.Add
 * throw, and an unknown name logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace midafen.braneria.ClimberGame
{
	public class ParticlePoolManager : MonoBehaviour
	{
		Dictionary<string, ParticleEffectPool> _dict;

		public ParticleEffectPool GetParticleEffectPoolByName(string poolName)
		{
			if(_dict == null)
			{
				_dict = new Dictionary<string, ParticleEffectPool>();

				foreach(ParticleEffectPool particleEffectPool in GetComponents<ParticleEffectPool>())
				{
					_dict.Add(particleEffectPool.poolName, particleEffectPool);
				}
			}
			
			ParticleEffectPool pool;
			if(_dict.TryGetValue(poolName, out pool))
			{
				return pool;
			}
			
			Debug.LogError("ParticlePoolManager: Requested pool name \"" + poolName + "\" doesn't exist.");
			
			return null;
		}
	}
}
