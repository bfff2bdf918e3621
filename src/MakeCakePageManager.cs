/*
 * Entry point of the cake level. Awake publishes the instance, and Init prepares the story, UI and
 * game controllers. After loading, the scene lock and then the storyboard lead to StartGame, which
 * starts the music and preloads the game controller. The UI is shown once preloading ends.
 * CheckLevelComplete is called as steps finish and shows the complete button once all five STEP
 * flags are set. Pressing that button runs the completion coroutine, which raises the unlocked map
 * level to at least 3 and opens the present popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MakeCakePageManager : GamePageManager
{
    public static MakeCakePageManager Instance;

    [Space]
    public MakeCakeUIController m_UiController;

    public MakeCakeGameController m_GameController;
    public MakeCakeStoryController m_StoryController;

    private bool m_LevelIsComplete;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        // The story controller is initialised only while it is active and enabled. The UI and game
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
        ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_MAKECAKE], () =>
        {
            StoryBoardPopup.ShowStoryBoard("Level_MakeCake/storyboard.png", "storyboard/storyBoard_2.png", "Level_MakeCake/lv2story", 6.8f).onCloseEvent.AddListener(() =>
            {
                StartGame();
            });
        });
    }

    protected override void OnUnlockContents()
    {
        m_UiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels()
    {
        m_UiController.UnlockLevels();
    }

    public void StartGame()
    {
        AudioManager.Instance.PlayBgMusic(m_GameController.m_BackgroundMusic, true);
        // The UI coroutine runs on the UI controller once the game controller reports that
        // preloading is complete.
        m_GameController.OnPreloaded += () =>
        {
            m_UiController.StartCoroutine(m_UiController.ShowUI());
        };
        m_GameController.StartPreLoad();
    }

    public void CheckLevelComplete(bool showChangeAnim = true)
    {
        if (showChangeAnim)
        {
            m_UiController.ShowProgressChangeAnim();
        }
        // m_LevelIsComplete makes the button appear only once, even when later calls find every
        // step still set.
        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5 && !m_LevelIsComplete)
        {
            ShowLevelCompleteButton();
            m_LevelIsComplete = true;
        }
    }

    public void ShowLevelCompleteButton()
    {
        MakeCakeUIController.Instance.ShowLevelCompleteBtn();
    }

    public void ShowLevelComplete()
    {
        MakeCakeUIController.Instance.HideLevelCompleteBtn();
        StartCoroutine(PlayLevelCompleteAnim());
    }

    private IEnumerator PlayLevelCompleteAnim()
    {
        // Only raises the map level. A player already at level 3 or higher keeps their value.
        if (UnlockManager.instance.GetUnlockMapLevel() < 3)
        {
            BasePageManager.sharedData["UnlockedMap"] = 3;
            UnlockManager.instance.SetMapLevel(3);
        }

        UnlockManager.instance.SaveLvCompleteCount();
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand", 1f, 0f);
        levelfinishParticle.Play();
        // The block layer stays for the 2 s wait before the present popup opens.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(2);
        BlockLayer.Remove(0);
        BasePopUp.Show<PresentPopupController>("PresentPopup", null);
    }
}
