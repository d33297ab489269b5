/*
 * Hands out pooled objects that disable themselves after three seconds once out of view. It reuses
 * an inactive one when found and grows the pool otherwise.
 */
using UnityEngine;


namespace midafen.braneria.ClimberGame
{
	//********************
	// GameObjectPool
	//********************
	
	public class GameObjectPool : ObjectPoolBase
	{
		void Start ()
		{
			IsParticleSystem = false;
		}

		public GameObject NextAutoDisableIn3Sec()
		{
			foreach (var item in Pool) {
				// Returned items are still inactive, so the caller must activate them, and the
				// AutoDisableIn3Sec countdown only starts once they are active.
				if (item.gameObject.activeSelf == false) {
					Rigidbody rb = item.GetComponent<Rigidbody>();
					if (rb != null) {
						rb.velocity = Vector3.zero;
						rb.angularVelocity = Vector3.zero;
						rb.rotation = Quaternion.identity;
					}					
				
					AutoDisableIn3Sec ad = item.gameObject.GetComponent<AutoDisableIn3Sec>();
					if (ad == null) {
						ad = item.gameObject.AddComponent<AutoDisableIn3Sec>();
					}
					ad.Restart ();
					
					return item.gameObject;
				}
			}
			
			// The coroutine adds p before its first yield, so p is already in Pool when this
			// returns.
			var p = DoInstantiate ();
			p.gameObject.AddComponent<AutoDisableIn3Sec>().Restart ();
			StartCoroutine(AddCoroutine(p));
			return p.gameObject;
		}
	}
} // namespace
