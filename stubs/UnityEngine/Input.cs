// Stand-in for Unity's Input: there is no device, the host feeds it. Keys and mouse buttons
// pressed or released this frame and this frame's touches are cleared after the frame; held
// keys and buttons stay until released.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
            tapCount = 1;
        }

        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static Touch[] frameTouches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        // ---- fed by the host or a test, before the Frame that should see it ----
        public static void SetKeyDown(KeyCode key) { held.Add(key); down.Add(key); }
        public static void SetKeyUp(KeyCode key) { held.Remove(key); up.Add(key); }
        public static void SetMouseButtonDown(int button) { SetKeyDown(KeyCode.Mouse0 + button); }
        public static void SetMouseButtonUp(int button) { SetKeyUp(KeyCode.Mouse0 + button); }
        public static void SetTouches(params Touch[] touches) { frameTouches = touches ?? new Touch[0]; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            frameTouches = new Touch[0];
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
            mousePosition = Vector3.zero;
        }

        // ---- read by the game ----
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // "Fire1" is the left mouse button, as in Unity's default input settings.
        public static bool GetButton(string buttonName) { return buttonName == "Fire1" && GetMouseButton(0); }

        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
