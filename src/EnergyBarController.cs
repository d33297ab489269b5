/*
 * Shows the energy bar with a fade-in and hides it with a fade-out about 0.75 seconds after it is
 * fully shown. _busy blocks a new fade while one runs, and _terminated, set by
 * HideImmediate(true), blocks later Show calls but not ShowImmediate.
 */
using UnityEngine;
using System.Collections;

namespace midafen.braneria.ClimberGame {

public class EnergyBarController : MonoBehaviour {
	
	public EnergyBar energyBar;
	public EnergyBarBase energyBarBase;

	public UnityEngine.UI.Text text;
	
	public Vector3 offset;
	private float _fadeSmooth = 0f;
	
	private bool _isShown = false;
	private bool _busy = false;
	private bool _terminated = false;
	
	private float _hideTimerSec;
	private float _lastTime;
	
	// Use this for initialization
	void Start () {
		
		ClimberUtils.AssertOnTrue(energyBar==null, "energyBar is nor set in inspector", this);
		ClimberUtils.AssertOnTrue(energyBarBase==null, "energyBarBase is nor set in inspector", this);
		ClimberUtils.AssertOnTrue(text==null, "Text is nor set in inspector" , this);
		
		_fadeSmooth = 2.0f;
		
		HideImmediate(false);
		_terminated = false;
		_busy = false;
		
		_hideTimerSec = 0.75f;
	
	}
	
	// Update is called once per frame
	void Update () {
		if (_isShown) {
			// _lastTime stops updating once _isShown is true, so it holds the last frame before
			// the fade-in finished; FadeOut is retried each frame but skipped while a fade is
			// busy.
			if (_lastTime + _hideTimerSec < Time.time) {
				FadeOut();
			}
		} else {
			_lastTime = Time.time;
		}
	}
	
	
	public void SetBarValue(int val)
	{
		if (energyBar != null) {
			energyBar.valueCurrent = val;
		}
	}
	
	public void Show()
	{
		FadeIn();
	}
	
	public void ShowImmediate()
	{
		energyBar.gameObject.SetActive(true);
		SetAlpha(1f);
		_isShown = true;
	}
	
	public void HideImmediate(bool asTerminate)
	{
		// A fade still running would show the bar again.
		StopAllCoroutines();
		_busy = false;
		SetAlpha(0f);
		_isShown = false;
		_terminated = asTerminate;
		
		energyBar.gameObject.SetActive( false );
	}

	
	private void FadeIn()
	{
		if (_busy || _terminated) {
			return;
		}
		
		StopAllCoroutines();
		StartCoroutine( FadeInCoroutine() );
	}	
	
	private void FadeOut()
	{
		if (_busy) {
			return;
		}
		
		StopAllCoroutines();
		StartCoroutine( FadeOutCoroutine() );
	}
	
	
	/// <summary>
	/// CrossFadeAlpha with zero duration applies the alpha at once, ignoring time scale.
	/// </summary>
	private void SetAlpha(float alpha)
	{
		energyBarBase.opacity = alpha;
		text.CrossFadeAlpha(alpha, 0f, true);
	}
	
	
	
	private IEnumerator FadeInCoroutine()
	{
		_busy = true;
		energyBar.gameObject.SetActive(true);
		
		// With _fadeSmooth at 2, weight reaches 1 in about 0.5 s; each frame lerps from the
		// current opacity, so the fade slows near the target, and the final step with weight at
		// least 1 lands exactly on 1.
		for (float weight = 0f; weight < 1f; ) {
			weight += Time.deltaTime * _fadeSmooth;
			var opacity = Mathf.Lerp(energyBarBase.opacity, 1f, weight);
			
			SetAlpha( opacity );
			yield return null;
		}
		
		_busy = false;
		_isShown = true;
		
		yield return null;
	}


	
	private IEnumerator FadeOutCoroutine()
	{
		_busy = true;
		energyBar.gameObject.SetActive(true);
		
		for (float weight = 0f; weight < 1f; ) {
			weight += Time.deltaTime * _fadeSmooth;
			var opacity = Mathf.Lerp(energyBarBase.opacity, 0f, weight);
			
			SetAlpha( opacity );
			yield return null;
		}
		
		_busy = false;
		_isShown = false;
		// The bar object stays inactive until the next fade-in or ShowImmediate.
		energyBar.gameObject.SetActive( false );
		
		yield return null;
	}
}
}
