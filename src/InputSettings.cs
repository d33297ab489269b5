/*
 * Turns off Unity multi-touch handling as soon as this component awakes.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
    public class InputSettings : MonoBehaviour
    {
        void Awake()
        {
            Input.multiTouchEnabled = false;
        }
    }
}
