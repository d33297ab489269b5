/*
 * Holds a HoldsManager reference in a public field for other components to read.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class HoldsManagerAccessor : MonoBehaviour
	{
		public HoldsManager holdsManager;
	}
}
