/*
 * Keeps a button image at a normal alpha and fades it to a faint alpha after a delay. Start snaps
 * the image to the normal color, then begins a delayed fade. Each FadeOut call cancels any fade in
 * progress before snapping, or before starting a new delayed fade toward the normal or faded
 * color. Only alpha changes; RGB stays as the image had it at Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace midafen.braneria.ClimberGame
{
	public class ButtonFader : MonoBehaviour {
		public float delaySec = 4f;
		public float aplhaNormal = 0.6f;
		public float alphaFaded = 0.09f;
		private float fadeSpeed = 0.2f;
		
		private Image _buttonImage;
		private Color colorNormal;
		private Color colorFaded;
		
		void Start ()
		{
			this._buttonImage = gameObject.GetComponent<Image>();
			ClimberUtils.AssertOnTrue (_buttonImage == null, "Cannot get Image component in the button.", this);
			
			var buttonColor = _buttonImage.color;
			
			this.colorNormal = new Color(buttonColor.r, buttonColor.g, buttonColor.b, aplhaNormal);
			this.colorFaded  = new Color(buttonColor.r, buttonColor.g, buttonColor.b, alphaFaded);
			
			// Snapping to normal first makes the delayed fade below start from aplhaNormal.
			FadeOut (false, true);
			
			this.FadeOut (true, false);
		}
		
		public void FadeOut(bool fadeIt, bool immediate)
		{
			if (_buttonImage == null || _buttonImage.IsDestroyed()) {
				return;
			}

			// Stops any pending or running fade of this component, so two of its coroutines do not
			// write the color at once.
			StopAllCoroutines ();
			if (fadeIt) {
				if (immediate) {
					_buttonImage.color = colorFaded;
				} else {
					StartCoroutine(this.FadeHelperCoroutine(this._buttonImage, this._buttonImage.color, this.colorFaded, this.delaySec));
				}
			} else {
				if (immediate) {
					_buttonImage.color = this.colorNormal;
				} else {
					StartCoroutine(this.FadeHelperCoroutine(this._buttonImage, this._buttonImage.color, this.colorNormal, this.delaySec));
				}
			}
		}
		
		private IEnumerator FadeHelperCoroutine(Image img, Color startColor, Color targetColor, float delay)
		{
			yield return new WaitForSeconds(delay);
			float weight = 0f;
			while (weight < 1f) {
				if (img == null || img.IsDestroyed()) {
					yield break;
				}
				
				// With fadeSpeed 0.2 the lerp takes about 5 seconds after the delay, so by default
				// the button waits 4 s and then fades for about 5 s.
				weight += fadeSpeed * Time.deltaTime;
				img.color = Color.Lerp(startColor, targetColor, weight);
				yield return null;
			}
		}
	}
}
