// A stand-in for the Unity engine: audio. No sound device: an AudioSource keeps its clip, volume,
// loop flag and playing state; a non-looping clip with a known length stops when it has played out.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds; 0 when unknown (the clip then plays until stopped).</summary>
        public float length { get; private set; }

        /// <summary>The host's clips: a name and, optionally, a length in seconds.</summary>
        public AudioClip(string name, float length = 0f)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        [NonSerialized] private bool playing;
        [NonSerialized] private float playedTime;

        public bool isPlaying => playing && clip != null;

        public void Play()
        {
            playing = true;
            playedTime = 0f;
        }

        public void Stop()
        {
            playing = false;
            playedTime = 0f;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void JoinLoop()
        {
            Engine.AfterUpdate += AdvanceAll;
        }

        private static void AdvanceAll()
        {
            foreach (var source in Object.FindObjectsOfType<AudioSource>())
            {
                if (!source.playing || !source.isActiveAndEnabled || source.clip == null) continue;
                source.playedTime += Time.deltaTime;
                var length = source.clip.length;
                if (length <= 0f || source.playedTime < length) continue;
                if (source.loop) source.playedTime %= length;
                else source.Stop();
            }
        }
    }
}
