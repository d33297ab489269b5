/*
 * An empty component with no fields and no behavior of its own.
 */
using UnityEngine;
using midafen.braneria.ClimberGame;

namespace midafen.braneria.ClimberGame
{
	public class Holds : MonoBehaviour
	{
	}
}
