/*
 * Drains health on a timer while the user is engaged, taking healthFatigueAmount times
 * healthFatigueMultiplier from the game controller's HealthManager every repeatRateSec seconds;
 * the static settings are shared by all instances.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
public class ClimberFatigue : MonoBehaviour 
{
	// per sec to deduct health, set to 0 to disable
	public static ObscuredFloat repeatRateSec = (ObscuredFloat) 1.0f;

	// health amount to deduct
	public static ObscuredInt healthFatigueAmount;
	
	// health amount multiplier
	public static ObscuredInt healthFatigueMultiplier;
	
	private float barShowThreshold 	= 0.35f;
	private float _nextTime 		= 0;
	private int _prevHealth			= 0;
	
	private GameObject _gameController;
	private HealthManager _health;

	void Start()
	{
		_gameController = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER);
		_health = _gameController.GetComponent<HealthManager>();
		
		_prevHealth = _health.Value;
		// Resets the shared multiplier to 1, overwriting any value set before this Start.
		healthFatigueMultiplier = (ObscuredInt)1;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (UserEngagement.UserEngaged) {
			float currentTime = Time.time;
			// _nextTime starts at 0, so the first deduction lands on the first engaged frame.
			if ((float)repeatRateSec > 0 && _nextTime <= currentTime) {
				_nextTime = currentTime + (float) repeatRateSec;
				DeductOnce();
			}
		}
	}
	
	private void DeductOnce()
	{
		// Uses the health recorded at Start or the last tick; e.g. prev 40, amount 5, multiplier
		// 1, max 100 gives 0.35, so from here down the deduction is not quiet and the bar is
		// shown.
		float currentHPDeductedRatio = (float) (_prevHealth - (int)healthFatigueAmount * (int)healthFatigueMultiplier) / (float)(int) _health.max;
		
		if (currentHPDeductedRatio <= barShowThreshold) {
			_prevHealth = _health.Deduct( (int)healthFatigueAmount * (int)healthFatigueMultiplier, false );
		} else {
			_prevHealth = _health.Deduct( (int)healthFatigueAmount * (int)healthFatigueMultiplier, true );
		}
	}
}
}
