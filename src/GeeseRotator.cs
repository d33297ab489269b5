/*
 * Spins the object in place about the world up and forward axes, each at speedDegreePerSec; at 5,
 * a full turn about either axis takes 72 seconds.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace midafen.braneria.ClimberGame
{
	public class GeeseRotator : MonoBehaviour
	{
		public float speedDegreePerSec = 5f;

		void Update ()
		{
			this.transform.RotateAround(
				this.transform.position, Vector3.up,
				speedDegreePerSec * Time.deltaTime
				);
			this.transform.RotateAround(
				this.transform.position, Vector3.forward,
				speedDegreePerSec * Time.deltaTime
				);
		}
	}
}
