// Stand-in for the engine's Input (mouse, keys, touches), KeyCode, Touch and TouchPhase. Nothing is read from a
// device: a program or test drives the state with the Do_ methods below.
// - Held state (GetMouseButton, GetKey, touches, mousePosition) changes at once.
// - The one-frame flags (GetMouseButtonDown/Up, GetKeyDown/Up, mouseScrollDelta) hold during ONE frame: the frame
//   running when they are set from inside the loop, else the next frame that the loop runs.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Minus = 45, Equals = 61,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly bool[] mouseHeld = new bool[3];
        static readonly Dictionary<int, int> mouseDownFrame = new Dictionary<int, int>(), mouseUpFrame = new Dictionary<int, int>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> keyDownFrame = new Dictionary<KeyCode, int>(), keyUpFrame = new Dictionary<KeyCode, int>();
        static readonly List<(KeyCode key, int frame)> keyReleases = new List<(KeyCode, int)>();
        static Touch[] touchList = new Touch[0];
        static Vector2 scroll;
        static int scrollFrame = -1;

        /// <summary> The frame that a one-frame flag set now belongs to. </summary>
        static int flag_frame => EngineLoop.inFrame ? Time.frameCount : Time.frameCount + 1;
        static bool this_frame(Dictionary<int, int> d, int k) => d.TryGetValue(k, out int f) && f == Time.frameCount;
        static bool this_frame(Dictionary<KeyCode, int> d, KeyCode k) => d.TryGetValue(k, out int f) && f == Time.frameCount;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => scrollFrame == Time.frameCount ? scroll : Vector2.zero;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool anyKey { get { release_keys(); return keysHeld.Count > 0 || mouseHeld.Any(b => b); } }
        public static bool anyKeyDown => keyDownFrame.Values.Contains(Time.frameCount) || mouseDownFrame.Values.Contains(Time.frameCount);

        public static bool GetMouseButton(int button) => mouseHeld[button];
        public static bool GetMouseButtonDown(int button) => this_frame(mouseDownFrame, button);
        public static bool GetMouseButtonUp(int button) => this_frame(mouseUpFrame, button);
        public static bool GetKey(KeyCode key) { release_keys(); return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) => this_frame(keyDownFrame, key);
        public static bool GetKeyUp(KeyCode key) { release_keys(); return this_frame(keyUpFrame, key); }

        public static Touch[] touches => touchList.ToArray();
        public static int touchCount => touchList.Length;
        public static Touch GetTouch(int index) => touchList[index];

        // ---- driving the stand-in ----

        /// <summary> Moves the mouse to a screen position (pixels, origin bottom-left). </summary>
        public static void Do_SetMouse(Vector2 position) => mousePosition = new Vector3(position.x, position.y, 0f);

        /// <summary> Presses a mouse button: held from now, GetMouseButtonDown for one frame. </summary>
        public static void Do_MouseDown(int button = 0)
        {
            mouseHeld[button] = true;
            mouseDownFrame[button] = flag_frame;
        }

        /// <summary> Releases a mouse button: not held from now, GetMouseButtonUp for one frame. </summary>
        public static void Do_MouseUp(int button = 0)
        {
            mouseHeld[button] = false;
            mouseUpFrame[button] = flag_frame;
        }

        /// <summary> Scrolls the wheel by the given notches for one frame. </summary>
        public static void Do_Scroll(float y)
        {
            scroll = new Vector2(0f, y);
            scrollFrame = flag_frame;
        }

        /// <summary> Presses and holds a key (GetKeyDown for one frame) until Do_ReleaseKey. </summary>
        public static void Do_HoldKey(KeyCode key)
        {
            keysHeld.Add(key);
            keyDownFrame[key] = flag_frame;
        }

        public static void Do_ReleaseKey(KeyCode key)
        {
            keysHeld.Remove(key);
            keyUpFrame[key] = flag_frame;
        }

        /// <summary> Presses a key for one frame: GetKeyDown and GetKey during that frame, GetKeyUp in the next. </summary>
        public static void Do_PressKey(KeyCode key)
        {
            Do_HoldKey(key);
            keyReleases.Add((key, flag_frame));
        }

        /// <summary> Sets the fingers on the screen; they stay until set again (an empty call lifts them all). </summary>
        public static void Do_SetTouches(params Touch[] touches) => touchList = touches ?? new Touch[0];

        /// <summary> Releases everything: for a fresh engine in tests. </summary>
        public static void Do_Reset()
        {
            for (int i = 0; i < mouseHeld.Length; i++) mouseHeld[i] = false;
            mouseDownFrame.Clear(); mouseUpFrame.Clear(); keysHeld.Clear(); keyDownFrame.Clear(); keyUpFrame.Clear(); keyReleases.Clear();
            touchList = new Touch[0]; scrollFrame = -1; mousePosition = Vector3.zero;
        }

        /// <summary> Lets go of the keys pressed by Do_PressKey once their frame has passed. </summary>
        static void release_keys()
        {
            foreach (var r in keyReleases.Where(r => r.frame < Time.frameCount).ToList())
            {
                keyReleases.Remove(r);
                keysHeld.Remove(r.key);
                keyUpFrame[r.key] = r.frame + 1;
            }
        }
    }
}
