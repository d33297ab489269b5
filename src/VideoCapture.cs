/*
 * Drives ReplayKit screen recording through ISN_ReplayKit. Static StartRecording, StopRecording
 * and IsRecording call the singleton directly. A component instance listens for the
 * record-started, record-stopped and share-dialog events. A successful start shows the rec
 * indicator and enables pointer highlighting. A successful stop hides both and sets a static flag,
 * and Update consumes that flag to open the share dialog only once the device is in portrait. If
 * ReplayKit is unavailable at Start, the instance subscribes to nothing and never opens the
 * dialog.
 */
using UnityEngine;


namespace midafen.braneria.ClimberGame
{
    public class VideoCapture : MonoBehaviour
    {
        public PointerHighlighter pointerHighlighter;

        private RecIndicatorBlinker _recIndicator;
        /// <summary>
        /// The flag is static so that static calls and instance handlers share it, and any
        /// instance's Update may consume it.
        /// </summary>
        private static bool _showShareDialog;
        private bool _disable;


        void Start()
        {
            _disable = !IsAvalable();
            _showShareDialog = false;
            RecIndicator.ShowIndicator(false);

            ClimberUtils.AssertOnTrue(pointerHighlighter == null, "pointerHighlighter is null.", this);
            // Highlighting stays off until a record-started event reports success.
            pointerHighlighter.enableHighlight = false;

            if (!_disable) {
                ISN_ReplayKit.ActionRecordStarted += HandleActionRecordStarted;
                ISN_ReplayKit.ActionRecordStoped += HandleActionRecordStoped;
                ISN_ReplayKit.ActionShareDialogFinished += HandleActionShareDialogFinished;            
            }
        }


        void OnDestroy()
        {
            // The events are static, so the handlers of a destroyed component must leave them.
            ISN_ReplayKit.ActionRecordStarted -= HandleActionRecordStarted;
            ISN_ReplayKit.ActionRecordStoped -= HandleActionRecordStoped;
            ISN_ReplayKit.ActionShareDialogFinished -= HandleActionShareDialogFinished;
        }


        void Update()
        {
            // Only DeviceOrientation.Portrait counts; upside-down, face-up and unknown
            // orientations keep the dialog waiting. The flag is cleared before the call, so the
            // dialog opens once per stop.
            if (!_disable && _showShareDialog && Input.deviceOrientation == DeviceOrientation.Portrait) {
                _showShareDialog = false;
                ISN_Singleton<ISN_ReplayKit>.Instance.ShowVideoShareDialog();
            }
        }
                

        public static bool IsAvalable()
        {
            return ISN_Singleton<ISN_ReplayKit>.Instance.IsAvailable;
        }


        /// <summary>
        /// Found lazily by tag; an active object with ClimberGameTags.IMAGE_REC_INDICATOR and a
        /// RecIndicatorBlinker must exist when this is first read.
        /// </summary>
        private RecIndicatorBlinker RecIndicator
        {
            get {
                if (_recIndicator == null) {
                    _recIndicator = GameObject.FindGameObjectWithTag(ClimberGameTags.IMAGE_REC_INDICATOR).GetComponent<RecIndicatorBlinker>();
                }
                return _recIndicator;
            }
        }


        /// <summary>
        /// Clears any pending dialog so it cannot appear during the new recording. A true result
        /// only means the request was sent; whether recording started arrives later through
        /// ActionRecordStarted.
        /// </summary>
        public static bool StartRecording(bool microphoneEnabled)
        {
            _showShareDialog = false;
            if (!ISN_Singleton<ISN_ReplayKit>.Instance.IsAvailable) {
                return false;
            }
            Debug.Log(ClimberUtils.Txt("Video capture about start (microphone=" + microphoneEnabled + ")"));
            ISN_Singleton<ISN_ReplayKit>.Instance.StartRecording(microphoneEnabled);
            return true;
        }


        /// <summary>
        /// Returns false without calling ReplayKit when nothing is recording. The outcome of the
        /// stop arrives through ActionRecordStoped.
        /// </summary>
        public static bool StopRecording()
        {
            if (IsRecording()) {
                _showShareDialog = false;
                ISN_Singleton<ISN_ReplayKit>.Instance.StopRecording();
                return true;
            }
            return false;
        }


        public static bool IsRecording()
        {
            return ISN_Singleton<ISN_ReplayKit>.Instance.IsRecording;
        }


        void HandleActionRecordStarted(ISN_Result res)
        {
            if (res.IsSucceeded) {
                Debug.Log(ClimberUtils.Txt("Record was successfully started"));
                RecIndicator.ShowIndicator(true);
                pointerHighlighter.enableHighlight = true;
            }
            else {
                // On failure the indicator and highlighting are reset anyway, so the UI never
                // shows a recording that did not begin.
                RecIndicator.ShowIndicator(false);
                pointerHighlighter.enableHighlight = false;
                Debug.LogError(ClimberUtils.Txt("Record start failed: " + res.Error.Description));
            }
        }


        void HandleActionRecordStoped(ISN_Result res)
        {
            if (res.IsSucceeded) {
                Debug.Log(ClimberUtils.Txt("Record was successfully stopped"));
                RecIndicator.ShowIndicator(false);
                pointerHighlighter.enableHighlight = false;

                // Immeidately show share dialog causes exception / ios 9.0 or later
                // It seems 9.0 or later can't show dialog when device is in landscape mode.
                // Show it after device is set to portrait.
                _showShareDialog = true;
            }
            else {
                Debug.LogError(ClimberUtils.Txt("Record stop failed: " + res.Error.Description));
                RecIndicator.ShowIndicator(false);
                pointerHighlighter.enableHighlight = false;
            }
        }


        void HandleActionShareDialogFinished(ReplayKitVideoShareResult res)
        {
            // An empty Sources array is the only case treated as the user declining to share.
            if (res.Sources.Length == 0) {
                Debug.Log(ClimberUtils.Txt("User declined video sharing"));
            }
        }
    }
}
