using UnityEngine;

namespace midafen.braneria.ClimberGame
{
/// <summary>
/// Animator parameter hashes, each computed once and cached on first use.
/// </summary>
public class ClimberGameHashedStrings
{
	static private int _dieBool;
	static private int _attackBool;
	static private int _speedFloat;
	static private int _angularSpeedFloat;

	static public int dieBool
	{
		get
		{
			// Zero is the "not yet computed" mark; a name hashing to zero would just be recomputed
			// on every read.
			if (_dieBool == 0)
					_dieBool = Animator.StringToHash("Die");
			return _dieBool;
		}
	}

	static public int attackBool
	{
		get
		{
			if (_attackBool == 0)
					_attackBool = Animator.StringToHash("Attack");
			return _attackBool;
		}
	}
	
	static public int speedFloat
	{
		get
		{
			if (_speedFloat == 0)
					_speedFloat = Animator.StringToHash("Speed");
			return _speedFloat;
		}
	}
	
	static public int angularSpeedFloat
	{
		get
		{
			if (_angularSpeedFloat == 0)
					_angularSpeedFloat = Animator.StringToHash("AngularSpeed");
			return _angularSpeedFloat;
		}
	}
}
	
	
	
/// <summary>
/// Frequently used strings container
/// </summary>
public class ClimberGameTags
{
	// below used function is FindGameObjectWithTag
    public readonly static string DEBUG = "Debug";
    /// <summary>
    /// Trigger zones compare against this tag, so the climber object must carry it.
    /// </summary>
    public readonly static string PLAYER = "Player"; // Player is the climber. Bucause Player only means, the climber and every spider recognize climbiing stuff with this TAG
    public readonly static string GAME_CONTROLLER = "GameController";
    public readonly static string SPIDER = "Spider";
    public readonly static string NAV_SPIDER = "NavSpider";
    public readonly static string FALLING_OBJECT = "FallingObject"; // spider hit damage - camera fetting manage. all kinds of sffects
    public readonly static string HOLD = "Hold"; // all climer known holds TAG
    public readonly static string HOLD_ATTACHEMENT = "HoldAttachement"; // getting counter for the climber
    public readonly static string FLOOR_TRANSFORM = "Floor"; // getting counter for the climber
    public readonly static string LOOK_AT_TARGET = "LookAtTarget";
    public readonly static string CANVAS_ENERGY_BAR = "Canvas Energy Bar"; // something to visualize climber's energy

    // below used function is FindGameObjectWithName
    public readonly static string CANVAS_UI = "Canvas UI"; // attempting UI layer reduction
    public readonly static string CANVAS_COVER_UP = "Canvas Cover Up"; // attempting UI layer reduction
    public readonly static string UI_OVERLAY_ELMENTS = "Overlaid UI"; // all in game UI tagged overlay layer element
	
    // ScriptableObject value to be overwritted
    public readonly static string UI_ROOT = "UIRoot";
    public readonly static string UI_AMMO_TEXT_BGROUND = "AmmoTextBackground";
    public readonly static string UI_AMMO_TEXT = "AmmoText";
	public readonly static string TOGGLE_SFX = "toggleSFX";
	public readonly static string TOGGLE_MUSIC = "toggleMusic";
	public readonly static string BUTTON_BACK_TO_MENU = "buttonBackToMenu";
	public readonly static string BUTTON_RESUME = "buttonResume";
	public readonly static string BUTTON_TRY_AGAIN = "buttonTryAgain";
	public readonly static string BUTTON_NEXT = "buttonNext";
	public readonly static string BUTTON_PAUSE = "buttonPause";
	public readonly static string BUTTON_SETTING = "buttonSetting";
	public readonly static string BUTTON_PHOTO_SHARE = "buttonPhotoShare";
	public readonly static string BUTTON_VIDEO_SHARE = "buttonVideoShare";
	public readonly static string BUTTON_MIC = "buttonMic";
    public readonly static string IMAGE_VIDEO_V_BAR = "imageUIVeticalBarVideo";
    public readonly static string IMAGE_REC_INDICATOR = "recIndicator";
    public readonly static string PANEL_UI = "Panel UI";
    public readonly static string HUD_CANVAS_CONTROLLER = "HUDCanvasController"; // used only once at Start in MenuController. because Menucontroller is alive cross all scenes
    public readonly static string OBJECT_POOL = "ObjectPool";
    public readonly static string PARTICLE_POOL = "ParticlePool";
}
}
