/*
 * Shrinks the object to pressScale times its normal scale while a pointer is down on it and tweens
 * it back on release, each change a DOTween scale tween of duration seconds. m_IsPressed pairs
 * every down with one up, so repeated downs are ignored until the release. The normal scale is
 * read only when no tween is running: a press during the release tween, say at 0.95 of a normal 1,
 * still aims for 0.9, not 0.855.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UITouchScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float pressScale = 0.9f;                                             // The scale while pressed, times the normal one
    public float duration = 0.1f;

    Vector3 m_NormalScale;
    bool m_IsPressed;
    Tween m_Tween;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!enabled || m_IsPressed)
        {
            return;
        }
        if (m_Tween == null)
        {
            m_NormalScale = transform.localScale;
        }
        m_IsPressed = true;
        PlayScale(m_NormalScale * pressScale);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!m_IsPressed)
        {
            return;
        }
        m_IsPressed = false;
        PlayScale(m_NormalScale);
    }

    // Turned off while pressed, the button is put back at its normal scale at once.
    void OnDisable()
    {
        if (m_IsPressed)
        {
            m_IsPressed = false;
            KillTween();
            transform.localScale = m_NormalScale;
        }
    }

    void PlayScale(Vector3 scale)
    {
        KillTween();
        // Clearing m_Tween on completion lets the next press read the normal scale afresh.
        m_Tween = transform.DOScale(scale, duration).OnComplete(() => m_Tween = null);
    }

    void KillTween()
    {
        if (m_Tween != null)
        {
            m_Tween.Kill();
            m_Tween = null;
        }
    }
}
