/*
 * Defines a ceiling: a point may drop only if a ray cast straight down from it misses the
 * horizontal plane through noDropPoint, that is, only if it lies below that plane.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame {
	public class NoDropZone : MonoBehaviour {
        //It's about ceilings
        public GameObject noDropPoint;
        /// <summary>
        /// Shared by every instance; the last one to run Start sets it, and the one-argument
        /// CanDropFrom reads it.
        /// </summary>
        private static GameObject _noDropPointStatic;

        // Use this for initialization
        void Start () {
            if (noDropPoint == null) {
				Debug.LogError (ClimberUtils.Txt ("noDropPoint is null."));
			}
            _noDropPointStatic = noDropPoint;
        }

		public static bool CanDropFrom(Vector3 pos) {
            return CanDropFrom(pos, _noDropPointStatic);
        }

        public static bool CanDropFrom(Vector3 pos, GameObject noDropPoint) {
            Plane plane = new Plane(Vector3.up, noDropPoint.transform.position);
            Ray ray = new Ray(pos, Vector3.down);
            float distence;
            // A hit means pos is above the plane, e.g. y 5 over a plane at y 3.
            if (plane.Raycast(ray, out distence)) return false;
            return true;
        }
    }
}
