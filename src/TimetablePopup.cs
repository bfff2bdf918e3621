/*
 * Runs the timetable popup, where five chips are dragged onto target colliders. After opening,
 * PlayMoveToStartSlotAnim moves each item to its start slot and then enables dragging and
 * collision. Each correct drop calls OnItemHover, which counts it, updates the progress text,
 * plays feedback and snaps the item onto the collider. After the fifth snap,
 * PlayPlaceItemSuccessAnim tells the game controller to play the timetable sequence and closes the
 * popup.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class TimetablePopup : BasePopUp
{
    public const int CHIP_COUNT = 5;
    public List<RectTransform> m_DragStartSlot;
    public List<RectTransform> m_DragEndSlot;
    public List<RectTransform> m_DragItemList;
    public Transform m_Progress;
    public Transform[] m_FlashTips;
    public Image m_Bg;

    /// <summary>
    /// Number of correct drops so far, compared against CHIP_COUNT.
    /// </summary>
    protected int m_RightChooseCount;

    void Awake()
    {
        m_RightChooseCount = 0;
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_Bg.sprite = loadedSprite["Level_ClassRoom/TimetablePopupBg.png"];
    }

    #region 各种动画和检测
    public void MoveItemToStartSlot()
    {
        StartCoroutine(PlayMoveToStartSlotAnim());
    }

    /// <summary>
    /// 检测正确
    /// </summary>
    /// <param name="tool"></param>
    public void OnItemHover(CollisionTriggerTool tool)
    {
        AddProgress(tool.currentCollider.transform.position);

        // Dragging and the trigger are turned off first, so a placed chip cannot be dropped or
        // counted again.
        tool.SetDragEnable(false);
        tool.enabled = false;
        StartCoroutine(PlayPlaceItemSuccessAnim(tool));
        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "Click");
    }
    public IEnumerator PlayPlaceItemSuccessAnim(CollisionTriggerTool tool)
    {
        var col = tool.currentCollider.transform;
        tool.drager.dragTarget.DOScale(Vector3.one, 0.3f);
        HideFlashTips();
        yield return tool.drager.dragTarget.DOMove(col.position, 0.3f).WaitForCompletion();
        // The count was already raised in AddProgress, but the popup closes only after the fifth
        // chip has finished moving into place.
        if (m_RightChooseCount >= CHIP_COUNT)
        {
            ClassRoomGameController.Instance.PlayTimetableComeout();
            Close();
        }
    }
    public IEnumerator PlayMoveToStartSlotAnim()
    {
        yield return new WaitForSeconds(0.8f);
        for (int i = 0; i < m_DragItemList.Count; i++)
        {
            // Items and start slots are paired by index, so m_DragStartSlot needs at least as many
            // entries as m_DragItemList. Items at index 3 and above are also scaled to half size.
            m_DragItemList[i].DOAnchorPos(m_DragStartSlot[i].anchoredPosition, 0.5f);
            if (i >= 3)
            {
                m_DragItemList[i].DOScale(Vector3.one * 0.5f, 0.5f);
            }
        }
        AudioManager.Instance.PlaySoundEffect("Common/GlassCrackCrunch1");
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < m_DragItemList.Count; i++)
        {
            // Dragging and collision are enabled only after the 0.5s move finishes, so items
            // cannot be grabbed mid-flight.
            m_DragItemList[i].GetComponent<UGUIDrag>().enabled = true;
            m_DragItemList[i].GetComponent<CollisionTriggerTool>().enabled = true;
        }
    }

    public void AddProgress(Vector3 pos)
    {
        m_RightChooseCount++;
        // Shows progress such as "3 / 5", read from a Text on m_Progress.
        m_Progress.GetComponent<Text>().text = m_RightChooseCount + " / " + CHIP_COUNT;

        ClassRoomPageManager.Instance.togetherParticle.transform.position = pos;
        ClassRoomPageManager.Instance.togetherParticle.Play();
        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "shiny");
    }

    public void ShowFlashTips()
    {
        // Only the first tip's parent is activated, so all flash tips are expected to share that
        // parent.
        m_FlashTips[0].parent.gameObject.SetActive(true);
        for (int i = 0; i < m_FlashTips.Length; i++)
        {
            m_FlashTips[i].GetComponent<Image>().DOFade(1, 0.2f);
        }
    }
    public void HideFlashTips()
    {
        for (int i = 0; i < m_FlashTips.Length; i++)
        {
            // Stops any fade-in still running, then fades each tip out after a 0.4s delay.
            m_FlashTips[i].GetComponent<Image>().DOKill();
            m_FlashTips[i].GetComponent<Image>().DOFade(0, 0.2f).SetDelay(0.4f);
        }
    }

    public void ClosePopup()
    {
        // DOTween.KillAll stops every tween in the scene, not only this popup's, before the
        // coroutines are stopped and the popup closes.
        DOTween.KillAll();
        StopAllCoroutines();
        Close();
    }

    #endregion
}
