/*
 * Defines a palette as an abstract set of named colors, with five shades each of red, green, blue
 * and yellow and three each of white, grey and black. It also gives shared alpha constants and a
 * helper that swaps a color's alpha. The ScriptableObject subclass stores each color in a
 * serialized field set in the editor and returns it through the matching property. Callers can use
 * the abstract base while an asset of the subclass supplies the values.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
/// <summary>
/// Color scheme ancestor.
/// </summary>
public abstract class ColorSchemeBehaviour : ScriptableObject
{
	/// <summary>
	/// Alpha values in steps of 0.1 from 0 (transparent) to 0.8, then 1.0 (opaque), meant as the a
	/// argument of ColorWithAlpha.
	/// </summary>
	public static readonly float ALPHA_0 = 0.0f;
	public static readonly float ALPHA_10 = 0.1f;
	public static readonly float ALPHA_20 = 0.2f;
	public static readonly float ALPHA_30 = 0.3f;
	public static readonly float ALPHA_40 = 0.4f;
	public static readonly float ALPHA_50 = 0.5f;
	public static readonly float ALPHA_60 = 0.6f;
	public static readonly float ALPHA_70 = 0.7f;
	public static readonly float ALPHA_80 = 0.8f;
	public static readonly float ALPHA_100 = 1.0f;

	// Red
	public abstract Color Red1 { get; }

	/// <summary>
	/// Shade numbers follow no order in code; each is whatever the subclass returns.
	/// </summary>
	public abstract Color Red2 { get; }

	public abstract Color Red3 { get; }

	public abstract Color Red4 { get; }

	public abstract Color Red5 { get; }

	// Green
	public abstract Color Green1 { get; }

	public abstract Color Green2 { get; }

	public abstract Color Green3 { get; }

	public abstract Color Green4 { get; }

	public abstract Color Green5 { get; }

	// Blue
	public abstract Color Blue1 { get; }

	public abstract Color Blue2 { get; }

	public abstract Color Blue3 { get; }

	public abstract Color Blue4 { get; }

	public abstract Color Blue5 { get; }

	// Yellow
	public abstract Color Yellow1 { get; }

	public abstract Color Yellow2 { get; }

	public abstract Color Yellow3 { get; }

	public abstract Color Yellow4 { get; }

	public abstract Color Yellow5 { get; }

	// White
	public abstract Color White1 { get; }

	public abstract Color White2 { get; }

	public abstract Color White3 { get; }

	// Grey
	public abstract Color Grey1 { get; }

	public abstract Color Grey2 { get; }

	public abstract Color Grey3 { get; }

	// Black
	public abstract Color Black1 { get; }

	public abstract Color Black2 { get; }

	/// <summary>
	/// To add a color, declare an abstract property here and override it in
	/// ColorSchemeScriptableObject, which otherwise won't compile because it is not abstract.
	/// </summary>
	public abstract Color Black3 { get; }

    /// <summary>
    /// Copy the <paramref name="c"/> with alpha parameter changed.
    /// </summary>
    /// <param name="a">The alpha component of the returned color</param>
	public Color ColorWithAlpha(Color c, float a)
	{ 
		// Color is a struct, so c is a copy: the caller's color stays untouched and r, g, b pass
		// through unchanged. For example, (1,0,0,1) with ALPHA_50 returns (1,0,0,0.5).
		c.a = a; 
		return c; 
	}
}

/// <summary>
/// Color scheme ScriptableObject derived.
/// </summary>
public class ColorSchemeScriptableObject : ColorSchemeBehaviour
{
    // Red
    public Color red1, red2, red3, red4, red5;

    // Green
    public Color green1, green2, green3, green4, green5;

    // Blue
    public Color blue1, blue2, blue3, blue4, blue5;

    // Yellow
    public Color yellow1, yellow2, yellow3, yellow4, yellow5;

    // White
    public Color white1, white2, white3;

    // Grey
    public Color grey1, grey2, grey3;

    // Black
    public Color black1, black2, black3;

    // Red
    public override Color Red1 { get { return red1; } }
    /// <summary>
    /// Each override only returns its field, so a field never set in the editor yields the default
    /// Color, all zeros, which is transparent black.
    /// </summary>
    public override Color Red2 { get { return red2; } }
    public override Color Red3 { get { return red3; } }
    public override Color Red4 { get { return red4; } }
    public override Color Red5 { get { return red5; } }

    // Green
    public override Color Green1 { get { return green1; } }
    public override Color Green2 { get { return green2; } }
    public override Color Green3 { get { return green3; } }
    public override Color Green4 { get { return green4; } }
    public override Color Green5 { get { return green5; } }

    // Blue
    public override Color Blue1 { get { return blue1; } }
    public override Color Blue2 { get { return blue2; } }
    public override Color Blue3 { get { return blue3; } }
    public override Color Blue4 { get { return blue4; } }
    public override Color Blue5 { get { return blue5; } }

    // Yellow
    public override Color Yellow1 { get { return yellow1; } }
    public override Color Yellow2 { get { return yellow2; } }
    public override Color Yellow3 { get { return yellow3; } }
    public override Color Yellow4 { get { return yellow4; } }
    public override Color Yellow5 { get { return yellow5; } }

    // White
    public override Color White1 { get { return white1; } }
    public override Color White2 { get { return white2; } }
    public override Color White3 { get { return white3; } }

    // Grey
    public override Color Grey1 { get { return grey1; } }
    public override Color Grey2 { get { return grey2; } }
    public override Color Grey3 { get { return grey3; } }

    // Black
    public override Color Black1 { get { return black1; } }
    public override Color Black2 { get { return black2; } }
    public override Color Black3 { get { return black3; } }
}
}
