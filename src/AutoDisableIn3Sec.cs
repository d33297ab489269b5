/*
 * Schedules its object to be disabled three seconds after each Restart call, once it is
 * off-camera.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class AutoDisableIn3Sec : AutoDisableObjBase
	{
		private bool _restartRequested = false;
		private float _timeToDestroy = 3f;

		public void Restart()
		{
			_restartRequested = true;
		}

		void Update()
		{
			// The flag defers the start to Update, which runs only while the object is active.
			if (_restartRequested == true) {
				StartCoroutine(AutoDestoryCoroutine(_timeToDestroy));
				_restartRequested = false;
			}
		}
	}
}
