/*
 * The spa level's manager. Init prepares the UI and view controllers, and the character and UI are
 * shown once loading is gone. Each finished step plays the progress animation, and when all five
 * are set the level completes as level 5. Purchases unlock tools or levels through the UI
 * controller.
 */
using UnityEngine;

public class SpaPageManager : GamePageManager
{
    public static SpaPageManager Instance;

    [Space]
    public ClassRoomUIController uiController;
    public SpaPageViewController viewController;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        uiController.Init();
        viewController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        viewController.ShowBella();
        uiController.StartCoroutine(uiController.ShowUI());
    }

    public void CheckLevelComplete()
    {
        uiController.ShowProgressChangeAnim();

        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            StartCoroutine(PlayLevelComplete(5));
        }
    }

    protected override void OnUnlockContents()
    {
        uiController.UnlockToolsAndDecoras();
    }

    protected override void OnUnlockLevels()
    {
        uiController.UnlockLevels();
    }
}
