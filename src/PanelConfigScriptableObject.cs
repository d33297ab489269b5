using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// What a panel shows and does when NavigationController opens it.
	/// </summary>
	public class PanelConfigScriptableObject : ScriptableObject
	{
		public enum PanelType
		{
			PAUSE,
			WIN,
			LOSE,
			SETTING
		}

		public PanelType type;
		public bool softAudioOnShow;
		public bool timeScaleZeroOnShow;
		public bool showBackToMenuButton;
		public bool showResumeButton;
		public bool showNextButton;
		public bool showTryAgainButton;
		public bool showSharePicture;
		public bool showShareVideo;
		public bool showMusicToggle;
		public bool showSFXToggle;
		// Seconds (real time) before the panel appears.
		public float delay;
		// Background fade speed; the fade takes about 1 / smooth seconds.
		public float smooth = 1f;
		public Color bgcolor;
	}
}
