/*
 * Sets up the HUD canvas for either the level-selection scene or a game scene, and gives other
 * code access to its corner button fader and to the CanvasGroups beneath it so they can be faded
 * together. Start clears both cached lookups and then runs SetupHUD. SetupHUD picks which corner
 * button is shown and points the fader cache at that button's ButtonFader. It also passes the same
 * mode to the sibling HUDTextController through IsLevelSelectionWindow, which that component reads
 * in its own Start.
 */
using midafen.braneria.Common;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

namespace midafen.braneria.ClimberGame
{
    public class HUDCanvasController : MonoBehaviour
    {
        public Button buttonPause;
        public Button buttonSetting;
        public Canvas canvasEnegyBar;
        public Canvas canvasUI;

        private ButtonFader _buttonFader;
        private CanvasGroup[] _canvasGroups;

        /// <summary>
        /// When nothing is cached, this looks up the first ButtonFader among the children. After
        /// SetupHUD it returns the fader of whichever corner button was activated.
        /// </summary>
        public ButtonFader CornerButtonFader
        {
            get 
            {
                if (_buttonFader == null)
                {
                    _buttonFader = GetComponentInChildren<ButtonFader>();
                }
                return _buttonFader;
            }
        }

        /// <summary>
        /// Children are searched once and the result is cached. By default GetComponentsInChildren
        /// skips children that are inactive at that moment, and groups added later are missed until
        /// the cache is cleared.
        /// </summary>
        public CanvasGroup[] CanvasGroups
        {
            get
            {
                if (_canvasGroups == null)
                {
                    _canvasGroups = GetComponentsInChildren<CanvasGroup>();
                }
                return _canvasGroups;
            }
        }

        private void Start()
        {
            // Clearing drops any lookup made before Start, so CanvasGroups is searched again on
            // next use. The fader cache is refilled straight away by SetupHUD.
            _canvasGroups = null;
            _buttonFader = null;
            
            SetupHUD();
        }

        private void SetupHUD()
        {
            // The level selector shows only the setting button, with no energy bar, and the UI
            // canvas is shown at once.
            if (MadLevel.currentLevelName == ClimberUtils.LEVEL_SELECTOR_LEVEL_NAME) // level selector
            {
                buttonPause.gameObject.SetActive(false);
                buttonSetting.gameObject.SetActive(true);
                canvasEnegyBar.gameObject.SetActive(false);
                canvasUI.GetComponent<CanvasFader>().initShown = true;
                canvasUI.GetComponent<CanvasFader>().OpaqueImmediate();
                GetComponent<HUDTextController>().IsLevelSelectionWindow = true;
                _buttonFader = buttonSetting.GetComponent<ButtonFader>();
            }
            else 
            {
                buttonPause.gameObject.SetActive(true);
                buttonSetting.gameObject.SetActive(false);
                canvasEnegyBar.gameObject.SetActive(true);
                canvasEnegyBar.GetComponent<CanvasFader>().initShown = true;
                // The UI canvas is first made transparent and then, with initShown set, made
                // opaque immediately, so it ends fully shown whatever state it started in.
                canvasUI.GetComponent<CanvasFader>().TransparentImmediate();
                canvasUI.GetComponent<CanvasFader>().initShown = true;
                canvasUI.GetComponent<CanvasFader>().OpaqueImmediate();
                GetComponent<HUDTextController>().IsLevelSelectionWindow = false;
                _buttonFader = buttonPause.GetComponent<ButtonFader>();
            }
        }
        
        /// <summary>
        /// Writes the same alpha to each cached group. NavigationController passes 0 while a panel
        /// is shown and 1 when play resumes.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            foreach (var canvasGroup in CanvasGroups)
            {
                canvasGroup.alpha = alpha;
            }
        }
    }
}
