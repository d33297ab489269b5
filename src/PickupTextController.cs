/*
 * Shows floating text when an item is picked up, then fades and grows it before destroying the
 * whole GameObject. Start hides the child Text at once. Update pins the text to this object's
 * position every frame. PickedUp runs the reveal/hide and resize coroutines in parallel, and both
 * begin after the same 0.2 s delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


namespace midafen.braneria.ClimberGame
{
    public class PickupTextController : MonoBehaviour, PickupItemInterface
    {
        private Text _text;

        public Text text
        {
            get { return _text; }
        }

        void Start()
        {
            _text = GetComponentInChildren<Text>();
            // A duration of 0 makes the alpha change immediate. The true argument makes the fade
            // ignore Time.timeScale.
            _text.CrossFadeAlpha(0.0f, 0.0f, true);
        }


        private void Update()
        {
            if (_text != null) {
                _text.transform.position = transform.position;
            }
        }


        private IEnumerator RevealThenHideCoorutine(float delay, float showTime, float hideTime)
        {
            yield return new WaitForSeconds(delay);
            _text.CrossFadeAlpha(1.0f, showTime, true);
            yield return new WaitForSeconds(showTime);
            _text.CrossFadeAlpha(0.0f, hideTime, true);
        }


        private IEnumerator ResizeCoorutine(float delay, float len, float factor)
        {
            yield return new WaitForSeconds(delay);
            float weight = 0.0f;
            while (weight < len) {
                weight += Time.deltaTime;
                // The scale is multiplied once per frame, so growth depends on frame rate: at 60
                // fps over 2.5 s, 150 frames give 1.0025^150, about 1.45 times the size.
                _text.transform.localScale *= factor;
                yield return new WaitForEndOfFrame();
            }
            // Destroy removes this GameObject together with the child text, which ends any fade
            // still in progress.
            Destroy(gameObject);
        }


        public void PickedUp()
        {
            StartCoroutine(RevealThenHideCoorutine(0.2f, 0.4f, 2.5f));
            StartCoroutine(ResizeCoorutine(0.2f, 2.5f, 1.0025f));
        }
    }
}
