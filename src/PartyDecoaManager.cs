using UnityEngine;
using System.Collections;

public class PartyDecoaManager : GamePageManager
{
    public static PartyDecoaManager Instance;

    [Space]
    public PartyDecoaViewController viewController;

    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        viewController.Init();
    }

    // The party ends with its story; the story's end (or Skip) shows the level complete.
    public void CheckLevelComplete()
    {
        if (STEP_1 && STEP_2 && STEP_3 && STEP_4 && STEP_5)
        {
            viewController.StartCoroutine(viewController.ShowAnim());
        }
    }

    public IEnumerator ShowLevelComplete()
    {
        return PlayLevelComplete(4);
    }
}
