/*
 * Plain holder of four limb attachment positions. The defaults put the hands at x ±0.3, y 0.8 and
 * the feet at x ±0.2, z -0.1, and the four-argument constructor replaces all four.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class Pose
	{
		public Vector3	leftHandAttachementPos = new Vector3(-0.3f, 0.8f, 0f);
		public Vector3	rightHandAttachementPos = new Vector3(0.3f, 0.8f, 0f);
		public Vector3	leftFootAttachementPos = new Vector3(-0.2f, 0f, -0.1f);
		public Vector3	rightFootAttachementPos = new Vector3(0.2f, 0f, -0.1f);

		public Pose()
		{
			
		}

		public Pose(Vector3 leftHandAttachementPos, Vector3 rightHandAttachementPos, Vector3 leftFootAttachementPos, Vector3 rightFootAttachementPos)
		{
			this.leftHandAttachementPos = leftHandAttachementPos;
			this.rightHandAttachementPos = rightHandAttachementPos;
			this.leftFootAttachementPos = leftFootAttachementPos;
			this.rightFootAttachementPos = rightFootAttachementPos;
		}
	}
}
