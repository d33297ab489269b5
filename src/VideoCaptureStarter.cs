/*
 * After each scene load, waits 0.5 s and then asks NavigationController to start video capture if
 * it is needed. The coroutine only raises a flag, and the call itself runs in the next Update.
 */
using UnityEngine;
using System.Collections;


namespace midafen.braneria.ClimberGame
{

    public class VideoCaptureStarter : MonoBehaviour
    {
        private bool _startCapture;
        private float _delay = 0.5f;


        void Update()
        {
            if (_startCapture) {
                _startCapture = false;
                NavigationController.VideoCaptureStartAsNeeded();
            }
        }
        

        /// <summary>
        /// Unity sends OnLevelWasLoaded after a new level loads. Each load starts a separate
        /// coroutine and does not stop earlier ones.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
            StartCoroutine(CallVideoCaptureCoroutine());
        }


        private IEnumerator CallVideoCaptureCoroutine()
        {
            yield return new WaitForSeconds(_delay);
            // Setting a flag instead of calling directly moves the start call into Update.
            _startCapture = true;
        }
    }
}
