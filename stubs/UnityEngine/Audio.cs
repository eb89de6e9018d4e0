// Plain stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource; sources keep real time and stop at a clip's end. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Only the length is kept: channels and stream are ignored and no samples are stored,
        /// unlike Unity's clip, whose data GetData and SetData reach.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;

        [System.NonSerialized] private bool playing;
        [System.NonSerialized] private float position;
        [System.NonSerialized] private List<float> oneShots = new List<float>();
        [System.NonSerialized] private float lastTick;

        public bool isPlaying
        {
            get { return playing || oneShots.Count > 0; }
        }

        public void Play()
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            playing = true;
            position = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && enabled && gameObject.activeInHierarchy)
            {
                oneShots.Add(clip.length);
            }
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
            oneShots.Clear();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void OnEnable()
        {
            lastTick = Time.unscaledTime;
        }

        // Sound runs on real time: a paused game (timeScale 0) does not hold it.
        private void Update()
        {
            float dt = Time.unscaledTime - lastTick;
            lastTick = Time.unscaledTime;
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] -= dt;
                if (oneShots[i] <= 0f)
                {
                    oneShots.RemoveAt(i);
                }
            }
            if (!playing)
            {
                return;
            }
            if (clip == null)
            {
                Stop();
                return;
            }
            position += dt;
            if (position >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    position %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
