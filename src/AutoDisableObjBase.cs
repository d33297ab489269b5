/*
 * Waits t seconds, then checks once a second until the object is outside the main camera's view,
 * and disables it.
 */
using System.Collections;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class AutoDisableObjBase : MonoBehaviour
	{
		public IEnumerator AutoDestoryCoroutine(float t)
		{
			yield return new WaitForSeconds(t);
			while (ClimberUtils.IsInMainCameraView(gameObject)) {
				yield return new WaitForSeconds(1f);
			}
			gameObject.SetActive(false);
			yield return null;
		}
	}
}
