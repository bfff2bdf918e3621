using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Drags dragTarget so that triggerPos sits under the pointer, then tweens it back to where it
/// started.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public const float DEFAULT_BACK_TIME = 0.3f;

    public RectTransform dragTarget;            // The object that follows the finger
    public Transform triggerPos;                // The point inside dragTarget that hits the targets
    [SerializeField]
    bool m_CanDrag = true;

    public event Action<UGUIDrag> OnTweenOverAction;

    Vector3 m_OriginLocalPosition;
    Quaternion m_OriginLocalRotation;
    Vector3 m_OriginLocalScale;
    bool m_IsDragging;
    Tween m_BackMoveTween;
    Tween m_BackRotateTween;

    public bool isDragging
    {
        get { return m_IsDragging; }
    }

    // Turning it off also ends the drag under way: the finger has to press again.
    public bool canDrag
    {
        get { return m_CanDrag; }
        set
        {
            m_CanDrag = value;
            if (!value)
            {
                m_IsDragging = false;
            }
        }
    }

    // From the trigger point to the target's origin: place the target at (point + offset) to put its trigger on the point.
    public Vector3 originToTriggerOffset
    {
        get
        {
            if (dragTarget == null || triggerPos == null)
            {
                return Vector3.zero;
            }
            // Taken anew each frame; it changes only when the target turns or scales. Target at
            // (0,0), trigger at (1,-2): offset (-1,2), so a pointer at (5,5) puts the target at
            // (4,7).
            return dragTarget.position - triggerPos.position;
        }
    }

    // Where the trigger point is now, in the world.
    internal Vector3 TriggerPosition
    {
        // Falls back to the target's own position; dragTarget must not be null here.
        get { return triggerPos != null ? triggerPos.position : dragTarget.position; }
    }

    // Whether a press on this object may start a drag now.
    internal bool CanBeginDrag
    {
        get
        {
            if (!isActiveAndEnabled || !m_CanDrag || dragTarget == null)
            {
                return false;
            }
            BaseTool tool = GetComponent<BaseTool>();
            // A locked tool cannot start a drag but does not end one already under way.
            return tool == null || !tool.isLocked;
        }
    }

    void Awake()
    {
        if (dragTarget == null)
        {
            dragTarget = transform as RectTransform;
        }
        if (dragTarget != null)
        {
            RecordOrigin();
        }
    }

    void Start()
    {
        // A tool that was laid out after Awake (a popup's items move to their slots first) goes back to where it starts.
        if (dragTarget != null && !m_IsDragging && !IsTweeningBack())
        {
            RecordOrigin();
        }
    }

    void OnDisable()
    {
        // A drag cut off here ends without going back; the target stays where it was.
        m_IsDragging = false;
    }

    void RecordOrigin()
    {
        m_OriginLocalPosition = dragTarget.localPosition;
        m_OriginLocalRotation = dragTarget.localRotation;
        m_OriginLocalScale = dragTarget.localScale;
    }

    bool IsTweeningBack()
    {
        return m_BackMoveTween != null;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!CanBeginDrag)
        {
            return;
        }
        // Stops a return still running, or it would pull the target away from the pointer.
        KillBackTween();
        m_IsDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_IsDragging || dragTarget == null)
        {
            return;
        }
        Vector3 pointer = Camera.main.ScreenToWorldPoint(eventData.position);
        Vector3 pos = pointer + originToTriggerOffset;
        // eventData.position carries no depth, so the world point sits at the camera's z; the
        // target keeps its own depth instead.
        pos.z = dragTarget.position.z;
        dragTarget.position = pos;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_IsDragging)
        {
            return;
        }
        m_IsDragging = false;
        if (enabled && m_CanDrag)
        {
            BackPosition();
        }
    }

    // time: seconds of the way back; a negative time takes DEFAULT_BACK_TIME, 0 puts it back at once.
    public void BackPosition(float time = -1)
    {
        if (dragTarget == null)
        {
            return;
        }
        KillBackTween();
        if (time < 0)
        {
            time = DEFAULT_BACK_TIME;
        }
        // Neither path restores the scale; SetDefaultScale does that. At 0 the event is raised
        // before this returns.
        if (time == 0)
        {
            dragTarget.localPosition = m_OriginLocalPosition;
            dragTarget.localRotation = m_OriginLocalRotation;
            RaiseTweenOver();
            return;
        }
        // Runs as long as the move, so the move's end stands for both.
        m_BackRotateTween = dragTarget.DOLocalRotate(m_OriginLocalRotation.eulerAngles, time);
        Tween moveTween = null;
        moveTween = dragTarget.DOLocalMove(m_OriginLocalPosition, time).OnComplete(() =>
        {
            // Only the current return clears the fields, so a late end of a replaced tween can't
            // drop a newer one; the event is raised either way.
            if (m_BackMoveTween == moveTween)
            {
                m_BackMoveTween = null;
                m_BackRotateTween = null;
            }
            RaiseTweenOver();
        });
        m_BackMoveTween = moveTween;
    }

    public void SetDefaultScale()
    {
        if (dragTarget != null)
        {
            dragTarget.localScale = m_OriginLocalScale;
        }
    }

    void KillBackTween()
    {
        if (m_BackMoveTween != null)
        {
            m_BackMoveTween.Kill();
            m_BackMoveTween = null;
        }
        if (m_BackRotateTween != null)
        {
            m_BackRotateTween.Kill();
            m_BackRotateTween = null;
        }
    }

    void RaiseTweenOver()
    {
        if (OnTweenOverAction != null)
        {
            OnTweenOverAction(this);
        }
    }
}
