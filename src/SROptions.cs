/*
 * Exposes debug actions and settings to the SRDebugger options panel, grouped by Category and
 * given sort order, numeric ranges and names by the nested attributes. A single instance is
 * reached through Current, and QASetup sets its DivineMode at scene start. The Game Play actions
 * look up the object tagged as game controller on every call and return without effect when none
 * is in the scene. The Level Control members forward to the ClimberUtils profile helpers.
 */
using System;
using System.ComponentModel;
using UnityEngine;

using midafen.braneria.ClimberGame;

public class SROptions
{

	#region Custom Attributes

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class NumberRangeAttribute : Attribute
	{
		public readonly double Max;
		public readonly double Min;

		public NumberRangeAttribute(double min, double max)
		{
			Min = min;
			Max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class IncrementAttribute : Attribute
	{
		public readonly double Increment;

		public IncrementAttribute(double increment)
		{
			Increment = increment;
		}
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class SortAttribute : Attribute
	{
		public readonly int SortPriority;

		public SortAttribute(int priority)
		{
			SortPriority = priority;
		}
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
	public sealed class DisplayNameAttribute : Attribute
	{
		public readonly string Name;

		public DisplayNameAttribute(string name)
		{
			Name = name;
		}
	}

	#endregion // Custom Attributes

	#region Instance

	/// <summary>
	/// Created when the type initializes, so every caller of Current shares the same instance and
	/// its private state.
	/// </summary>
	private static readonly SROptions _current = new SROptions();

	public static SROptions Current
	{
		get
		{
			return _current;
		}
	}

	#endregion // Instance

	#region Events

	public event SROptionsPropertyChanged PropertyChanged;

	/// <summary>
	/// Raised by property setters with the property's name as a string; with no subscribers nothing
	/// happens.
	/// </summary>
	public void OnPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
			PropertyChanged(this, propertyName);
	}

	#endregion // Events

	#region Game Play
	// category specified explicitly
	[Category("Game Play")]
	[SortAttribute(1)]
	public void AddAmmunition()
	{
		if (Ammo == null)
		{
			return;
		}

		// Each press adds a fixed 25 ammunition.
		int ammoAmount = 25;
		Ammo.Increase(ammoAmount);
	}

	// category specified explicitly
	[Category("Game Play")]
	[SortAttribute(2)]
	public void AddHealth()
	{
		if (Health == null)
		{
			return;
		}

		int healthAmount = 25;
		Health.Increase(healthAmount, false);
	}

	private bool _isDivineMode;

	[Category("Game Play")]
	[SortAttribute(3)]
	public bool DivineMode
	{
		get
		{
			return _isDivineMode;
		}

		set
		{
			_isDivineMode = value;
			// The change is announced even when the new value equals the old one.
			OnPropertyChanged("DivineMode");
		}
	}

	[Category("Game Play")]
	[SortAttribute(4)]
	public void DieNow()
	{
		if (Climber == null)
		{
			return;
		}

		Climber.Fall();
	}

	#endregion

	#region Localization

	private int _langEnumPos;

	/// <summary>
	/// NumberRange only bounds the panel's input; the setter passes any index on to L10NSwitcher
	/// without clamping. The getter returns the last index set, starting at 0, not the language
	/// currently active.
	/// </summary>
	[Category("Localization")]
	[NumberRange(0, 33)]
	public int Language
	{
		get
		{
			return _langEnumPos;
		}

		set
		{
			_langEnumPos = value;
			var choice = L10NSwitcher.LangChoiceEnumAtIndex(_langEnumPos);
			Debug.Log(ClimberUtils.Txt("SROptions: Lang setting to \"" + choice.ToString() + "\""));
			L10NSwitcher.SetLanguages(choice);
		}
	}

	#endregion

	#region Level Control

	[Category("Level Control")]
	[SortAttribute(1)]
	public void LevelInfo()
	{
		Debug.Log(ClimberUtils.Txt("SROptions: Level Info:"));
		Debug.Log(ClimberUtils.Txt("Current Game Name ='" + ClimberUtils.MadLevelGetCurrentGameName() + "', "
									+ "Next Game Name = '" + ClimberUtils.MadLevelGetNextGameName() + "'"));
	}

	[Category("Level Control")]
	[SortAttribute(2)]
	public void ResetLevels()
	{
		Debug.Log(ClimberUtils.Txt("SROptions: Resetting all levels."));
		ClimberUtils.MadLevelSetCompletedReset();
	}

	/// <summary>
	/// -1 marks that the value has not yet been read from the level profile.
	/// </summary>
	private int _lastCompleteNo = -1;

	[Category("Level Control")]
	[NumberRange(1, 10)]
	[SortAttribute(3)]
	public int MarkCompelteTill {
		get {
			// On first read the value comes from ClimberUtils.MadLevelCompletedGameCount, which
			// counts unlocked selector entries.
			InitLastCompleted();
			return _lastCompleteNo;
		}
		set {
			Debug.Log(ClimberUtils.Txt("SROptions: Setting level as completed up to " + value + "."));
			InitLastCompleted();
			_lastCompleteNo = value;
			// Setting 3 leaves Game001 and Game002 completed and unlocked, and locks Game003
			// onward except Game001's entry.
			ClimberUtils.MadLevelSetCompletedUpTo(_lastCompleteNo);
		}
	}

	private void InitLastCompleted()
	{
		if (_lastCompleteNo < 0)
		{
			_lastCompleteNo = ClimberUtils.MadLevelCompletedGameCount();
		}
	}

	private GameObject GameController
	{
		get
		{
			// Searched on each access, so Climber, Ammo and Health always see the controller
			// currently in the scene.
			return GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER);
		}
	}

	private ClimberController Climber
	{
		get
		{
			if (GameController == null)
			{
				return null;
			}

			// The game controller must carry a ClimberPoserAccessor, because this line uses the
			// GetComponent result without checking it.
			var poser = GameController.GetComponent<ClimberPoserAccessor>().poser;
			return poser.climber;
		}
	}

	private AmmoManager Ammo
	{
		get
		{
			if (GameController == null)
			{
				return null;
			}

			return GameController.GetComponent<AmmoManager>();
		}
	}

	private HealthManager Health
	{
		get
		{
			if (GameController == null)
			{
				return null;
			}

			return GameController.GetComponent<HealthManager>();
		}
	}

	#endregion
}
