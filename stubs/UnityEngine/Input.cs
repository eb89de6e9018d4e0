// Plain stand-in for the Unity engine (UnityEngine): Input with touches and key presses fed by the host, Touch, TouchPhase, KeyCode. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        U = 117
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static Touch[] current = new Touch[0];
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Touch[] touches
        {
            get { return (Touch[])current.Clone(); }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        // Host: the touches on the screen from now until set again.
        public static void SetTouches(params Touch[] touches)
        {
            current = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        // Host: GetKeyDown(key) is true until the end of this frame.
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }

        internal static void Reset()
        {
            current = new Touch[0];
            pressed.Clear();
        }
    }
}
