/*
 * Gives static, enum-keyed access to six RoundRobinAudioSource components set in the inspector.
 * Start fills a static map from the fields, logs each unset one and passes the gathered names to
 * ClimberUtils.AssertOnTrue. Since the map is static, the most recently started instance serves
 * every lookup, and a lookup before any Start throws NullReferenceException.
 */
using UnityEngine;
using System.Collections.Generic; // for Dictionary

namespace midafen.braneria.ClimberGame
{
    public class SFXRoundRobinAcessor : MonoBehaviour
    {
    	/// <summary>
    	/// INVALID is 0, so a Type field left at its default is INVALID; it has no map entry.
    	/// </summary>
    	public enum Type { INVALID = 0, BIRD_CHIRPING, HAND_TO_HOLD, GROUNTING, THUNDER, WOOD_SQUEAK, STONE_CRACKLING }
        public RoundRobinAudioSource birdChirping;
        public RoundRobinAudioSource handToHold;
        public RoundRobinAudioSource grounting;
        public RoundRobinAudioSource thunder;
        public RoundRobinAudioSource woodSqueak;
        public RoundRobinAudioSource stoneCrackling;

        private static Dictionary<Type, RoundRobinAudioSource> _dict = null;
        void Start()
        {
        	Initialize();
        } // void Start ()

        void Initialize()
        {
        	// Null fields are still stored as entries, so a lookup for them returns null just as
        	// it does for a missing key.
        	_dict = new Dictionary<Type, RoundRobinAudioSource>()
            {
				{ Type.BIRD_CHIRPING, birdChirping },
				{ Type.HAND_TO_HOLD, handToHold },
				{ Type.GROUNTING, grounting },
                { Type.THUNDER, thunder },
                { Type.WOOD_SQUEAK, woodSqueak },
                { Type.STONE_CRACKLING, stoneCrackling },
            };
			string missingNames = string.Empty;
			foreach (Type key in _dict.Keys)
            {
				if (key == Type.INVALID)
					continue;
                RoundRobinAudioSource value;
                _dict.TryGetValue(key, out value);
                // Unset fields are logged one by one and also added to missingNames for the assert
                // below.
                if (value == null)
                {
                    // For example, thunder and wood squeak unset add "THUNDER, " and "WOOD_SQUEAK,
                    // ".
                    missingNames += key + ", ";
                    Debug.LogError(ClimberUtils.Txt("audio round robin sources \"" + key + "\" is null. Set it in editor."));
                }
            }
            // Checks that missingNames is non-empty, which happens only when at least one source is
            // missing.
            ClimberUtils.AssertOnTrue(!string.IsNullOrEmpty(missingNames), "one or more audio sources not set (" + missingNames + ")", this);
        }

        void Update()
        {
        }

        public static RoundRobinAudioSource GetAudioRoundRobinSource(Type type)
        {
            // The log does not stop the call; TryGetValue then returns null for INVALID.
            if (type == Type.INVALID)
            {
                Debug.LogError(ClimberUtils.Txt("audio round robin sources type \"" + type.ToString() + "\" in GetAudioRoundRobinSource() is null. Set it in editor (prefab)"));
            }
            RoundRobinAudioSource value;
            _dict.TryGetValue(type, out value);
            return value;
        } // public GetAudioRoundRobinSource
    }


}
