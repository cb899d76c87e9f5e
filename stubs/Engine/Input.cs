// Part of the engine stand-in: Input, Touch, TouchPhase, KeyCode.
//
// Nothing is pressed unless the host sets it. Driving input from a test or the host (between EngineHost.Step calls):
//   Input.mousePosition = new Vector3(x, y, 0);   // settable; stays until changed
//   Input.ClickMouse(0);     // press on the next frame (GetMouseButtonDown(0) true for that frame), release on the frame after it
//   Input.PressKey(KeyCode.Space); Input.ReleaseKey(KeyCode.Space); Input.TapKey(KeyCode.Space)   // the same, for keys
//   Input.deviceOrientation = DeviceOrientation.LandscapeRight;   // settable
// EngineHost.Reset clears all of it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        Space = 32, Mouse0 = 323
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // keys: KeyCode values; mouse buttons: Mouse0 + button
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        // ---- host side ----
        public static void ClickMouse(int button = 0) { TapKey(KeyCode.Mouse0 + button); }
        public static void PressKey(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
        public static void ReleaseKey(KeyCode key) { queued.Add(new KeyValuePair<KeyCode, bool>(key, false)); }
        public static void TapKey(KeyCode key) { PressKey(key); ReleaseKey(key); }

        /// <summary>Start of a frame: applies the next queued press or release of each key (one change per key per frame).</summary>
        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            var changed = new HashSet<KeyCode>();
            for (int i = 0; i < queued.Count; i++)
            {
                var q = queued[i];
                if (changed.Contains(q.Key)) continue;
                changed.Add(q.Key);
                queued.RemoveAt(i--);
                if (q.Value) { if (held.Add(q.Key)) down.Add(q.Key); }
                else if (held.Remove(q.Key)) up.Add(q.Key);
            }
        }

        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); queued.Clear();
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.LandscapeLeft;
            multiTouchEnabled = true;
        }
    }
}
