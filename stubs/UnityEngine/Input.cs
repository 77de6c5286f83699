// Stand-in for UnityEngine's Input, KeyCode, Touch, TouchPhase and TouchScreenKeyboard (Unity engine): the
// touches and keys that the host injects (Engine.Tap, Engine.PressKey) for the coming frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Vector2> pendingTaps = new List<Vector2>();
        static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Vector2? releaseNext;

        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void Reset()
        {
            pendingTaps.Clear(); pendingKeys.Clear(); touchList.Clear(); keysDown.Clear();
            releaseNext = null;
            TouchScreenKeyboard.Reset();
        }
        internal static void InjectTap(float x, float y) { pendingTaps.Add(new Vector2(x, y)); }
        internal static void InjectKey(KeyCode key) { pendingKeys.Add(key); }

        // A tap: the touch goes down this frame and comes up the next.
        internal static void BeginFrame()
        {
            touchList.Clear();
            if (releaseNext is Vector2 r)
            {
                touchList.Add(new Touch { fingerId = 0, position = r, phase = TouchPhase.Ended });
                releaseNext = null;
            }
            else if (pendingTaps.Count > 0)
            {
                var p = pendingTaps[0]; pendingTaps.RemoveAt(0);
                touchList.Add(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began });
                releaseNext = p;
            }
            keysDown.Clear(); keysDown.UnionWith(pendingKeys); pendingKeys.Clear();
        }
    }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard open;
        public static bool hideInput;
        public string text;
        public bool active, done, wasCanceled;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            open = new TouchScreenKeyboard { text = text ?? "", active = true };
            return open;
        }
        internal static void Type(string text)
        {
            if (open == null) { Debug.LogWarning("No on-screen keyboard is open"); return; }
            open.text = text; open.done = true; open.active = false; open = null;
        }
        internal static void Reset() { open = null; hideInput = false; }
    }
}
