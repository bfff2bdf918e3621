/*
 * Animates a cake-making screen's tool bars and corner buttons with DOTween tweens, each slide
 * paired with a rope-swing or wand sound. Awake stores the static Instance, finds the second bar's
 * scroll content and hides both bars. ShowUI slides in the first bar, its items and the top
 * buttons. ShowSecondBar moves one panel from m_BarContentList into the second bar and swaps the
 * bars, and HideSecondBar swaps them back. ShowSecondBar, HideSecondBar and ShowUI each call
 * BlockLayer.Show and later call BlockLayer.Remove once their last key tween ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class MakeCakeUIController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static MakeCakeUIController Instance;
    public RectTransform m_BtnHome;
    public RectTransform m_BtnStore;
    public RectTransform m_BtnMoregame;
    public RectTransform m_BtnProgress;
    public RectTransform m_FirstBar;
    public RectTransform m_SecondBar;
    /// <summary>
    /// Found by path in Awake; ShowSecondBar reparents the chosen panel under it and sizes it to
    /// fit that panel.
    /// </summary>
    private RectTransform m_SecondContent;
    public RectTransform m_BtnLevelComplete;
    public List<RectTransform> m_BarContentList;

    void Awake()
    {
        Instance = this;
        // The `as` cast gives null if this path is not in the second bar's hierarchy.
        m_SecondContent = m_SecondBar.Find("ScrollBar/Viewport/Content") as RectTransform;

        m_FirstBar.gameObject.SetActive(false);
        m_SecondBar.gameObject.SetActive(false);
    }

    public void Init()
    {

    }

    /// <summary>
    /// hide the hand tip
    /// </summary>
    public void HideHandTip()
    {

    }
    /// <summary>
    /// show hand tip
    /// </summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float duration)
    {

    }
    public IEnumerator ShowUI()
    {
        BlockLayer.Show("BlockLayer2");
        m_FirstBar.gameObject.SetActive(true);
        // Children 1 to 6 are shifted left by 200 and child 0 is left alone, so at most six items
        // take part.
        for (int i = 1; i < m_FirstBar.childCount && i < 7; ++i)
        {
            RectTransform child = m_FirstBar.GetChild(i) as RectTransform;
            Vector2 pos = child.anchoredPosition;
            pos.x -= 200;
            child.anchoredPosition = pos;
        }
        yield return new WaitForSeconds(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        // Waits for the bar to land before its items slide back out.
        yield return m_FirstBar.DOAnchorPosX(85, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05f);
        // pos.x is already shifted here, so +200 returns each item to its start, e.g. 50 → -150 →
        // 50, staggered by 0.1s.
        for (int i = 1; i < m_FirstBar.childCount && i < 7; ++i)
        {
            RectTransform child = m_FirstBar.GetChild(i) as RectTransform;
            Vector2 pos = child.anchoredPosition;
            child.DOAnchorPosX(pos.x + 200, 0.25f).SetEase(Ease.OutBack);
            AudioManager.Instance.PlaySoundEffect("UI/button_common");
            yield return new WaitForSeconds(0.1f);
        }

        // Removed before the top buttons animate, so their tweens run while the layer is gone.
        BlockLayer.Remove();

        yield return new WaitForSeconds(0.25f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        m_BtnStore.DOAnchorPosY(-55, 0.2f).SetEase(Ease.OutBack);
        m_BtnHome.DOAnchorPosY(-55, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
        m_BtnMoregame.DOAnchorPosY(-155, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        // The third sound argument equals the delay of the tween it goes with (0.2 and 0.5).
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        m_BtnProgress.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.5f);
    }

    public void HideFirstBar()
    {
        // Kills running bar tweens so an earlier slide-in cannot fight this slide-out.
        m_FirstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        m_FirstBar.DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack);
    }
    public void ShowSecondBar(int barIndex)
    {
        // Returns before BlockLayer.Show, so a bad index leaves no layer waiting for a Remove.
        if (m_BarContentList == null ||
            barIndex < 0 || barIndex >= m_BarContentList.Count)

            return;

        RectTransform content = m_BarContentList[barIndex];

        BlockLayer.Show("BlockLayer2");
        ClearSecondBarContent();

        m_FirstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        // The first bar leaves between 0.4s and 0.8s and is deactivated when its tween completes.
        m_FirstBar.DOAnchorPosX(-90, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            m_FirstBar.gameObject.SetActive(false);
        });

        m_SecondBar.gameObject.SetActive(true);
        content.gameObject.SetActive(true);
        content.SetParent(m_SecondContent);
        content.localScale = Vector3.one;
        // The panel starts half its height up, e.g. 600 tall starts at y=300, and drops to 0 at
        // 1.4s, once the second bar has arrived.
        content.anchoredPosition = new Vector2(0, content.sizeDelta.y * .5f);

        // Sizing the scroll content to the panel height, then zeroing its position, fits the
        // scroll range to this panel and resets it.
        m_SecondContent.sizeDelta = new Vector2(
            m_SecondContent.sizeDelta.x, content.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;

        m_SecondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1);
        // The bar arrives between 1.0s and 1.4s, and BlockLayer.Remove runs then.
        m_SecondBar.DOAnchorPosX(85, 0.4f).SetDelay(1f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove();
        });
        content.DOKill();
        content.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    public void HideSecondBar()
    {
        BlockLayer.Show("BlockLayer2");

        m_SecondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        // Reverse of ShowSecondBar: the second bar leaves from 0.4s to 0.8s and the first returns
        // from 0.9s to 1.3s, then the layer is removed.
        m_SecondBar.DOAnchorPosX(-120, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            m_SecondBar.gameObject.SetActive(false);
        });

        // Reactivated first because ShowSecondBar deactivated it when its exit ended.
        m_FirstBar.gameObject.SetActive(true);
        m_FirstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        m_FirstBar.DOAnchorPosX(85, 0.4f).SetDelay(0.90f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            BlockLayer.Remove();
        });
    }

    public void ShowLevelCompleteBtn()
    {
        // The progress button moves to +88 while the level-complete button takes its old -88 slot,
        // and the button's touch scaling is turned off.
        m_BtnProgress.DOAnchorPosX(88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        m_BtnProgress.transform.GetComponent<UITouchScale>().enabled = false;

        m_BtnLevelComplete.DOAnchorPosX(-88, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
    }

    public void HideLevelCompleteBtn()
    {
        // The Animator is disabled before the slide so it does not drive the button during the
        // tween.
        m_BtnLevelComplete.GetComponent<Animator>().enabled = false;
        m_BtnLevelComplete.DOAnchorPosX(120, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        AudioManager.Instance.PlaySoundEffect("UI/MagicWand");
    }

    void ClearSecondBarContent()
    {

    }

    public void ShowProgressPopup(Transform btn)
    {
        BasePopUp.Show<CheckListPopup>("MakeCakeChecklistPopup", btn);
    }
    /// <summary>
    /// index is 1-based: index 2 shows only Juice2, and 0 or an index above the child count hides
    /// them all; children must be named Juice1..JuiceN.
    /// </summary>
    public void ChangTool1Juice(int index)
    {
        Transform slot = m_FirstBar.Find("Tool1/Result/Juices");
        for (int i = 0; i < slot.childCount; ++i)
        {
            if (i == index - 1)
            {
                m_FirstBar.Find("Tool1/Result/Juices/Juice" + (i + 1)).gameObject.SetActive(true);
            }
            else
            {
                m_FirstBar.Find("Tool1/Result/Juices/Juice" + (i + 1)).gameObject.SetActive(false);
            }
        }
    }

    public void ShowProgressChangeAnim()
    {
        DOTween.Kill(m_BtnProgress);
        // Spins one full turn and then resets to identity, so the next spin again starts from
        // zero.
        m_BtnProgress.DOLocalRotate(new Vector3(0, 0, 360), 1f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(() =>
        {
            m_BtnProgress.localRotation = Quaternion.identity;
        });
    }

    public void UnlockToolsAndDecoras()
    {
        foreach (RectTransform icons in m_BarContentList)
        {
            UnlockToolIcons(icons);
        }
    }

    void UnlockToolIcons(Transform icons)
    {
        // Unity's bool check skips missing or destroyed entries.
        if (!icons)
            return;

        // true includes inactive children, so icons in hidden panels are unlocked too.
        ToolIconButton[] iconBtns = icons.GetComponentsInChildren<ToolIconButton>(true);
        foreach (ToolIconButton iconbtn in iconBtns)
        {
            iconbtn.Unlock(false);
        }
    }

    public void UnlockLevels()
    {
        BaseTool[] levelItems = m_FirstBar.GetComponentsInChildren<BaseTool>(true);
        foreach (BaseTool tool in levelItems)
        {
            // Only tools whose shop type is Full_Level are unlocked.
            if (tool.iapShopType == IapPopUp.IapShopType.Full_Level)
            {
                tool.Unlock();
            }
        }
    }

}
