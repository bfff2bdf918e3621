/*
 * A second drag stage that reuses SelectFruitPopup's style selection, flash tip and five-success
 * count. When the fifth item lands, it closes, plays cake info effect 2, sets STEP_3 and checks
 * level completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class SelectBufferPopup : SelectFruitPopup
{

    /// <summary>
    /// when user start drag the item
    /// </summary>

    public void OnDragBufferStart()
    {
        GamePageManager.gamePageInstance.PlayRandomSound("start_drag_fruit");
        ShowFlashTip();
    }

    /// <summary>
    /// when the item hover with target
    /// </summary>
    public void OnBufferHover(CollisionTriggerTool tool)
    {
        // The item is locked before the coroutine starts, so it cannot fire the hover again while
        // it animates.
        tool.SetDragEnable(false);
        tool.enabled = false;

        StartCoroutine(PlayBufferSuccessAnim(tool));
    }

    public IEnumerator PlayBufferSuccessAnim(CollisionTriggerTool tool)
    {
        Transform col = tool.currentCollider.transform;
        tool.drager.dragTarget.DOLocalRotate(col.localEulerAngles + new Vector3(0, 0, 720), 1.5f, RotateMode.FastBeyond360);
        yield return tool.drager.dragTarget.DOMove(col.position, 0.4f).WaitForCompletion();
        yield return new WaitForSeconds(1);
        tool.drager.dragTarget.DOScale(Vector3.one, 0.2f);
        MakeCakePageManager.Instance.togetherParticle.transform.position = col.position;
        MakeCakePageManager.Instance.togetherParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        HideFlashTip();
        yield return new WaitForSeconds(0.5f);
        m_RightChooseCount++;
        // m_RightChooseCount grows once per placed item across the popup, so the fifth success
        // finishes the stage; this path does not call BlockLayer.Remove.
        if (m_RightChooseCount >= 5)
        {
            Close();
            StartCoroutine(MakeCakeGameController.Instance.PlayCakeInfoEffect(2, m_CurrentChooseStyle));
            if (!MakeCakePageManager.Instance.STEP_3)
            {
                MakeCakePageManager.Instance.STEP_3 = true;
            }
            MakeCakePageManager.Instance.quanpingParticle.Play();
            MakeCakePageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            AudioManager.Instance.PlaySoundEffect("Level_MakeCake/perfectjob");
        }
    }

}
