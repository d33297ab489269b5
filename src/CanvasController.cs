/*
 * Finds the energy bar, UI and cover-up faders by tag and plays their opening fade at the start of
 * game and level chooser scenes, then lets callers flip each one's visibility. Start runs this
 * setup for the first scene only once, guarded by a static flag shared by all instances. Later
 * scenes run it from OnLevelWasLoaded.
 */
using midafen.braneria.Common;

namespace midafen.braneria.ClimberGame
{
	public class CanvasController : SingletonMonoBehaviour<CanvasController>
	{
		private CanvasFader _canvasEnegyBar;
		private CanvasFader _canvasUI;
		private PanelFader  _canvasCoverUp;		
		private static bool _initInstanceDone = false;

		protected CanvasController()
		{
		}
		
		// Use this for initialization
		void Start ()
		{
			DoInStart ();
			// The static flag stays set across scenes, so only the first Start to reach here does
			// the setup.
			if (_initInstanceDone == false) {
				_initInstanceDone = true;
				DoOnceInBeginingOfEachScene();
			}
		}

		void OnLevelWasLoaded ()
		{
			DoOnceInBeginingOfEachScene();
		}

		void DoOnceInBeginingOfEachScene ()
		{
			// In any other scene the previously found references are left untouched.
			if (!(ClimberUtils.IsGameScene() || ClimberUtils.IsLevelChooserScene())) {
				return;
			}

			_canvasEnegyBar = ClimberUtils.GetComponentByTag<CanvasFader> (ClimberGameTags.CANVAS_ENERGY_BAR);
			_canvasUI 		= ClimberUtils.GetComponentByTag<CanvasFader> (ClimberGameTags.CANVAS_UI);
			_canvasCoverUp 	= ClimberUtils.GetComponentByTag<PanelFader> (ClimberGameTags.CANVAS_COVER_UP);

			// A fader that is absent from the scene is skipped here.
			if (_canvasEnegyBar != null) {
				_canvasEnegyBar.InitialFadeInOut ();
			}
			if (_canvasUI != null) {
				_canvasUI.InitialFadeInOut ();
			}
			if (_canvasCoverUp != null) {
				_canvasCoverUp.InitialFadeInOut ();
			}
		}
		
		public void FlipEnegyBarCanvas()
		{
			_canvasEnegyBar.Flip();
		}

		public void FlipUICanvas()
		{
			_canvasUI.Flip();
		}

		public void FlipCoverUpCanvas()
		{
			_canvasCoverUp.Flip();
		}

	}
} // namespace
