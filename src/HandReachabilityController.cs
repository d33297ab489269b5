using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Keeps the hands' reachability trigger ("ReachabilityHands") above the hip as the climber
	/// moves, as FeetReachabilityController does below it for the feet.
	/// </summary>
	public class HandReachabilityController : MonoBehaviour
	{
		public ClimberPoser poser;
		public Vector3 offsetFromHip;

		void Start()
		{
			offsetFromHip = Vector3.up * 0.6f;
		}

		void Update()
		{
			transform.position = poser.climber.hipBone.transform.position + offsetFromHip;
			transform.rotation = Quaternion.identity;
		}
	}
}
