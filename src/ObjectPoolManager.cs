/*
 * Maps pool names to the GameObjectPool components on this same object, building the map on the
 * first lookup, so pools added later are not found. A duplicate poolName makes Dictionary.Add
 * throw, and an unknown name logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace midafen.braneria.ClimberGame
{
	public class ObjectPoolManager : MonoBehaviour
	{
		Dictionary<string, GameObjectPool> _dict;

		public GameObjectPool GetGameObjectPoolByName(string poolName)
		{
			if(_dict == null)
			{
				_dict = new Dictionary<string, GameObjectPool>();

				foreach(GameObjectPool gameObjectPool in GetComponents<GameObjectPool>())
				{
					_dict.Add(gameObjectPool.poolName, gameObjectPool);
				}
			}

			GameObjectPool pool;
			if(_dict.TryGetValue(poolName, out pool))
			{
				return pool;
			}

			Debug.LogError("ObjectPoolManager: Requested pool name \"" + poolName + "\" doesn't exist.");

			return null;
		}

	}
}
