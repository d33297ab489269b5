using UnityEngine;
using UnityEngine.Advertisements;
using midafen.braneria.Common;

namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Singleton kept across scenes; shows one ad after the next level load when asked to.
	/// </summary>
	public class AdsManager : SingletonMonoBehaviour<AdsManager>
	{
		private bool _showOnNextLevel = false;

		protected AdsManager() { }

		void Start()
		{
			DoInStart();
		}

		public void ShowAdsOnNextLevelWasLoaded()
		{
			_showOnNextLevel = true;
		}

		void OnLevelWasLoaded()
		{
			if (!_showOnNextLevel)
				return;
			// One ad per request; it is dropped if the network has none ready.
			_showOnNextLevel = false;
			if (Advertisement.IsReady())
			{
				Advertisement.Show();
			}
		}
	}
}
