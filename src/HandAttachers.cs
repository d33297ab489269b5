/*
 * Declares two empty MonoBehaviour marker types, one per hand.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class HandLeftAttachement : MonoBehaviour {
	}

	public class HandRightAttachement : MonoBehaviour {
	}
}
