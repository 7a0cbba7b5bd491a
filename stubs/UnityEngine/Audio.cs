// A stand-in for the Unity engine: audio. No sound device: an AudioSource keeps its clip, volume,
// loop flag and playing state; a clip plays until it is stopped.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>The host's clips: a name, with no samples.</summary>
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        [NonSerialized] private bool playing;

        public bool isPlaying => playing && clip != null;

        public void Play() => playing = true;

        public void Stop() => playing = false;
    }
}
