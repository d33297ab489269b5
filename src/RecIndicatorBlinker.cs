/*
 * Blinks an Image between its starting color and targetColor while shown, and clears it when
 * hidden. ShowIndicator sets the state. Update pulses the color each frame, and LateUpdate clears
 * the image only once per hide, using the _hidden flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace midafen.braneria.ClimberGame
{
    public class RecIndicatorBlinker : MonoBehaviour
    {
        public Color targetColor;

        private Image _img;
        private Color _initColor;
        private bool _show;
        private bool _hidden;


        private void Start()
        {
            _img = GetComponent<Image>();
            _initColor = _img.color;
            _hidden = false;
        }


        private void Update()
        {
            if (_show) {
                // PingPong(Time.time, 1) rises 0→1 and falls back over a 2 s cycle; at t = 1.5 s
                // it gives 0.5.
                _img.color = Color.Lerp(_initColor, targetColor, Mathf.PingPong(Time.time, 1.0f));
            }
        }


        private void LateUpdate()
        {
            // _hidden stops the image from being cleared again every frame until ShowIndicator is
            // called once more.
            if (!_show && !_hidden) {
                _img.color = Color.clear;
                _hidden = true;
            }
        }


        public void ShowIndicator(bool show)
        {
            _show = show;
            _hidden = false;
        }
    }
}
