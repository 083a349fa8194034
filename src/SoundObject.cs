/*
 * Pooled wrapper over one AudioSource that plays a clip through a mixer group and finishes by
 * calling Deactivate. Non-looping sounds deactivate on their own once playback ends. Looping ones
 * keep playing until Stop is called.
 */
using System.Collections;
using GarnoNo;
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class SoundObject : PoolableObject
{
    public AudioTypes AudioType;
    
    private AudioSource _source;

    public AudioClip Clip
    {
        get { return source.clip; }
        set { source.clip = value; }
    }

    public AudioMixerGroup Group
    {
        get { return source.outputAudioMixerGroup; }
        set { source.outputAudioMixerGroup = value; }
    }

    public float volume
    {
        get { return source.volume; }
        set { source.volume = value; }
    }

    public float pitch
    {
        get { return source.pitch; }
        set { source.pitch = value; }
    }

    private AudioSource source
    {
        get { return _source ?? (_source = GetComponent<AudioSource>()); }
    }

    public void Play(AudioClip clip, AudioMixerGroup group)
    {
        Clip = clip;
        Group = group;

        source.Play();

        // Loop must be set before Play, because the choice of cleanup is made here from the
        // current flag.
        if (!source.loop)
        {
            StartCoroutine(CleanupRoutine());
        }
    }

    public void Stop()
    {
        source.Stop();
        Deactivate();
    }

    IEnumerator CleanupRoutine()
    {
        // Wait for audio source to start playing
        yield return null;

        while (source.isPlaying)
        {
            yield return null;
        }

        Deactivate();
    }

    public override void CleanUp()
    {
        // Resetting here keeps a reused object from carrying over the previous loop setting.
        Loop(false);
    }

    public override void Init()
    {
    }

    public void VolumeControl(float val)
    {
        volume = val;
    }

    public SoundObject Loop(bool val)
    {
        source.loop = val;

        // Returns itself so that calls can be chained.
        return this;
    }
}
