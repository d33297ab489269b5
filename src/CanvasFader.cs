/*
 * Shows or hides a UI canvas by driving its CanvasGroup alpha, either instantly or with a
 * coroutine fade. _isShown holds the target state. Flip, fadeIn and fadeOut set it and restart the
 * fade from the current alpha. The CanvasGroup is fetched lazily on first use.
 */
using System.Collections;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
public class CanvasFader : MonoBehaviour
{
	public bool		initShown;
	public float	smooth = 0.25f;
	private bool	_isShown;
	private CanvasGroup _canvasGroup;

	private	CanvasGroup TheCanvasGroup {
				get {
					if (_canvasGroup == null) {
						_canvasGroup = GetComponent<CanvasGroup>();
					}
					return _canvasGroup;
				}
			}

	// Use this for initialization
	void Start ()
	{
		Reset (false);
	}

	void Reset(bool reverse) 
	{
		// reverse gives the opposite of initShown, which InitialFadeInOut uses to start from the
		// other end.
		_isShown = (reverse ? !initShown : initShown);
		if (_isShown == true) {
			OpaqueImmediate();
		} else {
			TransparentImmediate();
		}
	}

	void SwitchVisibility(bool val)
	{
		this._isShown = val;
		// A fade still running is stopped, and the new one starts from the current alpha.
		StopAllCoroutines ();
		StartCoroutine (FadeCoroutine(_isShown));		
	}

	public void Flip()
	{
		SwitchVisibility(!this._isShown);
	}
	
	public void OpaqueImmediate()
	{
		TheCanvasGroup.alpha = 1f;
	}

	public void TransparentImmediate()
	{
		TheCanvasGroup.alpha = 0f;
	}

	public void InitialFadeInOut()
	{
		// Snaps to the opposite of initShown, then fades to initShown; for example, initShown true
		// goes from alpha 0 to 1.
		Reset (true);
		this.Flip();
	}

	public void fadeIn()
	{
		SwitchVisibility (true);
	}

	public void fadeOut()
	{
		SwitchVisibility (false);
	}
	
	/*
	 * private methods 	 
	 */

	IEnumerator FadeCoroutine(bool show)
	{
		float weight = 0f;
		float startAlpha, endAlpha;
		if (show == true) {
			startAlpha = TheCanvasGroup.alpha;
			endAlpha = 1;
		} else {
			startAlpha = TheCanvasGroup.alpha;
			endAlpha = 0;
		}
		
		// weight grows by smooth per second, so smooth 0.25 takes about 4 seconds; Lerp clamps the
		// final step that passes 1.
		while (weight <= 1f) {				
			weight += Time.deltaTime * smooth;
			TheCanvasGroup.alpha = Mathf.Lerp (startAlpha, endAlpha, weight);
			yield return null;
		}
	}
	
	} // class
} // namespace
