// Stand-in for the engine: Input (fed by the host), KeyCode, DeviceOrientation.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Mouse0 = 323,
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    // Presses the host makes between frames are seen during the next frame and cleared at its end
    // (InternalEndFrame, called by the frame loop). mousePosition keeps the last tap's position.
    public static class Input
    {
        static readonly HashSet<int> _mouseDown = new HashSet<int>();
        static readonly HashSet<KeyCode> _keyDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static DeviceOrientation deviceOrientation { get; set; }

        public static bool GetMouseButtonDown(int button) => _mouseDown.Contains(button);
        public static bool GetKeyDown(KeyCode key) => _keyDown.Contains(key);

        // Host: a tap (touch, seen as mouse button 0) at a screen position.
        public static void HostTap(Vector3 screenPosition) { mousePosition = screenPosition; _mouseDown.Add(0); }
        public static void HostKeyDown(KeyCode key) => _keyDown.Add(key);

        public static void InternalEndFrame() { _mouseDown.Clear(); _keyDown.Clear(); }

        public static void InternalReset()
        {
            InternalEndFrame();
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
            deviceOrientation = DeviceOrientation.Unknown;
        }
    }
}
