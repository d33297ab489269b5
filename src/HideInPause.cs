/*
 * Hides the listed objects while the navigation UI panel is open and shows them again when it
 * closes, polling NavigationController every frame.
 */
using midafen.braneria.Common;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
    public class HideInPause : MonoBehaviour
    {
        public GameObject[] objects;
        bool _prev;

        void Start()
        {
            _prev = SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.UIShowing();
        }

        void Update()
        {
            // On a change, the old state is passed in: going from closed to open hides the
            // objects, and the reverse shows them. Start never applies an initial state.
            if (SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.UIShowing() != _prev)
            {
                ShowThem(_prev);
                _prev = !_prev;
            }
        }

        void ShowThem(bool show)
        {
            foreach (var o in objects)
                o.SetActive(show);
        }
    }
}
