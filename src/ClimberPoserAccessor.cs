using UnityEngine;

namespace midafen.braneria.ClimberGame {
/// <summary>
/// Attach this to the game object to which has ClimberPoser loaded.
/// </summary>
public class ClimberPoserAccessor : MonoBehaviour {

	/// <summary>
	/// Read by components that locate the game controller by tag.
	/// </summary>
	public ClimberPoser poser;
}
}
