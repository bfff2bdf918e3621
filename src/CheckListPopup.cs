/*
 * Ticks the steps that the open game page reports as done, reading its five step flags once when
 * the popup starts.
 */
using UnityEngine;

public class CheckListPopup : BasePopUp
{
    public GameObject[] ticks;   // one a step, shown once the step is done

    protected override void OnStart()
    {
        base.OnStart();
        GamePageManager page = GamePageManager.gamePageInstance;
        bool[] steps = { page.STEP_1, page.STEP_2, page.STEP_3, page.STEP_4, page.STEP_5 };
        for (int i = 0; i < ticks.Length && i < steps.Length; i++)
        {
            ticks[i].SetActive(steps[i]);
        }
    }
}
