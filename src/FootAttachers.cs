/*
 * Declares two empty MonoBehaviour marker types, one per foot.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class FootLeftAttachement : MonoBehaviour {
	}

	public class FootRightAttachement : MonoBehaviour {
	}
}
