// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): sound sources, clips, the listener and mixers.
// State only: nothing is heard; a source plays for its clip's length in scaled time.
using System;
using System.Collections.Generic;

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
        public static bool pause;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] private AudioClip playing;
        [NonSerialized] private float startedAt;
        [NonSerialized] private float pausedAt = -1f;
        [NonSerialized] private float oneShotsEnd = float.NegativeInfinity;

        private float Length(AudioClip c) => c.length / Math.Max(Math.Abs(pitch), 0.01f);

        /// <summary>True while its clip (looping: until stopped) or a one-shot has time left, and it is active.</summary>
        public bool isPlaying
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                bool main = playing != null && pausedAt < 0f && (loop || Time.time - startedAt < Length(playing));
                return main || Time.time < oneShotsEnd;
            }
        }

        public void Play()
        {
            playing = clip;
            startedAt = Time.time;
            pausedAt = -1f;
        }

        public void Stop()
        {
            playing = null;
            pausedAt = -1f;
            oneShotsEnd = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (playing != null && pausedAt < 0f) pausedAt = Time.time;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotsEnd = Math.Max(oneShotsEnd, Time.time + Length(clip));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    /// <summary>Exposed parameters by name.</summary>
    public class AudioMixer : Object
    {
        [NonSerialized] private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
