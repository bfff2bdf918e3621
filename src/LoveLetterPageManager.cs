/*
 * Plays a sequence of page animations. Pages advance on click or after about 8 seconds without
 * input, and the object is deactivated after the last page. FlipPage disables the component, which
 * stops both auto-flip timing and click handling. WaitClickFinish enables it again 1.5s later. The
 * coroutine keeps running while the component is disabled, though it stops if the game object is
 * deactivated. OpenFirstPage must be called first to reset the page index and play the first
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoveLetterPageManager : MonoBehaviour
{
    public Animator m_Animator;
    public string[] m_PageAnimList;

    int m_CurrentPage;
    /// <summary>
    /// Seconds since the last flip. FlipPage resets it, so a click also restarts the auto-flip
    /// countdown.
    /// </summary>
    float m_AutoFlipTime;

    [HideInInspector]
    public bool m_PageIsFinish;

    public bool PageIsDisplayFinish()
    {
        return m_PageIsFinish;
    }

    void Start()
    {
    }

    // Update is called once per frame
    public void Update()
    {
        if (enabled)
        {
            // The timer accumulates up to just over 8 seconds; the next frame then flips the page
            // and resets it to zero.
            if (m_AutoFlipTime <= 8)
            {
                m_AutoFlipTime += Time.deltaTime;
            }
            else
            {
                FlipPage();
                m_AutoFlipTime = 0;
            }
        }
    }

    public void OpenFirstPage()
    {
        m_CurrentPage = 0;
        m_PageIsFinish = false;
        m_Animator.Play(m_PageAnimList[0]);
    }

    public void ClosePage()
    {
        gameObject.SetActive(false);
    }

    public void OnPointerClick()
    {
        if (!enabled)
        {
            return;
        }
        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "button_common");
        FlipPage();
    }

    public void FlipPage()
    {
        m_AutoFlipTime = 0;

        enabled = false;
        m_CurrentPage++;
        // For example, with three animations, the third flip sets m_CurrentPage to 3. The page is
        // marked finished and closed once, and later flips return here without playing anything.
        if (m_CurrentPage >= m_PageAnimList.Length)
        {
            if (!m_PageIsFinish)
            {
                m_PageIsFinish = true;
                ClosePage();
            }
            return;
        }
        m_Animator.Play(m_PageAnimList[m_CurrentPage]);
        StartCoroutine(WaitClickFinish());

    }

    public IEnumerator WaitClickFinish()
    {
        yield return new WaitForSeconds(1.5f);
        enabled = true;
    }
}
