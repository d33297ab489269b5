/*
 * Moves an object along a Lissajous curve centred on its parent's current position, driven by
 * Time.time times speed. Each axis is a sine with its own frequency (a, b, c) and amplitude
 * (sizeX, sizeY, sizeZ). Do2D takes precedence over Do3D, and with neither set the object stays
 * put.
 */
using UnityEngine;


namespace midafen.braneria.ClimberGame
{
	//*****************
	// FlyingBugs
	//*****************
	public class FlyingBugs : MonoBehaviour
	{
		public float speed = 1.0f;
		public float sizeX = 2f;
		public float sizeY = 2f;
		public float sizeZ = 2f;
		public float a = 3.0f;
		public float b = 4.0f;
		public float c = 5.0f;

		public bool Do2D =false;
		public bool Do3D =false;

		private GameObject _centerObj;

		void Start ()
		{
			// Requires a parent; its position is re-read every frame, so the path follows it.
			_centerObj = transform.parent.gameObject;
		}

		void Update ()
		{
			if (Do2D == true) {
				Vector2 v2 = 
					Lissajous2D(Time.time * speed, 
					            a, b, 
					            sizeX, sizeY, 
					            _centerObj.transform.position);
				// The Vector2 converts with z = 0, so the 2D path lies on the z = 0 plane whatever
				// the parent's z.
				gameObject.transform.position = v2;
			} else if (Do3D == true) {
				Vector3 v3 = 
					Lissajous3D(Time.time * speed, 
					            a, b, c, 
					            sizeX, sizeY, sizeZ,
					            _centerObj.transform.position);
				gameObject.transform.position = v3;	
			}
		}

		public Vector2 Lissajous2D(float t, float a, float b,
		                           float r1, float r2,
		                           Vector2 center)
		{
			// At t = 0 every sine is 0, so the point starts at the center; frequencies 3 and 4
			// repeat together every 2π of t.
			var v = new Vector2(
				center.x + r1 * Mathf.Sin (t * a), 
				center.y + r2 * Mathf.Sin (t * b)
				);
		
			return v;
		}

		public Vector3 Lissajous3D(float t, float a, float b, float c,
		                           float r1, float r2, float r3,
		                           Vector3 center)
		{
			var v = new Vector3(
				center.x + r1 * Mathf.Sin (t * a), 
				center.y + r2 * Mathf.Sin (t * b), 
				center.z + r3 * Mathf.Sin (t * c)
				);
		
			return v;
		}

	} // class FlyingBugs
} // namespace
