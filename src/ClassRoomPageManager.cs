/*
 * Runs the classroom level's flow from intro to completion. After loading is removed,
 * ShowBeginText types an intro line over a black background, fades it out and opens a storyboard
 * popup; closing that popup calls StartGame, which starts the background music and preloading and,
 * once preloading reports done, plays the UI controller's ShowUI entrance. CheckLevelComplete can
 * be called repeatedly as steps finish. Once all five step flags are set, it starts
 * ShowLevelComplete, which raises the unlocked map level, saves progress and opens the present
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class ClassRoomPageManager : GamePageManager
{
    public static ClassRoomPageManager Instance;

    [Space(10)]
    public ClassRoomUIController m_UiController;
    public ClassRoomGameController m_GameController;
    public ClassRoomStoryController m_StoryController;
    public Transform m_BeginText;

    void Awake()
    {
        // Set in Awake so other scripts can reach the manager through Instance before any Start
        // runs.
        Instance = this;
    }
    protected override void Init()
    {
        // The story controller is initialised only when it is active and enabled. The UI and game
        // controllers are always initialised.
        if (m_StoryController.isActiveAndEnabled)
        {
            m_StoryController.Init();
        }

        m_UiController.Init();
        m_GameController.Init();
    }
    protected override void OnLoadingRemoved()
    {
        StartCoroutine(ShowBeginText());
    }

    public IEnumerator ShowBeginText()
    {
        Text tempText = m_BeginText.Find("Text").GetComponent<Text>();
        // Makes the background fully opaque black so the intro text starts on a solid screen;
        // DOFade later takes its alpha from 1 to 0.
        m_BeginText.Find("Bg").GetComponent<Image>().color = new Color(0, 0, 0, 1);

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlayMusic(AudioManager.UI_EFFECT_PATH + "Type", 1, true, true);
        // Timeline: 0.5s wait, 0.2s delay, 2s of typing, then a 0.5s fade, so the storyboard opens
        // about 3.2s after the coroutine starts.
        tempText.DOText("A year ago......", 2).SetDelay(0.2f).OnComplete(() =>
        {
            m_BeginText.Find("Bg").GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() =>
            {
                tempText.gameObject.SetActive(false);
                // Stops the typing sound by the same path it was started with, once the text and
                // background are gone.
                AudioManager.Instance.StopMusicByPath(AudioManager.UI_EFFECT_PATH + "Type");
                StoryBoardPopup.ShowStoryBoard(
				"Level_ClassRoom/storyboard.png",
				"storyboard/storyBoard_1.png",
				"Level_ClassRoom/lv1story", 6.8f).onCloseEvent.AddListener(()=> {
                    StartGame();
                });
            });
        });
    }

    public void StartGame()
    {
        AudioManager.Instance.PlayBgMusic(m_GameController.m_BackgroundMusic, true);
        // The handler is attached before StartPreLoad so it is in place for whenever the game
        // controller raises OnPreloaded. ShowUI runs as a coroutine hosted by the UI controller.
        m_GameController.OnPreloaded += () =>
        {
            m_UiController.StartCoroutine(m_UiController.ShowUI());
        };
        m_GameController.StartPreLoad();
    }

    /// <summary>
    /// Returns true only on the call that finds all five steps done; showChangeAnim only controls
    /// the progress-button spin and does not affect the result.
    /// </summary>
    public bool CheckLevelComplete(bool showChangeAnim = true)
    {
        if (showChangeAnim)
        {
            m_UiController.ShowProgressChangeAnim();
        }

        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            StartCoroutine(ShowLevelComplete());
            return true;
        }

        return false;
    }
    IEnumerator ShowLevelComplete()
    {
		// Raises the unlocked map level to 2 only when it is lower, so a player who already
		// unlocked further maps is never set back.
		if (UnlockManager.instance.GetUnlockMapLevel() < 2)
        {
            sharedData["UnlockedMap"] = 2;
            UnlockManager.instance.SetMapLevel(2);
        }

        UnlockManager.instance.SaveLvCompleteCount();

        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "MagicWand", 1, 0);
        levelfinishParticle.Play();
        // BlockLayer2 stays up for the 2s celebration and is removed just before the present popup
        // opens.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2f);
        BlockLayer.Remove();
        BasePopUp.Show<PresentPopupController>("PresentPopup");
    }

    protected override void OnUnlockContents()
    {
        m_UiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels()
    {
        m_UiController.UnlockLevels();
    }
}
