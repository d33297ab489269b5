using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class ScreenshotShare : MonoBehaviour
	{
		/// <summary>
		/// The field is static, so SnapshotAndShare works without an instance, but only the last
		/// ScreenshotShare to start is referenced.
		/// </summary>
		private static ScreenshotMaker _maker;

		private ScreenshotMaker Maker {
			get {
				if (_maker == null) {
					_maker = GetComponent<ScreenshotMaker> ();
				}
				return _maker;
			}

		}

		void Start ()
		{
			_maker = GetComponent<ScreenshotMaker> ();
			ClimberUtils.AssertOnTrue (_maker == null, "Cannot find ScreenCaptureMaker component in the same object.", this);
			// Subscribes in Start and unsubscribes in OnDestroy, so a handler is never added
			// twice.
			_maker.OnScreenCaptureReady += CaptureAndShareHandler;
		} // End of Start()
	
		void OnDestroy ()
		{
		
			// Its own maker: the static one may be a later instance's.
			var maker = GetComponent<ScreenshotMaker> ();
			if (maker != null) {
				maker.OnScreenCaptureReady -= CaptureAndShareHandler;
			}
					
		} // End of OnDestroy()
		
		public static void SnapshotAndShare ()
		{
			_maker.GetScreenCapture (Screen.width, Screen.height);
		}
	
	
		private static void CaptureAndShareHandler (Texture2D texture)
		{
			// The summary and the post text are the same localized app title.
			var summary = ClimberUtils.LocalizedString(L10NInScriptKeys.L10N_KEY_APP_TITLE);
			var tweet = ClimberUtils.LocalizedString (L10NInScriptKeys.L10N_KEY_APP_TITLE);
			UM_ShareUtility.ShareMedia (summary, tweet, texture);
		} // End of CaptureAndShareHandler()
	} // End of class ScreenshotShare
} // End of namespace
