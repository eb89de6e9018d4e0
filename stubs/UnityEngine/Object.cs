// Plain stand-in for the Unity engine (UnityEngine): Object, the base of everything in a scene. A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gives only the name here; Unity appends the type in parentheses.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Host.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Clone(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Host.Clone(original, position, rotation, parent);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            Host.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A component's object is taken and the mark goes on its root; Unity itself acts only
            // on root objects and warns for others.
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            List<T> found = Host.SceneComponents<T>();
            return found.Count > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.SceneComponents<T>().ToArray();
        }
    }
}
