/*
 * Every public call resolves its clip through FindClip, which reaches the scene's manager through
 * the lazily cached Instance and scans its clip array by name. Plain sounds share soundSource.
 * Positional sounds each get a new GameObject with a fully 3D AudioSource, which is destroyed
 * after the clip or the given duration. Music swaps the clip on the single looping musicSource.
 */
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// Plays the scene's clips by name. An unknown name, or a scene without an AudioManager,
    /// plays nothing.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager Instance
        {
            get
            {
                // While no AudioManager exists, FindObjectOfType runs again on every access. A
                // destroyed instance compares equal to null, so a later manager is found once the
                // old one is gone.
                if (instance == null)
                {
                    instance = FindObjectOfType<AudioManager>();
                }

                return instance;
            }
        }

        [SerializeField] private AudioClip[] clips;
        [SerializeField] private AudioSource soundSource;
        [SerializeField] private AudioSource musicSource;

        private static AudioManager instance;

        public static void PlaySound(string name, float volume = 1f)
        {
            AudioClip clip = FindClip(name);
            if (clip == null) return;

            // PlayOneShot lets several clips overlap on the one source without cutting each other
            // off.
            Instance.soundSource.PlayOneShot(clip, volume);
        }

        public static void PlaySound(string name, Vector3 position, float volume)
        {
            AudioClip clip = FindClip(name);
            if (clip == null) return;

            // This overload fixes the falloff range at 1 to 500 units.
            AudioSource source = CreateSource(clip, position, volume, 1f, 500f);
            source.Play();
            // The temporary object is removed once the clip has had time to play through.
            Destroy(source.gameObject, clip.length);
        }

        public static void PlaySound(string name, GameObject target, float duration = 0f, float volume = 1f, float minDistanse = 1f, float maxDistance = 500f)
        {
            AudioClip clip = FindClip(name);
            if (clip == null) return;

            AudioSource source = CreateSource(clip, target.transform.position, volume, minDistanse, maxDistance);
            // As a child of the target the sound follows it and goes when the target is destroyed.
            source.transform.SetParent(target.transform);
            // With a positive duration the clip loops until that time runs out: a duration of 3
            // with a 1-second clip plays it three times before the object is destroyed.
            source.loop = duration > 0f;
            source.Play();
            Destroy(source.gameObject, duration > 0f ? duration : clip.length);
        }

        public static void PlayMusic(string name, float volume)
        {
            AudioClip clip = FindClip(name);
            if (clip == null) return;

            AudioSource source = Instance.musicSource;
            // The source is stopped before the clip is swapped, so the new track starts from its
            // beginning.
            source.Stop();
            source.clip = clip;
            source.volume = volume;
            source.loop = true;
            source.Play();
        }

        private static AudioClip FindClip(string name)
        {
            if (Instance == null) return null;

            foreach (AudioClip clip in Instance.clips)
            {
                // Null slots in the array are skipped, and if two clips share a name the earlier
                // one always wins.
                if (clip != null && clip.name == name) return clip;
            }

            return null;
        }

        private static AudioSource CreateSource(AudioClip clip, Vector3 position, float volume, float minDistance, float maxDistance)
        {
            var go = new GameObject("Sound " + clip.name);
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            // A spatialBlend of 1 makes the sound fully 3D, so its volume falls off between
            // minDistance and maxDistance from the position.
            source.spatialBlend = 1f;
            source.minDistance = minDistance;
            source.maxDistance = maxDistance;
            return source;
        }
    }
}
