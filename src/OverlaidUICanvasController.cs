using UnityEngine;
using UnityEngine.UI;

namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Holds the overlay panel's UI elements, set in the scene; NavigationController binds them
	/// at the start of each scene.
	/// </summary>
	public class OverlaidUICanvasController : MonoBehaviour
	{
		public Image uiPanel;
		public Toggle toggleSFX;
		public Toggle toggleMusic;
		public Button buttonBackToMenu;
		public Button buttonResume;
		public Button buttonTryAgain;
		public Button buttonNext;
		public Button buttonPhotoShare;
		public Button buttonVideoShare;
		public Button buttonMic;
		public Image imgVideoButtonSep;
	}
}
