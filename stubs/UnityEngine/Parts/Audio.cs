// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): sound sources, clips, the listener and mixer groups.
// State only: nothing is heard; a source plays for its clip's length in scaled time.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>A blank clip of that many samples per channel.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] private AudioClip playing;
        [NonSerialized] private float startedAt;

        /// <summary>True while its clip has time left (looping: until stopped), and it is active.</summary>
        public bool isPlaying => enabled && gameObject.activeInHierarchy && playing != null
            && (loop || Time.time - startedAt < playing.length / Math.Max(Math.Abs(pitch), 0.01f));

        public void Play()
        {
            playing = clip;
            startedAt = Time.time;
        }

        public void Stop()
        {
            playing = null;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
