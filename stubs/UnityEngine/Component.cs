// Plain stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        /// <summary>
        /// The setter takes any string, whereas Unity throws for a tag the project does not define.
        /// </summary>
        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public bool CompareTag(string value)
        {
            return owner.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            owner.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool isOn;
        [NonSerialized] internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (value && awoken && gameObject.Live)
                {
                    Host.Wake(this);
                }
                else if (!value && isOn)
                {
                    Host.Sleep(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The routine's first step runs even when the object is inactive, whereas Unity logs an
        /// error and starts nothing.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }
    }
}
