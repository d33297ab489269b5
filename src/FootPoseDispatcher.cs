/*
 * Inspector-set pose data for the climber's feet: a grab-edge offset per foot and, per foot, two
 * Euler triples, one for over the edge and one for on it. The properties turn those triples into
 * quaternions, building a new one from the current angles on each read.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class FootPoseDispatcher : MonoBehaviour
	{
        /// <summary>
        /// HangPoseState adds this to a hold's world position to place the foot's IK interaction
        /// point.
        /// </summary>
        public Vector3 leftFootGrabEdgeOffset;
        public Vector3 rightFootGrabEdgeOffset;

        /// <summary>
        /// Angles are in degrees, as Quaternion.Euler takes them.
        /// </summary>
        public float leftFootOverEdgeEulerX;
        public float leftFootOverEdgeEulerY;
        public float leftFootOverEdgeEulerZ;
        public float rightFootOverEdgeEulerX;
        public float rightFootOverEdgeEulerY;
        public float rightFootOverEdgeEulerZ;
        public float leftFootOnEdgeEulerX;
        public float leftFootOnEdgeEulerY;
        public float leftFootOnEdgeEulerZ;
        public float rightFootOnEdgeEulerX;
        public float rightFootOnEdgeEulerY;
        public float rightFootOnEdgeEulerZ;

		/// <summary>
		/// Nothing is cached, so an angle changed in the Inspector at runtime shows up on the next
		/// read.
		/// </summary>
		public Quaternion leftFootOnEdgeRotation 
        {
            get 
            {
                return Quaternion.Euler(new Vector3(leftFootOnEdgeEulerX, leftFootOnEdgeEulerY, leftFootOnEdgeEulerZ));
            }
        }

        public Quaternion rightFootOnEdgeRotation 
        {
            get 
            {
                return Quaternion.Euler(new Vector3(rightFootOnEdgeEulerX, rightFootOnEdgeEulerY, rightFootOnEdgeEulerZ));
            }
        }

        public Quaternion leftFootOverEdgeRotation 
        {
            get 
            {
                return Quaternion.Euler(new Vector3(leftFootOverEdgeEulerX, leftFootOverEdgeEulerY, leftFootOverEdgeEulerZ));
            }
        }

        public Quaternion rightFootOverEdgeRotation 
        {
            get 
            {
                return Quaternion.Euler(new Vector3(rightFootOverEdgeEulerX, rightFootOverEdgeEulerY, rightFootOverEdgeEulerZ));
            }
        }
	}
}
