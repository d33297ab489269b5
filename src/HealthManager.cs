/*
 * Holds a clamped health value and pushes each change to the energy bar and heartbeat sound. Every
 * Deduct and Increase overload routes through SetValue, which clamps to min..max, updates the bar
 * value and heartbeat, and returns the new value; a non-quiet change also fades the bar in.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace midafen.braneria.ClimberGame {

public class HealthManager : MonoBehaviour 
{
	public static int maxHealth;
	
	public ObscuredInt min = (ObscuredInt)0;  
	public ObscuredInt max = (ObscuredInt)100;
	public ObscuredInt defaultIncrement;

	public EnergyBarController enegyBarController;		
	public HeartBeatSFXController heartBeatController;

	private ObscuredInt _value;
	private readonly int _hearbeatThreshold = 20;
	private float _heartBeatSpeedRange;

	void Awake()
	{
		defaultIncrement = (ObscuredInt)10;
		
		// ClimberFatigue divides by max, so a 0 falls back to 100.
		if ( (int)max == 0)
		{
		    max = (ObscuredInt)100;
		}

		// The static copy reflects whichever instance ran Awake last.
		maxHealth = (int)max;
		
		SetBarValue();
	}

	void Start()
	{
		ClimberUtils.AssertOnTrue(enegyBarController == null, "enegyBarController is null. Must be set in editor.", this);
		ClimberUtils.AssertOnTrue(heartBeatController == null, "heartBeatController is null. Must be set in editor.", this);
		
		_heartBeatSpeedRange = HeartBeatSFXController.HEARTBEAT_SPEED_MAX - HeartBeatSFXController.HEARTBEAT_SPEED_MIN;
	}
	
	private void UpdateHeartBeatSFX()
	{
		// Below 20 health the heartbeat runs; its speed is the seconds between beats, so lower
		// health beats faster.
		if ((int)_value < _hearbeatThreshold) {
			heartBeatController.turnedOn = true;
			heartBeatController.speed = HeatBeatSpeed( (int)_value );
		} else {
			heartBeatController.turnedOn = false;
		}
	}

	private float HeatBeatSpeed(float healthValue)
	{
		// Maps 0..20 health onto 0.4..1.0: health 10 gives 0.6 * 0.5 + 0.4 = 0.7.
		float speed = _heartBeatSpeedRange * ( healthValue / _hearbeatThreshold ) + HeartBeatSFXController.HEARTBEAT_SPEED_MIN;
		return Mathf.Clamp(speed, HeartBeatSFXController.HEARTBEAT_SPEED_MIN, HeartBeatSFXController.HEARTBEAT_SPEED_MAX);
	}
	
	public int Value 
	{
		get { return (int)_value; }
	}
	
	public int SetValue(int val, bool quiet)
	{
		if (!quiet) {
			ShowEnergyBar();
		}
		
		_value = (ObscuredInt) Mathf.Clamp(val, (int)min, (int)max);
		SetBarValue();

		UpdateHeartBeatSFX();
		
		return (int)_value;
	}
	
	public int Deduct(int val, bool quiet)
	{
		return SetValue((int)_value - val, quiet);
	}
	public int Deduct(bool quiet)
	{
		return Deduct( (int)defaultIncrement, quiet );
	}

	public int Increase(int val, bool quiet)
	{
		return SetValue((int)_value + val, quiet);
	}
	public int Increase(bool quiet)
	{
		return Increase((int)defaultIncrement, quiet);
	}

	public int IncreaseMulti(int multiply, bool quiet)
	{
		// Clamping is repeated inside SetValue; e.g. value 95, increment 10, multiply 2 gives 115,
		// stored as 100.
		return this.SetValue( Mathf.Clamp((int)_value + (int)defaultIncrement * multiply, (int)min, (int)max), quiet );
	}

	
	private void ShowEnergyBar()
	{

		if (enegyBarController != null) {
			enegyBarController.Show();
		}
	}

	
		
	private void SetBarValue()
	{
		if (enegyBarController != null) {
			enegyBarController.SetBarValue( (int)_value );
		}
	}
}
}
