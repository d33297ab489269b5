/*
 * Looks up one of two round-robin audio sources by a fixed string name. Start builds the
 * name-to-component map from the inspector fields and logs each unset one; a lookup before Start
 * finds no map and throws NullReferenceException.
 */
using UnityEngine;
using System.Collections.Generic; // for Dictionary

namespace midafen.braneria.ClimberGame
{
    public class RoundRobinAudioSourceAccessor : MonoBehaviour
    {
		public static readonly string HAND_TO_HOLD_RR = "Hand to hold";
        public static readonly string GRUNTING_RR = "Grunting";

        public RoundRobinAudioSource handToHoldAudioRR;
        public RoundRobinAudioSource gruntingAudioRR;

        Dictionary<string, RoundRobinAudioSource> _dict = null;
        void Start()
        {
            _dict = new Dictionary<string, RoundRobinAudioSource>()
            {
                { HAND_TO_HOLD_RR, handToHoldAudioRR },
                { GRUNTING_RR, gruntingAudioRR },
            };
            RoundRobinAudioSource value;
            foreach (string key in _dict.Keys)
            {
                _dict.TryGetValue(key, out value);
                // Null entries stay in the map, so later lookups for them return null rather than
                // failing.
                if (value == null)
                {
                    Debug.LogError(ClimberUtils.Txt("round-robin audio sources \"" + key + "\" is null. Set it in editor."));
                }
            }

        }

        public RoundRobinAudioSource GetRRAudioSourceByName(string name)
        {
            // A null name is logged, after which TryGetValue throws ArgumentNullException; an
            // unknown name returns null.
            if (name == null)
            {
                Debug.LogError(ClimberUtils.Txt("round-robin audio sources name \"" + name + "\" in GetAudioSourceByName(). Set it in editor (prefab)"));
            }
            RoundRobinAudioSource robsrc;
            _dict.TryGetValue(name, out robsrc);
            return robsrc;
        }

    }

}
