using UnityEngine;

namespace midafen.braneria.ClimberGame
{
/**
 * Activate array of object after first Update, after All Awake Initialization
 * This is to prevent to disable Awake.
 */
public class ActivateAfterStart : MonoBehaviour
{
    /// <summary>
    /// Every element must be set; a null element trips the assertion and then throws at SetActive.
    /// </summary>
    public GameObject[] objects;
    public bool OnOrOff = true; // activate or deactivate the game object array
    bool _isDone;
    
    /// <summary>
    /// Runs once on the first Update, after all Awake and Start calls, then does nothing on later
    /// frames.
    /// </summary>
    void Update ()
    {
        if (!_isDone)
        {
            _isDone = true;
            foreach (var obj in objects)
            {
                ClimberUtils.AssertOnTrue(obj == null, "Array of objects has null element.", this);
                
                obj.SetActive(OnOrOff);
            }
        }
    }
}
}
