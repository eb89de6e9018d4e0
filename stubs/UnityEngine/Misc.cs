// Plain stand-in for the Unity engine (UnityEngine): field attributes, PlayerPrefs kept for the process, Application, Debug (prints lines),
// Gizmos (draws nothing) and a fixed Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Only prints the address here; Unity opens it with the platform's default handler, such
        /// as a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("open url: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message, Object context = null)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("exception: " + exception);
        }

        /// <summary>
        /// Draws nothing here; in Unity the line shows in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        /// <summary>
        /// Does nothing here; in Unity it pauses the Editor.
        /// </summary>
        public static void Break()
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }
}
