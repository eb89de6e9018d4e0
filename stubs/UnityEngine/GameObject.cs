// Plain stand-in for the Unity engine (UnityEngine): GameObject, its components, activation, tags, layers and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;
        internal bool keep;
        private bool active = true;

        /// <summary>
        /// Any string works as a tag, whereas Unity throws on setting a tag the project does not
        /// define.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is taken, whereas Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, null)
        {
        }

        internal GameObject(string name, bool asset, Transform parent)
        {
            this.name = name;
            this.asset = asset;
            Attach(new Transform());
            Host.allObjects.Add(this);
            if (parent != null)
            {
                transform.SetParent(parent, false);
            }
            else if (!asset)
            {
                Host.roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool InScene
        {
            get { return !destroyed && !transform.root.gameObject.asset; }
        }

        internal bool Live
        {
            get { return InScene && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = Live;
            active = value;
            Host.Refresh(this, was);
        }

        internal void SetActiveQuietly(bool value)
        {
            active = value;
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.type) == null)
                {
                    AddComponent(require.type);
                }
            }
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            if (Live && component is Behaviour behaviour)
            {
                Host.Wake(behaviour);
            }
            return component;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (t.gameObject.activeInHierarchy && found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Any tag that no live scene object carries gives null, whereas Unity throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (Transform t in Host.SceneComponents<Transform>())
            {
                if (t.CompareTag(tag))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// A message that no component handles is dropped silently, whereas Unity's default
        /// RequireReceiver option logs an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                Host.Send(c, methodName, value);
            }
        }
    }
}
