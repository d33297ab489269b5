/*
 * Fades a child Image between its original color and fully clear, using a coroutine that lerps
 * over about 1/smooth seconds. Awake records the image's starting color as the opaque target.
 * Start then snaps the panel to the state opposite initShown, so a later Flip or InitialFadeInOut
 * fades toward initShown. fadeIn, fadeOut and Flip all go through SwitchVisibility, which cancels
 * any running fade and updates the shown flag at once, before the fade has finished.
 */
using UnityEngine;
using UnityEngine.UI;


namespace midafen.braneria.ClimberGame
{
    public class PanelFader : MonoBehaviour
    {
        public bool initShown;
        /// <summary>
        /// The fade weight grows by deltaTime * smooth each frame, so 1.2 makes a fade last about
        /// 0.83 s.
        /// </summary>
        public float smooth = 1.2f;
        private bool _isPanelShown;
        private CanvasGroup _canvasGroup;
        private Image _theImage;
        private Color _opaqueColor;


        private CanvasGroup TheCanvasGroup
        {
            get
            {
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }


        private void Awake()
        {
            _theImage = GetComponentInChildren<Image>();
            _opaqueColor = _theImage.color;
        }


        private void Start()
        {
            Reset(true);
        }


        private void Reset(bool reverse)
        {
            // With reverse true and initShown true, the panel starts hidden and flagged as not
            // shown.
            _isPanelShown = reverse ? !initShown : initShown;
            if (_isPanelShown) {
                OpaqueImmediate();
            }
            else {
                TransparentImmediate();
            }
        }


        private void SwitchVisibility(bool val)
        {
            // A fade still running is stopped; the new one starts from the current color.
            StopAllCoroutines();
            StartCoroutine(FadeCoroutine(val));
            _isPanelShown = val;
        }


        public void OpaqueImmediate()
        {
            _theImage.color = _opaqueColor;
        }


        public void TransparentImmediate()
        {
            _theImage.color = Color.clear;
        }


        public void Flip()
        {
            SwitchVisibility(!_isPanelShown);
        }


        public void InitialFadeInOut()
        {
            // Snapping to the opposite of initShown first makes the following Flip always fade
            // toward initShown, whatever state the panel was in.
            Reset(true);
            Flip();
        }


        public void fadeIn()
        {
            SwitchVisibility(true);
        }


        public void fadeOut()
        {
            SwitchVisibility(false);
        }


        private System.Collections.IEnumerator FadeCoroutine(bool show)
        {
            float weight = 0.0f;
            Color colorStart, colorTarget;
            if (show) {
                colorStart = _theImage.color;
                colorTarget = _opaqueColor;
            }
            else {
                colorStart = _theImage.color;
                colorTarget = Color.clear;
            }
            // The weight can pass 1 on the last frame, but Color.Lerp clamps it, so the fade
            // always ends exactly on the target color.
            while (weight < 1.0f) {
                weight += Time.deltaTime * smooth;
                _theImage.color = Color.Lerp(colorStart, colorTarget, weight);
                yield return null;
            }
        }
    }
}
