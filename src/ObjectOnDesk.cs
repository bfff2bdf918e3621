/*
 * Handles an item that is dragged onto the desk. SetState records the item's state and, for
 * STATE_PLACED, starts PlayPlaceAnim. That coroutine swaps the drag image for the placed image and
 * tweens the item onto m_PlaceSlot at full scale. After 0.1s it plays the page manager's
 * togetherParticle and a sound at the slot, then moves every child sprite to the Default sorting
 * layer.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ObjectOnDesk : MonoBehaviour
{
    public const int STATE_WAIT_DRAG = 0;
    public const int STATE_PLACED = 1;

    public Transform m_PlaceSlot;

    [HideInInspector]
    public Transform m_Root;
    [HideInInspector]
    public int m_State;
    void Awake()
    {
        m_Root = transform;
        m_State = STATE_WAIT_DRAG;
    }

    public void SetState(int state)
    {
        switch (state)
        {
            case STATE_WAIT_DRAG:
                break;
            case STATE_PLACED:
                // The coroutine runs up to its first yield before m_State is assigned, so the
                // image swap and tweens have already started when the state changes.
                StartCoroutine(PlayPlaceAnim());
                break;
        }
        m_State = state;
    }
    public IEnumerator PlayPlaceAnim()
    {
        // Expects children named Image_Drag and Image directly under the root; the drag version is
        // hidden and the placed version shown.
        m_Root.Find("Image_Drag").gameObject.SetActive(false);
        m_Root.Find("Image").gameObject.SetActive(true);
        m_Root.DOMove(m_PlaceSlot.position, 0.3f);
        m_Root.DOScale(Vector3.one, 0.3f);
        yield return new WaitForSeconds(0.1f);
        ClassRoomPageManager.Instance.togetherParticle.transform.position = m_PlaceSlot.position;
        ClassRoomPageManager.Instance.togetherParticle.Play();
        AudioManager.Instance.PlaySoundEffect(AudioManager.UI_EFFECT_PATH + "shiny");

        // Changing the sorting layer after placement puts every child sprite in the Default layer,
        // including inactive ones.
        var renderers = m_Root.GetComponentsInChildren<SpriteRenderer>();
        if (renderers != null)
        {
            foreach (SpriteRenderer item in renderers)
            {
                item.sortingLayerName = "Default";
            }
        }
    }
}
