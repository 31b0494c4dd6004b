/*
 * Plays sound effects and background music from two inspector-filled lists through AudioManager,
 * scaling each entry's volume by a fixed master factor of 0.8. The static SE and BGM calls forward
 * to the single registered instance, so Awake must first have run on one SoundManager. Any later
 * SoundManager logs an error and stays unregistered. Effects play at the main camera's transform,
 * which Start captures.
 */
using UnityEngine;

[System.SerializableAttribute]
[AddComponentMenu("Beltelio/Sound/Sound Manager")]
public class SoundManager : MonoBehaviour
{
    public SoundManager.AudioFile[] soundEffects;
    public SoundManager.AudioFile[] backgroundMusics;

    private static SoundManager instance;

    private Transform camTransfomrm;

    private const float _MASTER_VOLUME = 0.8f;

    public static void SE(int index)
    {
        instance.PlaySE(index);
    }

    public static void SE(string name)
    {
        instance.PlaySE(name);
    }

    public static void BGM(int index)
    {
        instance.PlayBGM(index);
    }

    public static void BGM(string name)
    {
        instance.PlayBGM(name);
    }

    public virtual void Awake()
    {
        if (instance)
        {
            Debug.LogError("SoundManager is Singleton. use GetInstance()");
        }
        else
        {
            instance = this;
        }
    }

    public virtual void Start()
    {
        camTransfomrm = Camera.main.transform;
    }

    public virtual void PlaySE(int index)
    {
        SoundManager.AudioFile audioFile = soundEffects[index];
        // An entry with volume 0.5 plays at 0.4 after the master factor, and an out-of-range index
        // throws.
        AudioManager.Play(audioFile.clip, camTransfomrm, audioFile.volume * _MASTER_VOLUME);
    }

    public virtual void PlaySE(string name)
    {
        // Linear search where the first entry with a matching name wins, so duplicate names hide
        // later entries.
        for(int i = 0; i < soundEffects.Length; ++i)
        {
            SoundManager.AudioFile af = soundEffects[i];
            if (af.name == name)
            {
                PlaySE(i);
                return;
            }
        }
        Debug.LogError("No such Sound Effect : " + name);
    }

    public virtual void PlayBGM(int index)
    {
        SoundManager.AudioFile audioFile = backgroundMusics[index];
        AudioManager.PlayBGM(audioFile.clip, audioFile.volume * _MASTER_VOLUME);
    }

    public virtual void PlayBGM(string name)
    {
        for(int i = 0; i < backgroundMusics.Length; ++i)
        {
            SoundManager.AudioFile af = backgroundMusics[i];
            if (af.name == name)
            {
                PlayBGM(i);
                return;
            }
        }
        Debug.LogError("No such BGM : " + name);
    }

    /// <summary>
    /// Calls AudioManager directly, so it works even without a registered instance.
    /// </summary>
    public static void StopBGM()
    {
        AudioManager.StopBGM();
    }

    [System.SerializableAttribute]
    public class AudioFile
    {
        public string name;
        public AudioClip clip;
        public float volume;

        public AudioFile()
        {
            this.volume = 0.5f;
        }
    }
}
