/*
 * Runs the overlay panels for pause, settings, win and lose, wires the HUD and overlay buttons to
 * navigation actions, and keeps the video-capture and microphone choices. It acts as a singleton
 * across scenes. The first Start resets the capture state and wires the current scene, and
 * OnLevelWasLoaded rewires each later scene, finding the HUD and overlay objects by tag. Every
 * panel request goes through PanelHelperCoroutine, started by ExclusiveStartCoroutine, which first
 * stops the panel coroutines it is tracking. The panel config decides which controls appear,
 * whether audio softens and whether game time stops. Leaving a level restores the time scale,
 * mutes audio and may request ads before loading.
 */
using System.Collections;
using System.Collections.Generic;
using midafen.braneria.Common;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

namespace midafen.braneria.ClimberGame
{
    public class NavigationController : SingletonMonoBehaviour<NavigationController>
    {
        public float gameOverAlpha = 0.7f;
        public float youWinAlpha = 0.0f;
        /// <summary>
        /// A config lists which panel buttons and toggles appear, the background colour and fade
        /// speed, the delay before showing, and whether audio softens or time stops.
        /// </summary>
        public PanelConfigScriptableObject pausePanelConfig;
        public PanelConfigScriptableObject youWinPanelConfig;
        public PanelConfigScriptableObject youLosePanelConfig;
        public PanelConfigScriptableObject settingPanelConfig;
        /// <summary>
        /// When this is false, leaving a level skips the ads request.
        /// </summary>
        public bool adsEnabled = true;

        private HUDCanvasController _hud;
        private GameObject _uiPanel;
        private Toggle _toggleSFX;
        private Toggle _toggleMusic;
        private Button _buttonBackToMenu;
        private Button _buttonResume;
        private Button _buttonTryAgain;
        private Button _buttonNext;
        private Button _buttonPause;
        private Button _buttonSetting;
        private Button _buttonPhotoShare;
        private Button _buttonVideoShare;
        private Button _buttonMic;
        private Image _imgVideoButtonSep;

        protected NavigationController() { }

        /// <summary>
        /// Set by DoPause. It decides the branch taken there and whether the panel is active after
        /// unpausing or after wiring a scene.
        /// </summary>
        private bool _paused = false;

        /// <summary>
        /// These are static, so the video and microphone choices outlive scene changes.
        /// VideoCaptureStartAsNeeded reads them and then resets them.
        /// </summary>
        private static bool _videoCaptureOn = false;
        private static bool _micOn = true;

        private Color _vidBtnEnableColor;
        private Color _vidBtnDisableColor;

        /// <summary>
        /// This static flag makes the first-creation work run on one Start only. After that, scene
        /// wiring is left to OnLevelWasLoaded.
        /// </summary>
        private static bool _initInstanceDone;
        /// <summary>
        /// Holds the panel most recently requested and is cleared each time a scene is wired. For
        /// example, after GameOver sets the lose panel, OnSettingScreen keeps that config and
        /// reopens the lose panel rather than the settings one.
        /// </summary>
        private static PanelConfigScriptableObject _currentPanelConfig;

        /// <summary>
        /// DoInStart runs on every Start. The once-only branch also wires the scene this object
        /// starts in, since OnLevelWasLoaded handles the scenes loaded after it.
        /// </summary>
        void Start()
        {
            DoInStart();
            if (!_initInstanceDone)
            {
                _initInstanceDone = true;
                DoOnceInInstanceCreation();
                DoOnceInBeginingOfEachScene();
            }
        }

        /// <summary>
        /// Unity calls this after a scene loads, and this component rewires to that scene's HUD and
        /// overlay.
        /// </summary>
        void OnLevelWasLoaded()
        {
            DoOnceInBeginingOfEachScene();
        }

        private void DoOnceInInstanceCreation()
        {
            SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.ResetVideoCapState();
        }

