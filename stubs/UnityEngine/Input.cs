// Stand-in for UnityEngine's Input, KeyCode, Touch, TouchPhase and TouchScreenKeyboard (Unity engine): the
// touches and keys that the host injects (Engine.Tap, Engine.Swipe, Engine.PressKey) for the coming frames.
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
        static readonly Queue<Touch> pendingTouches = new Queue<Touch>();
        static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// deviceOrientation is fixed at Portrait in this stub, unlike Unity, which reports the
        /// phone's physical orientation.
        /// </summary>
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void Reset()
        {
            pendingTouches.Clear(); pendingKeys.Clear(); touchList.Clear(); keysDown.Clear();
            TouchScreenKeyboard.Reset();
        }
        internal static void InjectTap(float x, float y) { InjectSwipe(x, y, x, y, 0); }
        // A touch that goes down at (x1, y1), moves to (x2, y2) in the given count of frames, and comes up there.
        internal static void InjectSwipe(float x1, float y1, float x2, float y2, int moves)
        {
            pendingTouches.Enqueue(new Touch { fingerId = 0, position = new Vector2(x1, y1), phase = TouchPhase.Began });
            for (int i = 1; i <= moves; i++)
                pendingTouches.Enqueue(new Touch { fingerId = 0, position = new Vector2(x1 + (x2 - x1) * i / moves, y1 + (y2 - y1) * i / moves), phase = TouchPhase.Moved });
            pendingTouches.Enqueue(new Touch { fingerId = 0, position = new Vector2(x2, y2), phase = TouchPhase.Ended });
        }
        internal static void InjectKey(KeyCode key) { pendingKeys.Add(key); }

        // One step of the injected touches a frame: a tap goes down this frame and comes up the next.
        internal static void BeginFrame()
        {
            touchList.Clear();
            // Only one queued touch is handed out a frame, so touchCount is never above 1 here,
            // unlike Unity, which reports every finger on the screen.
            if (pendingTouches.Count > 0) touchList.Add(pendingTouches.Dequeue());
            keysDown.Clear(); keysDown.UnionWith(pendingKeys); pendingKeys.Clear();
        }
    }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard open;
        public static bool hideInput;
        public string text;
        public bool active, done, wasCanceled;

        /// <summary>
        /// The keyboard type argument is ignored in this stub, unlike Unity, which shows the layout
        /// asked for.
        /// </summary>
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
