/*
 * Gives static, enum-keyed access to nine one-shot AudioSources set in the inspector. Start fills
 * a static map from the fields, logs each unset one and passes the gathered names to
 * ClimberUtils.AssertOnTrue. The map is static, so the instance that started last answers every
 * lookup, and a lookup before any Start throws NullReferenceException.
 */
using UnityEngine;
using System.Collections.Generic; // for Dictionary

namespace midafen.braneria.ClimberGame
{
    public class SFXSingleShotAcessor : MonoBehaviour
    {
    	/// <summary>
    	/// INVALID is 0, so a Type field left at its default is INVALID, which has no map entry.
    	/// </summary>
    	public enum Type { INVALID = 0
		, STONE_HIT
		, STONE_SHOT
		, SHOT_EMPTY
		, PICKUP
		, VOICE_AHH
        , HEALTH_UP

        , SPIDER_SHOT
        , SPIDER_BITE
        , HEART_BEAT
    	}

        public AudioSource stoneHit;
        public AudioSource stoneShot;
        public AudioSource shotEmpty;
        public AudioSource pickup;
    	public AudioSource voiceAhh;
        public AudioSource healthUp;

        public AudioSource spiderShot;
        public AudioSource spiderBite;
        /// <summary>
        /// Registered under HEART_BEAT, so its missing-source log and assert name read
        /// "HEART_BEAT".
        /// </summary>
        public AudioSource heartBeatSingle;

        private static Dictionary<Type, AudioSource> _dict = null;
        void Start()
        {
        	Initialize();
        } // void Start ()

        void Initialize()
        {
        	_dict = new Dictionary<Type, AudioSource>()
            {
				{ Type.STONE_HIT, stoneHit },
                { Type.STONE_SHOT, stoneShot },
                { Type.SHOT_EMPTY, shotEmpty },
                { Type.PICKUP, pickup },
                { Type.VOICE_AHH, voiceAhh },
                { Type.HEALTH_UP, healthUp },
                { Type.SPIDER_SHOT, spiderShot },
                { Type.SPIDER_BITE, spiderBite },
                { Type.HEART_BEAT, heartBeatSingle },
            };
			string missingNames = string.Empty;
			foreach (Type key in _dict.Keys)
            {
				if (key == Type.INVALID)
					continue;
                AudioSource value;
                _dict.TryGetValue(key, out value);
                // A null source is logged and its name added to missingNames.
                if (value == null)
                {
                    // For example, pickup unset alone leaves missingNames as "PICKUP, ".
                    missingNames += key + ", ";
                    Debug.LogError(ClimberUtils.Txt("audio single shot sources \"" + key + "\" is null. Set it in editor."));
                }
            }
            ClimberUtils.AssertOnTrue(!string.IsNullOrEmpty(missingNames), "one or more audio sources not set (" + missingNames + ")", this);
        }

        void Update()
        {
        }

        public static AudioSource GetAudioSingleShotSource(Type type)
        {
            if (type == Type.INVALID)
            {
                // The log does not stop the call; TryGetValue then returns null for INVALID, as it
                // does for any type whose field was unset.
                Debug.LogError(ClimberUtils.Txt("audio single shot sources type \"" + type.ToString() + "\" in GetAudioSingleShotSource() is null. Set it in editor (prefab)"));
            }
            AudioSource value;
            _dict.TryGetValue(type, out value);
            return value;
        } // public GetAudioSingleShotSource
    }


}
