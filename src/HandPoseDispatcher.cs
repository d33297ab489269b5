/*
 * Inspector-set hand data: a neutral and a grab-edge transform per hand, and a grab-edge offset
 * per hand.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class HandPoseDispatcher : MonoBehaviour
	{
		public Transform	leftHandNeutral;
		public Transform	leftHandGrabEdge;
		public Transform	rightHandNeutral;
		public Transform	rightHandGrabEdge;

		public Vector3		leftHandGrabEdgeOffset;
		public Vector3		rightHandGrabEdgeOffset;
	}
}
