namespace midafen.braneria.ClimberGame
{
	using UnityEngine;

	public class EnableUIOnStart : MonoBehaviour
	{
		GameObject _uiRoot;

		/// <summary>
		/// Finds the object named "UI" in Start, so it must exist in the scene by then; it may be
		/// inactive, which GameObject.Find would skip.
		/// </summary>
		void Start()
		{
			_uiRoot = System.Array.Find(Resources.FindObjectsOfTypeAll<GameObject>(), g => g.name == "UI");
			_uiRoot.SetActive(true);
		}
	}
}
