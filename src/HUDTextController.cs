/*
 * Fills in the HUD texts: a version label in the level selector, and in a game scene the level
 * name plus a combined health and height readout refreshed on a timer. Start picks the mode from
 * IsLevelSelectionWindow, which HUDCanvasController sets. In game mode it finds the game
 * controller to reach the climber and the HealthManager. A coroutine then calls LessFrequentUpdate
 * every half second, which rewrites the text only when health or whole-metre height has changed.
 */
using System.Collections;
using midafen.braneria.Common;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

namespace midafen.braneria.ClimberGame
{
    public class HUDTextController : MonoBehaviour
    {
        public Text uiTextHeight;
        public Text uiTextLevelName;

        private ClimberPoser _poser;
        private GameObject _gameController;
        private HealthManager _health;
        /// <summary>
        /// This flag is read only in Start, so changing it afterwards does not switch the mode.
        /// </summary>
        private bool _isLevelSelectionWindow = false; // otherwise show game text
        private int _prevHealth;
        private int _prevHeight;
        private float _updateinterval = 0.5f;

        // getter and setter
        public bool IsLevelSelectionWindow
        {
            get { return _isLevelSelectionWindow; }
            set { _isLevelSelectionWindow = value; }
        }

        // Use this for initialization
        void Start()
        {
            ClimberUtils.AssertOnTrue(uiTextHeight == null, "Height Text component not set in inspector", this);
            ClimberUtils.AssertOnTrue(uiTextLevelName == null, "Level name Text component not set in inspector", this);

            if (_isLevelSelectionWindow) // level selector
            {
                uiTextLevelName.text = "Ver. " + ClimberUtils.APP_VERSION;
            }
            else // game scene
            {  
                // Starting at -1 makes the first poll write the text, unless both readings are
                // also -1.
                _prevHealth = -1;
                _prevHeight = -1;
                // Both lookups use the same tag. FindGameObjectWithTag returns null when nothing
                // has that tag, so a missing game controller throws here.
                _poser = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER).GetComponent<ClimberPoserAccessor>().poser;
                _gameController = GameObject.FindGameObjectWithTag(ClimberGameTags.GAME_CONTROLLER);
                _health = _gameController.GetComponent<HealthManager>();
                StartCoroutine(LessFrequentUpdateCoroutine(_updateinterval));
                
                string gameName = ClimberUtils.MadLevelGetCurrentGameName();
                uiTextLevelName.text = gameName + "/" + ClimberUtils.MadLevelGameNameToEnglishTitle(gameName);
            }
        }
        
        private void LessFrequentUpdate()
        {
            // The int cast truncates the height, so changes within a metre do not trigger a
            // rewrite. For example, health 80 with height 12.9 shows "♥80%|12m".
            if (_prevHealth != _health.Value ||
                _prevHeight != (int)_poser.climber.GameHeight)
            {
                _prevHealth = _health.Value;
                _prevHeight = (int)_poser.climber.GameHeight;
                uiTextHeight.text = "♥" + _prevHealth + "%|" + _prevHeight + "m";
            }
        }

        // coroutine with interval
        private IEnumerator LessFrequentUpdateCoroutine(float interval)
        {
            // The loop ends only when Unity stops the coroutine, for example when this object is
            // deactivated. WaitForSeconds uses scaled time, so the readout stops refreshing while
            // the time scale is 0.
            while (true)
            {
                LessFrequentUpdate();
                yield return new WaitForSeconds(interval);
            }
        }
    }
}
