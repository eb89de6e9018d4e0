// Plain stand-in for the Unity engine (UnityEngine): Animator and AnimationEvent; clips are lengths with named events, sent by SendMessage at their times. Nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        private class Clip
        {
            public float length;
            public AnimationEvent[] events;
        }

        private class Playing
        {
            public Clip clip;
            public float time;
            public bool loop;
            public bool fresh = true;
        }

        private const float Eps = 1e-4f;

        // The clips the controller would play, given by the host; kept by Instantiate.
        private Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        [System.NonSerialized] private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [System.NonSerialized] private Dictionary<string, float> floats = new Dictionary<string, float>();
        [System.NonSerialized] private Dictionary<string, Playing> playing = new Dictionary<string, Playing>();
        [System.NonSerialized] private bool stopped;

        public void AddClip(string parameter, float length, params AnimationEvent[] events)
        {
            clips = new Dictionary<string, Clip>(clips);
            clips[parameter] = new Clip { length = length, events = (events ?? new AnimationEvent[0]).OrderBy(e => e.time).ToArray() };
        }

        /// <summary>
        /// A trigger here plays the clip added under the same name at once, with none of the
        /// controller states or transitions that Unity's Animator uses.
        /// </summary>
        public void SetTrigger(string name)
        {
            Begin(name, false);
        }

        /// <summary>
        /// True starts the clip of the same name looping and false drops it at once, whereas Unity
        /// only changes a parameter and lets the controller's transitions act on it.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            bool old = GetBool(name);
            bools[name] = value;
            if (value && !old)
            {
                Begin(name, true);
            }
            else if (!value)
            {
                playing.Remove(name);
            }
        }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }

        /// <summary>
        /// The value is only stored and nothing here reads it, while in Unity it feeds the
        /// controller's blend trees and transitions.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void Stop()
        {
            stopped = true;
            playing.Clear();
        }

        private void Begin(string name, bool loop)
        {
            Clip clip;
            if (stopped || !enabled || !gameObject.activeInHierarchy || !clips.TryGetValue(name, out clip))
            {
                return;
            }
            playing[name] = new Playing { clip = clip, loop = loop };
        }

        private void OnEnable()
        {
            stopped = false;
            foreach (KeyValuePair<string, bool> b in new List<KeyValuePair<string, bool>>(bools))
            {
                if (b.Value && !playing.ContainsKey(b.Key))
                {
                    Begin(b.Key, true);
                }
            }
        }

        private void OnDisable()
        {
            playing.Clear();
        }

        private void Update()
        {
            if (Time.deltaTime <= 0f)
            {
                return;
            }
            foreach (KeyValuePair<string, Playing> entry in new List<KeyValuePair<string, Playing>>(playing))
            {
                Playing p = entry.Value;
                List<string> due = new List<string>();
                float from = p.fresh ? -1f : p.time;
                float to = p.time + Time.deltaTime;
                bool done = false;
                p.fresh = false;
                if (p.clip.length <= Eps)
                {
                    Due(p.clip, -1f, p.clip.length, due);
                    done = !p.loop;
                    to = 0f;
                }
                else
                {
                    while (to + Eps >= p.clip.length)
                    {
                        Due(p.clip, from, p.clip.length, due);
                        if (!p.loop)
                        {
                            done = true;
                            break;
                        }
                        from = -1f;
                        to -= p.clip.length;
                    }
                    if (!done)
                    {
                        Due(p.clip, from, to, due);
                    }
                }
                p.time = to;
                foreach (string functionName in due)
                {
                    // An event may stop, restart or disable this animator: later events then do not fire.
                    if (!IsCurrent(entry.Key, p))
                    {
                        break;
                    }
                    gameObject.SendMessage(functionName);
                }
                if (done && IsCurrent(entry.Key, p))
                {
                    playing.Remove(entry.Key);
                }
            }
        }

        private bool IsCurrent(string name, Playing p)
        {
            Playing now;
            return playing.TryGetValue(name, out now) && now == p;
        }

        // Events in (from, to], with a little slack for the frame times' rounding.
        private static void Due(Clip clip, float from, float to, List<string> due)
        {
            foreach (AnimationEvent e in clip.events)
            {
                if (e.time > from + Eps && e.time <= to + Eps)
                {
                    due.Add(e.functionName);
                }
            }
        }
    }
}
