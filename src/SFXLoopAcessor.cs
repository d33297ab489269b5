/*
 * Gives static, enum-keyed access to the looping ambience AudioSources set in the inspector. Start
 * fills a static map and logs each missing source, gathering their names for
 * ClimberUtils.AssertOnTrue. Because the map is static, the instance that started most recently
 * supplies every lookup, and a lookup before any Start throws NullReferenceException.
 */
using UnityEngine;
using System.Collections.Generic; // for Dictionary

namespace midafen.braneria.ClimberGame
{
    public class SFXLoopAcessor : MonoBehaviour
    {
    	/// <summary>
    	/// SILENCE and INVALID get no entry in the map, so looking them up returns null.
    	/// </summary>
    	public enum Type { SILENCE = 0, RAIN, RAIN_HEAVY, WIND, INVALID }
    	public AudioSource rain;
        public AudioSource rainHeavy;
    	public AudioSource wind;

        private static Dictionary<Type, AudioSource> _dict = null;
        void Start()
        {
        	Initialize();
        } // void Start ()

        void Initialize()
        {
        	// Unset fields are still added as null entries, so their lookups return null.
        	_dict = new Dictionary<Type, AudioSource>()
            {
				{ Type.RAIN, rain },
                { Type.RAIN_HEAVY, rainHeavy },
				{ Type.WIND, wind },
            };
			string missingNames = string.Empty;
            foreach (Type key in _dict.Keys)
            {
                if (key == Type.INVALID)
                    continue;
                AudioSource value;
                _dict.TryGetValue(key, out value);
                if (value == null)
                {
                    // Each missing key adds its name followed by a comma and space; for example,
                    // only wind unset gives "WIND, ".
                    missingNames += key + ", ";
                    Debug.LogError(ClimberUtils.Txt("audio loop sources \"" + key + "\" is null. Set it in editor."));
                }
            }
            // missingNames collects the missing names; it is non-empty only when some source is
            // unset.
            ClimberUtils.AssertOnTrue(!string.IsNullOrEmpty(missingNames), "one or more audio sources not set (" + missingNames + ")", this);
        }

        void Update()
        {
        }

        public static AudioSource GetAudioLoopSource(Type type)
        {
            // INVALID is only logged; the lookup still runs and returns null.
            if (type == Type.INVALID)
            {
                Debug.LogError(ClimberUtils.Txt("audio loop sources type \"" + type.ToString() + "\" in GetAudioLoopSource() is null. Set it in editor (prefab)"));
            }
            AudioSource value;
            _dict.TryGetValue(type, out value);
            return value;
        } // public GetAudioLoopSource
    } // public class SFXLoopAcessor : MonoBehaviour


} // namespace midafen.braneria.ClimberGame
