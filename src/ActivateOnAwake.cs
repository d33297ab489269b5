using UnityEngine;

namespace midafen.braneria.ClimberGame
{
/**
 * Activate array of object AWAIT Awake functions.
 * Because order of Awake() call that Activate or not decides if order of Start() call is as the same.
 * This helps a managed Awake() function into array's Start() call execution order.
 * Set this script on the gameObject that is most significant and calling Awake() at infimum.
 */
public class ActivateOnAwake : MonoBehaviour
{
    /// <summary>
    /// Switching the objects here, inside Awake, lets their own Awake and Start run in the order
    /// this loop sets.
    /// </summary>
    void Awake()
    {
		foreach (var obj in objects)
		{
			// A null entry is asserted and then throws at SetActive.
			ClimberUtils.AssertOnTrue(obj == null, "Array of objects has null element. Check it in editor.", this);
			
		    obj.SetActive(OnOrOff);
		}
    }
    
    void Start()
    {
        // An empty array is allowed through Awake; the check only fires here, in Start.
        ClimberUtils.AssertOnTrue(objects.Length == 0, "objects array is empty. Must be set in editor. Known object must be in at least is \"UI\" prefab in current scene.", this);
    }
    
	public GameObject[] objects;
	public bool OnOrOff = true; // activate or deactivate the game object array
}
}
