/*
 * The base class for a level's manager. Subclasses set STEP_1 to STEP_5 as tasks are finished and
 * run PlayLevelComplete once all are set. The class also spaces out praise sounds per key and
 * gates a level behind map progress or a purchase.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GamePageManager : BasePageManager
{
    public static GamePageManager gamePageInstance;

    [HideInInspector]
    public bool STEP_1;
    [HideInInspector]
    public bool STEP_2;
    [HideInInspector]
    public bool STEP_3;
    [HideInInspector]
    public bool STEP_4;
    [HideInInspector]
    public bool STEP_5;

    [Space]
    public ParticleSystem togetherParticle;
    public ParticleSystem quanpingParticle;
    public ParticleSystem quanpingsmallParticle;
    public ParticleSystem levelfinishParticle;

    Dictionary<string, string[]> m_Sounds = new Dictionary<string, string[]>();
    Dictionary<string, int> m_SoundInterval = new Dictionary<string, int>();
    Dictionary<string, int> m_SoundCount = new Dictionary<string, int>();

    void OnEnable()
    {
        gamePageInstance = this;
    }

    // The praise sounds of each key: a random one of them every n-th PlayRandomSound(key).
    public void SetSounds(string[] sounds, int n = 1, params string[] keys)
    {
        // With no keys, the key is "default", which PlayRandomSound uses when called without one.
        if (keys.Length == 0)
        {
            keys = new string[] { "default" };
        }
        foreach (string key in keys)
        {
            // A key's count is not reset here, so a new interval continues from the old count.
            m_Sounds[key] = sounds;
            m_SoundInterval[key] = Math.Max(1, n);
        }
    }

    public void PlayRandomSound(string key = "default")
    {
        string[] sounds;
        if (!m_Sounds.TryGetValue(key, out sounds) || sounds.Length == 0)
        {
            return;
        }
        int count;
        m_SoundCount.TryGetValue(key, out count);
        // With n = 3, only the third and sixth calls play. An unknown key or an empty array
        // returns before counting.
        m_SoundCount[key] = ++count;
        if (count % m_SoundInterval[key] == 0)
        {
            AudioManager.Instance.PlaySoundEffect(sounds[UnityEngine.Random.Range(0, sounds.Length)]);
        }
    }

    public void ResetSoundRandCount(string key)
    {
        m_SoundCount[key] = 0;
    }

    // The level opens when the map has reached it or the levels are bought; otherwise the shop,
    // and back to the map if it closes with the level still locked.
    public void ShowSceneLock(string levelName, Action onOpen)
    {
        if (IsLevelOpen(levelName))
        {
            onOpen();
            return;
        }
        // The check runs again when the shop closes, so a purchase made in the shop opens the
        // level at once.
        BasePopUp.Show<IapPopUp>("IapPopUp").onCloseEvent.AddListener(() =>
        {
            if (IsLevelOpen(levelName))
            {
                onOpen();
            }
            else
            {
                Loading.Create(UnlockManager.MAP_PAGE, 0f);
            }
        });
    }

    static bool IsLevelOpen(string levelName)
    {
        // The first name in the list is level 1. An unlisted name gives IndexOf -1, which makes it
        // level 0.
        int level = Array.IndexOf(UnlockManager.LEVEL_NAME_LIST, levelName) + 1;
        return level <= UnlockManager.instance.GetUnlockMapLevel() || UnlockManager.instance.IsLevelsUnlocked();
    }

    protected IEnumerator PlayLevelComplete(int level)
    {
        UnlockManager.instance.SetLevelFinished(level);
        // Finishing level 3 of a longer list raises a lower unlocked map level to 4 and stores 4
        // in sharedData["UnlockedMap"]. Finishing the last level unlocks nothing.
        if (level < UnlockManager.LEVEL_NAME_LIST.Length && UnlockManager.instance.GetUnlockMapLevel() < level + 1)
        {
            sharedData["UnlockedMap"] = level + 1;
            UnlockManager.instance.SetMapLevel(level + 1);
        }
        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "MagicWand");
        levelfinishParticle.Play();
        // Input is blocked for the 2 second finish effect, and the reward popup appears after the
        // block is removed.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        BlockLayer.Remove();
        BasePopUp.Show<PresentPopupController>("PresentPopup");
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }
}
