// Plain stand-in for Unity's Standard Assets cross-platform input: named virtual axes that the Joystick sets.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // 0 for an axis never set.
        public static float GetAxis(string name)
        {
            return axes.TryGetValue(name, out float value) ? value : 0f;
        }

        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void Reset()
        {
            axes.Clear();
        }
    }
}
