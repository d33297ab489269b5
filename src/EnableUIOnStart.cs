namespace midafen.braneria.ClimberGame
{
	using UnityEngine;

	public class EnableUIOnStart : MonoBehaviour
	{
		GameObject _uiRoot;

		/// <summary>
		/// Finds the object named "UI" in Start, so it must exist in the scene by then.
		/// </summary>
		void Start()
		{
			_uiRoot = GameObject.Find("UI");
			_uiRoot.SetActive(true);
		}
	}
}
