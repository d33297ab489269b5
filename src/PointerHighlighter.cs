/*
 * While enableHighlight is set, each press of the left mouse button (or a touch) flashes
 * highlightImg at the pointer for 0.3 s. Start saves the image's inspector color as the flash
 * color and then hides the image. A new press stops the previous flash, so the image jumps to the
 * new point and the 0.3 s timer starts again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


namespace midafen.braneria.ClimberGame
{
    public class PointerHighlighter : MonoBehaviour
    {
        public bool enableHighlight;
        public Image highlightImg;

        private Color _colorDefault;
        private float _duration = 0.3f;


        private void Start()
        {
            ClimberUtils.AssertOnTrue(highlightImg == null, "highlight image is not set in inspector.", this);
            // The color must be saved before it is cleared on the next line, or the flash would be
            // invisible.
            _colorDefault = highlightImg.color;
            highlightImg.color = Color.clear;
        }


        private void Update()
        {
            if (enableHighlight && Input.GetMouseButtonDown(0)) {
                HighlightTouchPoint(Input.mousePosition);
            }
        }


        private void HighlightTouchPoint(Vector3 pos)
        {
            StopAllCoroutines();
            StartCoroutine(HighlightTouchPointCoroutine(pos));
        }


        private IEnumerator HighlightTouchPointCoroutine(Vector3 pos)
        {
            // Input.mousePosition is in screen pixels and is written directly as the image's
            // position.
            highlightImg.rectTransform.position = pos;
            highlightImg.color = _colorDefault;
            yield return new WaitForSeconds(_duration);
            highlightImg.color = Color.clear;
            yield return null;
        }
    }
}
