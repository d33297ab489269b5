using System;
using System.Collections;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	/**
	 * This class is to get screen shot.
	 * It is not coupling with other class.
	 */
	public class ScreenshotMaker : MonoBehaviour
	{
		private Action<Texture2D> _onScreenCaptureReady;

		public Action<UnityEngine.Texture2D> OnScreenCaptureReady {
			get {
				return _onScreenCaptureReady;
			}
			set {
				_onScreenCaptureReady = value;
			}
		}

		public void GetScreenCapture(int width, int height)
		{
			StartCoroutine (MakeCapture (width, height));
		}

		/// <summary>
		/// Hides the overlay interface, captures the screen and shows the overlay again.
		/// </summary>
		private IEnumerator MakeCapture (int width, int height)
		{
			var overlayUI = ClimberUtils.GetComponentByTag<Transform> (ClimberGameTags.UI_OVERLAY_ELMENTS);
			
			// The first wait lets the current frame finish drawing, and the second lets a frame
			// render without the overlay.
			yield return new WaitForEndOfFrame ();
			overlayUI.gameObject.SetActive (false);
			yield return new WaitForEndOfFrame ();

			Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
			// ReadPixels must be called after the frame is drawn, which is why both end-of-frame
			// waits come first.
			tex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
			tex.Apply ();

			overlayUI.gameObject.SetActive (true);
			// The texture goes only to the handlers listening now; with no handler it is dropped.
			if (OnScreenCaptureReady != null) {
				OnScreenCaptureReady (tex);
			}
			
			yield return null;
		} // End of MakeCapture()
	} // End of class ScreenshotMaker
} // End of namespace
