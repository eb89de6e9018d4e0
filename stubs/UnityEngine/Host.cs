// Plain stand-in for the Unity engine (UnityEngine): the host's frame loop (messages in Unity's order, coroutines, destroys, scene loads),
// Time, Instantiate's copy of a hierarchy, and the scenes registered by build index. Host is the part the example program drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; } = Host.FrameLength;
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float waitUntil;
        internal object waitFor;
        internal int lastFrame;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Only isDone is kept, with none of Unity's progress or allowSceneActivation.
        /// </summary>
        public bool isDone { get; internal set; }
    }

    public static class Host
    {
        public const float FrameLength = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        private static readonly List<Behaviour> live = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, KeyValuePair<int, Action>> scenes = new Dictionary<string, KeyValuePair<int, Action>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static bool loading;
        private static string pendingScene;
        private static AsyncOperation pendingOperation;
        internal static string activeScene;

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes[name] = new KeyValuePair<int, Action>(buildIndex, build);
        }

        internal static int BuildIndex(string name)
        {
            return name != null && scenes.ContainsKey(name) ? scenes[name].Key : -1;
        }

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        // Destroys every root that DontDestroyOnLoad did not keep (OnDestroy still sees the old scene), then builds the new scene with its
        // objects quiet and wakes them all, so Awake and OnEnable see the fields the scene set.
        public static void LoadScene(string name)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keep)
                {
                    DestroyNow(root);
                }
            }
            activeScene = name;
            loading = true;
            try
            {
                scenes[name].Value();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject root in roots.ToArray())
            {
                Refresh(root, false);
            }
        }

        // A prefab: a template outside the scene that gets no messages and is not found by the Find functions.
        public static GameObject Prefab(string name, Transform parent = null)
        {
            return new GameObject(name, true, parent);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameLength); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            // Every frame is exactly FrameLength of real time, whereas Unity's frames vary in
            // length.
            Time.unscaledTime += FrameLength;
            Time.deltaTime = FrameLength * Time.timeScale;
            // fixedDeltaTime follows the scaled frame time and exactly one FixedUpdate pass runs
            // per frame, whereas in Unity fixedDeltaTime is a step that timeScale does not change
            // and a frame runs as many fixed steps as its scaled time holds.
            Time.fixedDeltaTime = Time.deltaTime;
            Time.time += Time.deltaTime;
            RunStarts();
            if (Time.timeScale > 0)
            {
                Pass("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            RunStarts();
            Pass("Update");
            StepCoroutines();
            Pass("LateUpdate");
            Input.EndFrame();
            foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
            // A requested scene is loaded at the end of the frame it was asked for in, and its
            // operation is done at once, whereas in Unity an asynchronous load finishes only in a
            // later frame.
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
                pendingOperation.isDone = true;
            }
        }

        // Forgets every object, scene, time and stand-in state, as a fresh start of the program.
        public static void Reset()
        {
            foreach (GameObject go in allObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            allObjects.Clear();
            roots.Clear();
            live.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            scenes.Clear();
            pendingScene = null;
            activeScene = null;
            Time.time = 0;
            Time.unscaledTime = 0;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            PlayerPrefs.DeleteAll();
            Physics.Reset();
            Input.Reset();
            EventSystem.Reset();
            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Reset();
            GBNHZinit.Reset();
            GBNHZshow.Reset();
            LANRIDORFlurry.Reset();
        }

        internal static List<T> SceneComponents<T>()
        {
            var found = new List<T>();
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.destroyed)
                {
                    found.AddRange(root.GetComponentsInChildren<T>());
                }
            }
            return found;
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map, null);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            Refresh(copy, false);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(source.name, false, parent);
            copy.SetActiveQuietly(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.localPos = source.transform.localPos;
            copy.transform.localRot = source.transform.localRot;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    var made = (Component)Activator.CreateInstance(c.GetType());
                    copy.Attach(made);
                    map[c] = made;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map, copy.transform);
            }
            return copy;
        }

        // The stand-in's own components copy all their fields; the game's copy their public and [SerializeField] ones, as Unity serializes them.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Host).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = own || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (serialized && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // Values whose type comes from this assembly or a System namespace, such as a
            // Dictionary, are handed over by reference, so original and copy share them; Unity
            // does not serialize a Dictionary and leaves the clone's field as its initializer set
            // it.
            if (t.IsPrimitive || t.IsEnum || value is string || t.Assembly == typeof(Host).Assembly || (t.Namespace ?? "").StartsWith("System"))
            {
                return value;
            }
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        // Sends Awake (once) and OnEnable to the behaviours of a live object and its live children, or OnDisable to those of an object
        // that stopped being live. was: whether the object was live before the change.
        internal static void Refresh(GameObject go, bool was)
        {
            if (loading)
            {
                return;
            }
            if (go.Live && !was)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Behaviour b && go.Live)
                    {
                        Wake(b);
                    }
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    if (child.gameObject.activeSelf)
                    {
                        Refresh(child.gameObject, false);
                    }
                }
            }
            else if (!go.Live && was)
            {
                foreach (GameObject child in Hierarchy(go))
                {
                    foreach (Component c in child.components.ToArray())
                    {
                        if (c is Behaviour b && b.isOn)
                        {
                            Sleep(b);
                        }
                    }
                }
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (loading)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake", null);
            }
            if (b.enabled && !b.isOn && !b.destroyed && b.gameObject.Live)
            {
                b.isOn = true;
                live.Add(b);
                Send(b, "OnEnable", null);
            }
        }

        internal static void Sleep(Behaviour b)
        {
            b.isOn = false;
            live.Remove(b);
            if (!b.gameObject.activeInHierarchy || b.destroyed)
            {
                StopCoroutines(b as MonoBehaviour);
            }
            Send(b, "OnDisable", null);
        }

        private static List<GameObject> Hierarchy(GameObject go)
        {
            var all = new List<GameObject> { go };
            for (int i = 0; i < all.Count; i++)
            {
                foreach (Transform child in all[i].transform.children)
                {
                    all.Add(child.gameObject);
                }
            }
            return all;
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in live.ToArray())
                {
                    if (b.isOn && !b.started)
                    {
                        b.started = true;
                        any = true;
                        if (Send(b, "Start", null) is IEnumerator routine)
                        {
                            StartCoroutine((MonoBehaviour)b, routine);
                        }
                    }
                }
            }
        }

        private static void Pass(string message)
        {
            foreach (Behaviour b in live.ToArray())
            {
                if (b.isOn && b.started)
                {
                    Send(b, message, null);
                }
            }
        }

        internal static object Send(Component target, string message, object value)
        {
            MethodInfo method = FindMethod(target.GetType(), message);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                methods[key] = found;
            }
            return found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.waitFor = null;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            object current = co.routine.Current;
            // Any yielded value other than WaitForSeconds, a nested enumerator, a Coroutine or an
            // AsyncOperation waits a single frame here, since waitUntil becomes 0; Unity gives
            // yield types such as WaitUntil or WaitForFixedUpdate their own timing.
            co.waitUntil = current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            if (current is IEnumerator nested)
            {
                current = StartCoroutine(co.owner, nested);
            }
            if (current is Coroutine || current is AsyncOperation)
            {
                co.waitFor = current;
            }
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.lastFrame == Time.frameCount)
                {
                    continue;
                }
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                bool ready = co.waitFor is Coroutine other ? other.done : co.waitFor is AsyncOperation op ? op.isDone : Time.time >= co.waitUntil;
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null)
            {
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is Component component)
            {
                if (component is Behaviour b && b.isOn)
                {
                    Sleep(b);
                }
                if (component is Behaviour awake && awake.awoken)
                {
                    Send(awake, "OnDestroy", null);
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            var go = (GameObject)obj;
            List<GameObject> all = Hierarchy(go);
            foreach (GameObject child in all)
            {
                foreach (Component c in child.components.ToArray())
                {
                    if (c is Behaviour b)
                    {
                        if (b.isOn)
                        {
                            Sleep(b);
                        }
                        if (b.awoken)
                        {
                            Send(b, "OnDestroy", null);
                        }
                    }
                }
            }
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            roots.Remove(go);
            foreach (GameObject child in all)
            {
                child.destroyed = true;
                foreach (Component c in child.components)
                {
                    c.destroyed = true;
                }
                allObjects.Remove(child);
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == null)
                {
                    coroutines.Remove(co);
                }
            }
        }
    }
}
