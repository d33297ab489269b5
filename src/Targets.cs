/*
 * Defines an empty component that adds no fields or behaviour.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class Targets : MonoBehaviour
	{
	}
}
