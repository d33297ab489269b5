using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class FeetReachabilityController : MonoBehaviour
	{
		public ClimberPoser poser;
		public Vector3 offsetFromHip;

		// Use this for initialization
		void Start () {
			// Overrides any inspector value, so the marker sits 0.6 m below the hip.
			offsetFromHip = Vector3.down * 0.6f;
		}

		// Update is called once per frame
		void Update () {
			transform.position = poser.climber.hipBone.transform.position + offsetFromHip;
			// The marker keeps a world-aligned rotation and does not turn with the body.
			transform.rotation = Quaternion.identity;
		}
	}
}
