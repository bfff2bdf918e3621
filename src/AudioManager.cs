/*
 * Plays the game's sounds from one object that survives scene loads: Instance creates it on first
 * use. Awake gives it one source for background music and one for one-shot effects, and each other
 * music path gets its own source the first time it plays. Clips are loaded from Resources by path
 * and cached, so LoadCommSound can fill the cache early with the UI sounds. An effect with a delay
 * is replayed by a coroutine on this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    public const string UI_EFFECT_PATH = "UI/";
    static readonly string[] COMMON_SOUNDS = { "button_common", "shiny", "magic", "show", "Click", "RopeSwing", "MagicWand" };

    static AudioManager s_Instance;

    public float bgMusicVolume = 1f;

    AudioSource m_BgMusic;
    AudioSource m_Effects;
    Dictionary<string, AudioSource> m_Music = new Dictionary<string, AudioSource>();
    Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();

    public static AudioManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<AudioManager>();
            }
            return s_Instance;
        }
    }

    void Awake()
    {
        m_BgMusic = gameObject.AddComponent<AudioSource>();
        m_Effects = gameObject.AddComponent<AudioSource>();
    }

    AudioClip GetClip(string path)
    {
        AudioClip clip;
        // A missing clip is cached as well, because Resources.Load returns null and that null is
        // stored, so the path is not loaded again.
        if (!m_Clips.TryGetValue(path, out clip))
        {
            clip = Resources.Load<AudioClip>(path);
            m_Clips[path] = clip;
        }
        return clip;
    }

    public void LoadCommSound()
    {
        foreach (string sound in COMMON_SOUNDS)
        {
            GetClip(UI_EFFECT_PATH + sound);
        }
    }

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        // A positive delay goes to a coroutine that waits and then calls back with delay 0. The
        // coroutine dies if this object is destroyed.
        if (delay > 0f)
        {
            StartCoroutine(PlaySoundEffectLater(path, volume, delay));
            return;
        }
        m_Effects.PlayOneShot(GetClip(path), volume);
    }

    IEnumerator PlaySoundEffectLater(string path, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySoundEffect(path, volume);
    }

    // stopOthers: the other music that is playing stops first.
    public void PlayMusic(string path, float volume = 1f, bool loop = false, bool stopOthers = false)
    {
        // This stops every source in m_Music, including this path's own source, which is then
        // restarted below. The background music source is not in m_Music and keeps playing.
        if (stopOthers)
        {
            foreach (AudioSource other in m_Music.Values)
            {
                other.Stop();
            }
        }
        AudioSource source;
        // There is one source per path, so replaying the same music restarts it instead of
        // overlapping it.
        if (!m_Music.TryGetValue(path, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            m_Music[path] = source;
        }
        source.clip = GetClip(path);
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (m_Music.TryGetValue(path, out source))
        {
            source.Stop();
        }
    }

    public void PlayBgMusic(AudioClip clip, bool loop)
    {
        m_BgMusic.clip = clip;
        m_BgMusic.loop = loop;
        // bgMusicVolume is read only here, so changing it later leaves playing music at the old
        // volume.
        m_BgMusic.volume = bgMusicVolume;
        m_BgMusic.Play();
    }
}
