using UnityEngine;

namespace midafen.braneria.ClimberGame
{
/// <summary>
/// Layer number container
/// </summary>
public class ClimberGameLayers
{
	/// <summary>
	/// Not assigned, so it holds the int default, 0.
	/// </summary>
	public readonly static int LAYER_NUMBER_DEFAULT; // default layer number

    /// <summary>
    /// UI and climber's HUDHUD layer number
    /// </summary>
    /// <value>
    /// Layer number = 5
    /// </value>
    public readonly static int LAYER_NUMBER_UI = 5; // NOTICE : if you fix this, may you have to handle physics layer matrix manually

    /// <summary>
    /// Player layer number
    /// </summary>
    /// <value>
    /// Layer number = 10
    /// </value>
    public readonly static int LAYER_NUMBER_CLIMBER = 10;

    /// <summary>
    /// Holds layer number
    /// </summary>
    /// <value>
    /// Layer number = 11
    /// </value>
    public readonly static int LAYER_NUMBER_HODLS = 11;

    /// <summary>
    /// Ignore clikc layer number
    /// </summary>
    /// <value>
    /// Layer number = 12
    /// </value>
    public readonly static int LAYER_IGNORE_CLICK = 12;

    /// <summary>
    /// Layer name UI, required for a mask search
    /// </summary>
    public readonly static string LAYER_NAME_UI = "UI";
}


}
