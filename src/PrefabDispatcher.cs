/*
 * Holds a spider prefab reference, set in the Inspector, for other components to read.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class PrefabDispatcher : MonoBehaviour
	{
		public GameObject
		    spiderPrefab;
	}
}
