// Stand-in for the Unity engine's audio: clips are loaded from Resources/, sources record the clips they play.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public readonly List<AudioClip> played = new List<AudioClip>();
        public void Play() { Played(clip); }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { Played(oneShot); }
        /// <summary>
        /// Unity's Stop halts the playing clip; this stub's does nothing, and played keeps every
        /// clip started.
        /// </summary>
        public void Stop() { }

        void Played(AudioClip c)
        {
            if (c == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            played.Add(c);
            EngineHost.Record("sound: " + c.name);
        }
    }
}
