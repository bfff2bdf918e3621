/*
 * Shows a popup where the player picks a cake style and then drags up to five items onto it.
 * SelectStyle collects the first child of each style root into m_CakeList, moves the chosen cake
 * onto the plate, gathers its Item1..Item5 and starts PlaySelectStyleAnim, which enables dragging
 * only at its end. A drag start shows the cake's flash tip. A hover locks the item and runs a
 * success animation that raises m_RightChooseCount. The fifth success closes the popup, sets
 * STEP_2 and checks level completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class SelectFruitPopup : BasePopUp
{

    public RectTransform m_CakePlate;
    public List<RectTransform> m_SelectStyleRoot;
    public List<Transform> m_DragStartSlot;
    public List<Transform> m_DragEndSlot;
    public List<UnityEngine.UI.Image> m_CakeImage;
    public RectTransform m_DragBar;
    [HideInInspector]
    public List<RectTransform> m_CakeList;
    [HideInInspector]
    public List<RectTransform> m_DragItemList;
    public Image m_Bg;
    /// <summary>
    /// Reset in Awake, raised once per placed item and compared with 5.
    /// </summary>
    protected int m_RightChooseCount;
    /// <summary>
    /// Stays -1 until SelectStyle runs; the flash tip methods index m_CakeList with it, so
    /// SelectStyle must come first.
    /// </summary>
    protected int m_CurrentChooseStyle = -1;

    void Awake()
    {
        m_RightChooseCount = 0;
        for (int i = 0; i < m_CakeImage.Count; i++)
        {
            // Every cake image gets the color currently selected in the game controller.
            m_CakeImage[i].color = MakeCakeGameController.Instance.GetCurrentSelectCakeColor();
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Registers the sound sets; the "start_drag_fruit" key is the one the drag-start handlers
        // play.
        GamePageManager.gamePageInstance.SetSounds(new string[] { "Level_MakeCake/perfect", "Level_MakeCake/great", "Level_MakeCake/lovely", "Level_MakeCake/amazing" }, 3,
            new string[] { "start_drag_fruit" });
        // The key must exist in the base class's loadedSprite dictionary.
        m_Bg.sprite = loadedSprite["Level_MakeCake/SelectFruitBg.png"];
    }
    //-----------------------------------
    // Terms: select style
    //-----------------------------------

    public void SelectStyle(int selectIndex)
    {
        Debug.Log("Selectfp ss");
        // The first child of each root is added in order, so m_CakeList index i matches
        // m_SelectStyleRoot index i.
        for (int i = 0; i < m_SelectStyleRoot.Count; i++)
        {
            Transform temp = m_SelectStyleRoot[i].GetChild(0);
            if (temp != null)
            {
                m_CakeList.Add(temp.GetComponent<RectTransform>());
            }
        }
        // The chosen cake is reparented onto the plate, so it stays visible when the style roots
        // are deactivated in PlaySelectStyleAnim.
        m_CakeList[selectIndex].SetParent(m_CakePlate.transform);

        m_DragItemList.Clear();
        m_CakePlate.gameObject.SetActive(true);

        // Missing ItemN children are skipped, so the list can hold fewer than five items.
        for (int i = 1; i <= 5; i++)
        {
            Transform temp = m_CakeList[selectIndex].transform.Find("Item" + i);
            if (temp != null)
            {
                m_DragItemList.Add(temp.GetComponent<RectTransform>());
            }
        }

        m_CurrentChooseStyle = selectIndex;
        StartCoroutine(PlaySelectStyleAnim(selectIndex));
    }

    public IEnumerator PlaySelectStyleAnim(int selectIndex)
    {
        for (int i = 0; i < m_SelectStyleRoot.Count; i++)
        {
            m_SelectStyleRoot[i].DOScale(new Vector3(0, 0, 0), 0.2f);
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < m_SelectStyleRoot.Count; i++)
        {
            m_SelectStyleRoot[i].gameObject.SetActive(false);
        }

        m_DragBar.gameObject.SetActive(true);
        m_DragBar.DOAnchorPos(new Vector2(0, -289.0f), 0.5f);
        // Cake scale, cake move and plate fade all last 0.5s; the yield waits on the plate fade.
        m_CakeList[selectIndex].DOScale(new Vector3(2, 2, 1), 0.5f);
        m_CakeList[selectIndex].DOAnchorPos(new Vector2(-7, 91), 0.5f);
        yield return m_CakePlate.GetComponent<Image>().DOColor(new Color(1, 1, 1, 1), 0.5f).WaitForCompletion();
        yield return new WaitForSeconds(0.5f);

        //DoMove
        for (int i = 0; i < m_DragItemList.Count; i++)
        {
            // Items spread evenly: x = -99 + i*49.5 gives -99, -49.5, 0, 49.5, 99 for i = 0..4,
            // all at y -164.
            m_DragItemList[i].DOAnchorPos(new Vector2(-99 + i * 49.5f, -164.0f), 0.8f);
        }
        AudioManager.Instance.PlaySoundEffect("Common/GlassCrackCrunch1");
        yield return new WaitForSeconds(0.8f);
        // Drag and collision scripts turn on only after the 0.8s move, so items cannot be grabbed
        // mid-flight.
        for (int i = 0; i < m_DragItemList.Count; i++)
        {
            m_DragItemList[i].GetComponent<UGUIDrag>().enabled = true;
            m_DragItemList[i].GetComponent<CollisionTriggerTool>().enabled = true;
        }
    }

    /// <summary>
    /// when user start drag the item
    /// </summary>
    public void OnDragFruitStart()
    {
        GamePageManager.gamePageInstance.PlayRandomSound("start_drag_fruit");
        ShowFlashTip();
    }
    /// <summary>
    /// when the item hover with target
    /// </summary>
    public void OnFruitHover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;

        StartCoroutine(PlayFruitSuccessAnim(tool));
    }

    public IEnumerator PlayFruitSuccessAnim(CollisionTriggerTool tool)
    {
        Transform col = tool.currentCollider.transform;
        // A 720° spin lasts 1.5s while the move to the collider lasts 0.4s, so the spin goes on
        // after the item lands.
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
        // The fifth success ends the stage.
        if (m_RightChooseCount >= 5)
        {
            Close();
            StartCoroutine(MakeCakeGameController.Instance.PlayCakeInfoEffect(1, m_CurrentChooseStyle));
            if (!MakeCakePageManager.Instance.STEP_2)
            {
                MakeCakePageManager.Instance.STEP_2 = true;
            }
            MakeCakePageManager.Instance.quanpingParticle.Play();
            MakeCakePageManager.Instance.CheckLevelComplete(true);
            AudioManager.Instance.PlaySoundEffect("UI/magic");
            AudioManager.Instance.PlaySoundEffect("Level_MakeCake/delicious");
            BlockLayer.Remove();
        }
    }

    public void ShowFlashTip()
    {
        Transform tipTrans = m_CakeList[m_CurrentChooseStyle].Find("FlashTip");
        tipTrans.gameObject.SetActive(true);
        // Kills pending fades first, so a delayed fade-out from HideFlashTip cannot hide a tip
        // that was just shown.
        tipTrans.GetComponent<Image>().DOKill();
        tipTrans.GetComponent<Image>().DOFade(1, 0.2f);
    }

    public void HideFlashTip()
    {
        Transform tipTrans = m_CakeList[m_CurrentChooseStyle].Find("FlashTip");
        tipTrans.GetComponent<Image>().DOKill();
        tipTrans.GetComponent<Image>().DOFade(0, 0.2f).SetDelay(0.4f);
    }

    public void ClosePopup()
    {
        // DOTween.KillAll stops every tween in the scene, not only this popup's.
        DOTween.KillAll();
        StopAllCoroutines();
        Close();
    }

    protected override void OnUnlockContents()
    {
        base.OnUnlockContents();
        // Unlocks the ToolIconButton on each style root that has one.
        for (int i = 0; i < m_SelectStyleRoot.Count; ++i)
        {
            ToolIconButton iconbtn = m_SelectStyleRoot[i].GetComponent<ToolIconButton>();
            if (iconbtn != null)
            {
                iconbtn.Unlock(false);
            }
        }
    }
}

/// <summary>
/// Serializable, so Unity can show and save its fields in the inspector.
/// </summary>
[System.Serializable]
public class Chip
{
    public string m_ImageName;
    public Image m_Chilp;
}