        private void DoOnceInBeginingOfEachScene()
        {
            // In other scenes the references from the previous game or chooser scene are kept
            // unchanged.
            if (!(ClimberUtils.IsGameScene() || ClimberUtils.IsLevelChooserScene()))
                return;

            _currentPanelConfig = null;

            // Both tagged objects must exist in game and chooser scenes; otherwise a lookup
            // returns null and the lines below throw.
            GameObject _hudgo = GameObject.FindGameObjectWithTag(ClimberGameTags.HUD_CANVAS_CONTROLLER);
            OverlaidUICanvasController ouicc =
                GameObject.FindGameObjectWithTag(ClimberGameTags.UI_OVERLAY_ELMENTS).
                GetComponent<OverlaidUICanvasController>();
    
            // Each scene gets a fresh list for ExclusiveStartCoroutine.
            _coroutines = new List<IEnumerator>();
            _hud = _hudgo.GetComponent<HUDCanvasController>();
            _uiPanel = ouicc.uiPanel.gameObject;
            _toggleSFX = ouicc.toggleSFX;
            _toggleMusic = ouicc.toggleMusic;
            _buttonBackToMenu = ouicc.buttonBackToMenu;
            _buttonResume = ouicc.buttonResume;
            _buttonTryAgain = ouicc.buttonTryAgain;
            _buttonNext = ouicc.buttonNext;
            _buttonPause = _hud.buttonPause;
            _buttonSetting = _hud.buttonSetting;
            _buttonPhotoShare = ouicc.buttonPhotoShare;
            _buttonVideoShare = ouicc.buttonVideoShare;
            _buttonMic = ouicc.buttonMic;
            _imgVideoButtonSep = ouicc.imgVideoButtonSep;

            // Every listener set is cleared before adding, so rewiring in each scene does not
            // stack handlers. Any element the overlay leaves null is skipped. Handlers target the
            // singleton instance rather than this reference.
            if (_toggleSFX != null)
            {
                _toggleSFX.onValueChanged.RemoveAllListeners();
                _toggleSFX.onValueChanged.AddListener((bool onOff) =>
                {
                    SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.OnTriggerSFXOnOff(onOff);
                });
            }
            if (_toggleMusic != null)
            {
                _toggleMusic.onValueChanged.RemoveAllListeners();
                _toggleMusic.onValueChanged.AddListener((bool onOff) =>
                {
                    SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.OnTriggerMusicOnOff(onOff);
                });
            }
            if (_buttonBackToMenu != null)
            {
                _buttonBackToMenu.onClick.RemoveAllListeners();
                _buttonBackToMenu.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnLoadLevelSelection);
            }
            if (_buttonResume != null)
            {
                _buttonResume.onClick.RemoveAllListeners();
                _buttonResume.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnResumeButton);
            }
            if (_buttonTryAgain != null)
            {
                _buttonTryAgain.onClick.RemoveAllListeners();
                _buttonTryAgain.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnReloadCurrentGameLevel);
            }
            if (_buttonNext != null)
            {
                _buttonNext.onClick.RemoveAllListeners();
                _buttonNext.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnLoadNextLevel);
            }
            if (_buttonPause != null)
            {
                _buttonPause.onClick.RemoveAllListeners();
                _buttonPause.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnPauseButton);
            }
            if (_buttonSetting != null)
            {
                _buttonSetting.onClick.RemoveAllListeners();
                _buttonSetting.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnSettingScreen);
            }
            if (_buttonPhotoShare != null)
            {
                _buttonPhotoShare.onClick.RemoveAllListeners();
                _buttonPhotoShare.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnSharePicture);
            }
            if (_buttonVideoShare != null)
            {
                _buttonVideoShare.onClick.RemoveAllListeners();
                _buttonVideoShare.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnShareVideo);
                // Captures the inspector colours so SetButtonColorHelper can switch between them.
                // The mic button uses these same two colours.
                _vidBtnEnableColor = _buttonVideoShare.colors.normalColor;
                _vidBtnDisableColor = _buttonVideoShare.colors.disabledColor;
            }
            if (_buttonMic != null)
            {
                _buttonMic.onClick.RemoveAllListeners();
                _buttonMic.onClick.AddListener(
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnMicSwitch);
            }

            // Every wired scene starts unpaused, with the corner button fading in and the panel
            // hidden.
            _paused = false;
            HidePuaseSettingButton(false);
            
            if (_uiPanel != null)
            {
                _uiPanel.SetActive(_paused);
            }
        }

        /// <summary>
        /// Escape acts on the first active button among resume, pause and setting, so an open panel
        /// is closed before a new one is opened. HidePuaseSettingButton disables the pause and
        /// setting components, which makes IsActive false for them while a panel is up.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if ((_buttonResume != null) && _buttonResume.IsActive())
                {
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnResumeButton();
                }
                else if ((_buttonPause != null) && _buttonPause.IsActive())
                {
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnPauseButton();
                }
                else if ((_buttonSetting != null) && _buttonSetting.IsActive())
                {
                    SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.OnSettingScreen();
                }
            }
        }

        /// <summary>
        /// Only queues the ads request; AdsManager acts on it once the next level has loaded.
        /// </summary>
        private void ShowAdsAsNeeded()
        {
            if (adsEnabled)
            {
                SingletonMonoBehaviour<AdsManager>.SingletonAcrossScenesInstance.ShowAdsOnNextLevelWasLoaded();
            }
        }

        /// <summary>
        /// Returns true only when the panel exists and its own active flag is set. HideInPause
        /// polls this every frame.
        /// </summary>
        public bool UIShowing()
        {
            return (_uiPanel != null) && _uiPanel.activeSelf;
        }

        /// <summary>
        /// Called before leaving a level so these controls stop taking input while loading. The
        /// share and mic buttons are not changed here.
        /// </summary>
        private void EnableUIElements(bool enabled)
        {
            if (_toggleSFX != null)
            {
                _toggleSFX.interactable = enabled;
            }
            if (_toggleMusic != null)
            {
                _toggleMusic.interactable = enabled;
            }
            if (_buttonBackToMenu != null)
            {
                _buttonBackToMenu.interactable = enabled;
            }
            if (_buttonResume != null)
            {
                _buttonResume.interactable = enabled;
            }
            if (_buttonTryAgain != null)
            {
                _buttonTryAgain.interactable = enabled;
            }
            if (_buttonNext != null)
            {
                _buttonNext.interactable = enabled;
            }
            if (_buttonPause != null)
            {
                _buttonPause.interactable = enabled;
            }
            if (_buttonSetting != null)
            {
                _buttonSetting.interactable = enabled;
            }
        }

        /// <summary>
        /// Disabling the Button components leaves their objects active while blocking clicks.
        /// Hiding and showing pass the two FadeOut arguments in opposite order.
        /// </summary>
        private void HidePuaseSettingButton(bool hide)
        {
            if (_buttonPause != null)
            {
                _buttonPause.enabled = !hide;
            }
            if (_buttonSetting != null)
            {
                _buttonSetting.enabled = !hide;
            }

            if (hide)
            {
                _hud.CornerButtonFader.FadeOut(false, true);
            }
            else
            {
                _hud.CornerButtonFader.FadeOut(true, false);
            }
        }

        private static List<IEnumerator> _coroutines;
        
        /// <summary>
        /// Iterates over a copy because removing items from the list while looping over it would
        /// throw. Each tracked enumerator is stopped before the new one starts. Because the list is
        /// static, the tracking is shared.
        /// </summary>
        private void ExclusiveStartCoroutine(IEnumerator co, List<IEnumerator> list)
        {
            var cos = System.Linq.Enumerable.ToArray(list);
            foreach (var i in cos)
            {
                StopCoroutine(i);
                list.Remove(i);
            }
            list.Add(co);
            StartCoroutine(co);
        }

        /// <summary>
        /// Pausing defers everything else to the panel coroutine, which stops time only when its
        /// config says so. Unpausing restores the HUD, the time scale and the mixer, and hides the
        /// panel directly.
        /// </summary>
        private void DoPause(bool doPause)
        {
            _paused = doPause;
            
            // Only a null config falls back to pausePanelConfig. A config set earlier in the scene
            // by GameOver, YouWin or OnSettingScreen is reused.
            if (_currentPanelConfig == null)
            {
                _currentPanelConfig = pausePanelConfig;
            }
            
            if (_paused)
            {
                _hud.SetAlpha(0);
                ExclusiveStartCoroutine(PanelHelperCoroutine(_currentPanelConfig), _coroutines);
            }
            else
            {
                _hud.SetAlpha(1f);
                Time.timeScale = 1f;
                AudioMixerReset();
                _uiPanel.SetActive(_paused);
            }
        }

        private void AudioMixerReset()
        {
            SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.MusicVolumeReset();
            SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.SFXVolumeReset();
            SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.ApplyCurrentMuteMask();
        }

        /// <summary>
        /// The corner button is restored before unpausing. In a game scene, a capture the player
        /// requested on the panel starts as play resumes.
        /// </summary>
        public void OnResumeButton()
        {
            HidePuaseSettingButton(false);
            DoPause(false);

            if (ClimberUtils.IsGameScene())
            {
                VideoCaptureStartAsNeeded();
            }
        }

        /// <summary>
        /// Order used to leave a level: the cover canvas flips, controls are disabled, time is
        /// restored to normal, audio is muted quickly and silence is chosen, the mixer is reset,
        /// ads are requested, and then the selection scene is loaded.
        /// </summary>
        public void OnLoadLevelSelection()
        {
            SingletonMonoBehaviour<CanvasController>.SingletonAcrossScenesInstance.FlipCoverUpCanvas();
            EnableUIElements(false);
            Time.timeScale = 1f;
            SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.MusicVolumeMute(AudioMixerController.SMOOTH_FAST);
            SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.SFXVolumeMute(AudioMixerController.SMOOTH_FAST);
            MusicSnapshotsController.ChooseMusic(MusicSnapshotsController.MusicType.SILENCE);
            AudioMixerReset();
            ShowAdsAsNeeded();
            ClimberUtils.MadLevelLevelLoadSelection();
        }

        public void OnLoadNextLevel()
        {
            SingletonMonoBehaviour<CanvasController>.SingletonAcrossScenesInstance.FlipCoverUpCanvas();
            EnableUIElements(false);
            Time.timeScale = 1f;
            SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.MusicVolumeMute(AudioMixerController.SMOOTH_FAST);
            SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.SFXVolumeMute(AudioMixerController.SMOOTH_FAST);
            MusicSnapshotsController.ChooseMusic(MusicSnapshotsController.MusicType.SILENCE);
            AudioMixerReset();
            ShowAdsAsNeeded();
            ClimberUtils.MadLevelLoadNextLevel();
        }

        /// <summary>
        /// Unpausing first restores the time scale and audio before the reload.
        /// </summary>
        public void OnReloadCurrentGameLevel()
        {
            DoPause(false);
            ClimberUtils.MadLevelReloadCurrentLevel();
        }

        public void OnPauseButton()
        {
            HidePuaseSettingButton(true);
            DoPause(true);
        }

        /// <summary>
        /// Unlike DoPause, this keeps whatever config is already set, so only a null config becomes
        /// the settings panel.
        /// </summary>
        public void OnSettingScreen()
        {
            HidePuaseSettingButton(true);
            _hud.SetAlpha(0);
            if (_currentPanelConfig == null || _currentPanelConfig == settingPanelConfig)
            {
                _currentPanelConfig = settingPanelConfig;
            }
            
            ExclusiveStartCoroutine(PanelHelperCoroutine(_currentPanelConfig), _coroutines);
        }

        public void OnSharePicture()
        {
            ScreenshotShare.SnapshotAndShare();
        }

        /// <summary>
        /// Capture defaults are off with the mic on. Setting them here also makes the panel show
        /// capture as off.
        /// </summary>
        private void ResetVideoCapState()
        {
            _videoCaptureOn = false;
            _micOn = true;
        }

        /// <summary>
        /// Only the normal and highlighted colours change; the button's own disabled colour is left
        /// as it is.
        /// </summary>
        private void SetButtonColorHelper(Button b, bool enabled)
        {
            if (enabled)
            {
                var colours = b.colors;
                colours.normalColor = _vidBtnEnableColor;
                colours.highlightedColor = _vidBtnEnableColor;
                b.colors = colours;
            }
            else
            {
                var colours = b.colors;
                colours.normalColor = _vidBtnDisableColor;
                colours.highlightedColor = _vidBtnDisableColor;
                b.colors = colours;
            }
        }

        /// <summary>
        /// The mic shows the enabled colour only when capture and mic are both on, and it is
        /// clickable only while capture is on. Using &amp; on two bools gives the same result as
        /// &amp;&amp;.
        /// </summary>
        private void SetVideoMicButtonStates()
        {
            SetButtonColorHelper(_buttonVideoShare, _videoCaptureOn);
            SetButtonColorHelper(_buttonMic, _videoCaptureOn & _micOn);
            _buttonMic.interactable = _videoCaptureOn;
        }

        public void OnShareVideo()
        {
            _videoCaptureOn = !_videoCaptureOn;
            SetVideoMicButtonStates();
        }

        public void OnMicSwitch()
        {
            _micOn = !_micOn;
            SetVideoMicButtonStates();
        }

        /// <summary>
        /// Consumes a capture request. The state is reset in both branches, so each request gives
        /// at most one recording. The mic choice is copied first because the reset sets it back to
        /// on. Returns the StartRecording result, or false when nothing was started.
        /// </summary>
        public static bool VideoCaptureStartAsNeeded()
        {
            if (_videoCaptureOn && ClimberUtils.IsGameScene())
            {
                bool mic = _micOn; // keep the setting before the state is reset
                SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.ResetVideoCapState();
                return VideoCapture.StartRecording(mic);
            }
            else
            {
                SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.ResetVideoCapState();
                return false;
            }
        }

        /// <summary>
        /// The lose panel replaces any earlier config, and the exclusive start stops a pause or
        /// settings panel coroutine still running.
        /// </summary>
        public void GameOver()
        {
            MusicSnapshotsController.ChooseMusic(MusicSnapshotsController.MusicType.GAME_OVER);
            _hud.SetAlpha(0);
            _currentPanelConfig = youLosePanelConfig;
            ExclusiveStartCoroutine(PanelHelperCoroutine(_currentPanelConfig), _coroutines);
        }

        /// <summary>
        /// Marks the level completed before the win panel is shown.
        /// </summary>
        public void YouWin()
        {
            ClimberUtils.MadLevelSetCurrentCompleted();
            MusicSnapshotsController.ChooseMusic(MusicSnapshotsController.MusicType.YOU_WIN);
            _hud.SetAlpha(0);
            _currentPanelConfig = youWinPanelConfig;
            ExclusiveStartCoroutine(PanelHelperCoroutine(_currentPanelConfig), _coroutines);
        }

        /// <summary>
        /// Builds and fades in the overlay for the given config. Audio is set and capture state
        /// reset, then optionally recording is stopped and time frozen. Next the controls are laid
        /// out, then comes a real-time delay, and finally the background fades in.
        /// </summary>
        private IEnumerator PanelHelperCoroutine(PanelConfigScriptableObject config)
        {
            // The background is cleared first so each fade starts from fully transparent.
            Image image = _uiPanel.GetComponent<Image>();
            image.color = Color.clear;
            
            if (config.softAudioOnShow)
            {
                SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.MusicVolumeSoft(false);
                SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.SFXVolumeSoft(false);
            }
            else
            {
                AudioMixerReset();
            }
            
            // Prevent share buttons appear after Exit or MadLevel.LoadNextLevel
            SingletonMonoBehaviour<NavigationController>.SingletonAcrossScenesInstance.ResetVideoCapState();
            
            if (config.timeScaleZeroOnShow)
            {
                // stop record, while pausing check timeout at the same time
                VideoCapture.StopRecording();
                // Waits up to about five seconds for recording to stop, in steps of 0.2 s.
                float video_timeout = 5f;
                // The time scale is still nonzero at this point, which WaitForSeconds needs
                // because it runs on scaled time. Time is zeroed only after this loop.
                while (VideoCapture.IsRecording() && video_timeout > 0)
                {
                    yield return new WaitForSeconds(0.2f);
                    video_timeout -= 0.2f;
                }
                // wait after stop recording to avoid CaptureMediaStreamAsync error
                yield return new WaitForEndOfFrame();
                // From here game time is stopped, so the waits below use real time.
                Time.timeScale = 0;
            }
            
            if (_buttonBackToMenu != null)
            {
                _buttonBackToMenu.gameObject.SetActive(config.showBackToMenuButton);
            }
            
            if (_buttonResume != null)
            {
                _buttonResume.gameObject.SetActive(config.showResumeButton);
            }
            
            // When no further game exists, Next is hidden whatever the config says. A win panel
            // then relabels the back-to-menu button with the completion greeting.
            if (ClimberUtils.MadLevelHasMoreGame())
            {
                _buttonNext.gameObject.SetActive(config.showNextButton);
            }
            else
            {
                _buttonNext.gameObject.SetActive(false);
                if (config.type == PanelConfigScriptableObject.PanelType.WIN)
                {
                    ClimberUtils.SetUIButtonText(_buttonBackToMenu, ClimberUtils.LocalizedString(L10NInScriptKeys.L10N_KEY_COMPLETION_GREET));
                }
            }
            
            if (_buttonTryAgain != null)
            {
                _buttonTryAgain.gameObject.SetActive(config.showTryAgainButton);
            }
            
            if (_buttonPhotoShare != null)
            {
                _buttonPhotoShare.gameObject.SetActive(config.showSharePicture);
            }
            
            // The separator starts hidden and is shown only when both the photo and video buttons
            // appear.
            if (_imgVideoButtonSep != null)
            {
                _imgVideoButtonSep.gameObject.SetActive(false);
            }
            
            if (_buttonVideoShare != null)
            {
                if (VideoCapture.IsAvalable() && config.showShareVideo)
                {
                    _buttonVideoShare.gameObject.SetActive(true);
                    _buttonMic.gameObject.SetActive(true);
                    if (config.showSharePicture && _buttonPhotoShare != null)
                    {
                        _imgVideoButtonSep.gameObject.SetActive(true);
                    }
                    _buttonVideoShare.interactable = true;
                    _buttonMic.interactable = true;
                }
                else
                {
                    _buttonVideoShare.gameObject.SetActive(false);
                    _buttonMic.gameObject.SetActive(false);
                }
                // Runs after ResetVideoCapState has cleared the flags. The video button therefore
                // shows the disabled colour, and the mic is set non-interactable again until the
                // player turns capture on.
                SetVideoMicButtonStates();
            }
            
            // Setting isOn to a different value raises onValueChanged, which calls the mixer
            // listener wired for this scene with the value just read.
            if (config.showMusicToggle)
            {
                _toggleMusic.gameObject.SetActive(true);
                _toggleMusic.isOn = SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.IsMusicOn();
            }
            else
            {
                _toggleMusic.gameObject.SetActive(false);
            }
            
            if (config.showSFXToggle)
            {
                _toggleSFX.gameObject.SetActive(true);
                _toggleSFX.isOn = SingletonMonoBehaviour<AudioMixerController>.SingletonAcrossScenesInstance.IsSFXOn();
            }
            else
            {
                _toggleSFX.gameObject.SetActive(false);
            }
            // Waits in real time, since the time scale may already be 0.
            yield return StartCoroutine(ClimberUtils.WaitForRealSeconds(config.delay));

            _uiPanel.SetActive(true);

            float weight = 0;
            // Weight grows by elapsed real seconds times smooth until it passes 1, and Color.Lerp
            // clamps it at the end. For example, smooth 2 fades in about 0.5 s. A negative smooth
            // becomes 1, giving about one second.
            float smooth = (config.smooth >= 0) ? config.smooth : 1.0f;
            float t0 = Time.realtimeSinceStartup;
            while (weight <= 1)
            {
                float t1 = Time.realtimeSinceStartup;
                float delta = t1 - t0;
                t0 = t1;
                weight += delta * smooth;
                image.color = Color.Lerp(Color.clear, config.bgcolor, weight);
                yield return null;
            }

            // Stops recording again after the fade, which also covers configs that did not stop it
            // before freezing time.
            VideoCapture.StopRecording();
        }
    }
}
