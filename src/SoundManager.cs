/*
 * Plays sounds by enum through pooled SoundObjects, choosing the clip and mixer group by the
 * enum's integer value, so both lists must follow the enum order. It also keeps the saved mute
 * flag in PlayerPrefs and applies it to the AudioListener volume.
 */
using System.Collections.Generic;
using UnityEngine;
using GarnoNo;
using UnityEngine.Audio;
using System;

[Serializable]
public class ReorderableList_AudioClip : ReorderableList<AudioClip>
{}

[Serializable]
public class ReorderableList_AudioMixerGroup : ReorderableList<AudioMixerGroup>
{}

public class SoundManager : MonoSingleton<SoundManager>
{
    [SerializeField] private ReorderableList_AudioClip clips;
    [SerializeField] private ReorderableList_AudioMixerGroup groups;

    private Dictionary<AudioTypes, float> lastPlayTimes = new Dictionary<AudioTypes, float>();

    private const string SoundSettingKey = "soundSetting";

    #region Controlling

    public static bool Mute
    {
        // Reads PlayerPrefs on every get. The setter applies the volume at once, and Start
        // reapplies the saved value on load.
        get { return PlayerPrefs.GetInt(SoundSettingKey, 0) == 1; }

        set
        {
            PlayerPrefs.SetInt(SoundSettingKey, value ? 1 : 0);
            AudioListener.volume = value ? 0 : 1;
        }
    }

    #endregion

    void Awake()
    {
       
    }

    private void Start()
    {
        AudioListener.volume = Mute ? 0 : 1;
    }

    public static SoundObject PlaySound(AudioTypes sound, float pitch = 1, float timeLimit = 60, bool loop = false)
    {
        float time = Time.time * 1000f;

        // Per-sound throttle in milliseconds. With the default 60, a sound played at 1000 ms and
        // requested again at 1040 ms is skipped and null is returned, so callers must allow for
        // null.
        if (Instance.lastPlayTimes.ContainsKey(sound) && (time - Instance.lastPlayTimes[sound] < timeLimit))
        {
            return null;
        }

        int id = (int) sound;

        SoundObject obj =
            ObjectPooler.Instance.GetPooledObject<SoundObject>(String.Empty);

        obj.AudioType = sound;
        obj.transform.position = Instance.transform.position;
        obj.volume = 1;
        obj.pitch = pitch;
        obj.Loop(loop);
        obj.Play(Instance.clips[id], Instance.groups[id]);

        Instance.lastPlayTimes[sound] = time;

        return obj;
    }
}
