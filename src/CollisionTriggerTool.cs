/*
 * Reports which target collider a dragged UGUIDrag tool's trigger point is over. OnBeginDrag fires
 * onStartDrag and shows the dragging tip only when the drag may begin. Update then tests the
 * targets on each dragged frame. Listeners read currentCollider from the tool passed to them and
 * call HideDraggingTip themselves, because nothing here hides the tip.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CollisionTriggerTool : MonoBehaviour, IBeginDragHandler
{
    public UGUIDrag drager;
    public List<Collider2D> targetColliders = new List<Collider2D>();
    public GameObject draggingTip;                                              // Shown while the tool is dragged
    [HideInInspector]
    public Collider2D currentCollider;                                          // The target collider hit last

    public UnityEvent<CollisionTriggerTool> onStartDrag = new UnityEvent<CollisionTriggerTool>();
    public UnityEvent<CollisionTriggerTool> onHover = new UnityEvent<CollisionTriggerTool>();

    void Awake()
    {
        if (drager == null)
        {
            drager = GetComponent<UGUIDrag>();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!enabled || drager == null || !drager.CanBeginDrag)
        {
            return;
        }
        onStartDrag.Invoke(this);
        if (draggingTip)
        {
            draggingTip.SetActive(true);
        }
    }

    // Each frame of the drag whose trigger point lies on a live target, that target becomes currentCollider and onHover is invoked.
    void Update()
    {
        if (drager == null || !drager.isDragging || targetColliders == null)
        {
            return;
        }
        if (drager.dragTarget == null || !drager.dragTarget.gameObject.activeInHierarchy)
        {
            return;
        }
        Vector3 point = drager.TriggerPosition;
        // The first match in list order wins. onHover fires again on every frame the point stays
        // over it, and currentCollider keeps the last hit after the point leaves.
        for (int i = 0; i < targetColliders.Count; i++)
        {
            Collider2D col = targetColliders[i];
            // Destroyed entries fail the bool test and are skipped.
            if (col && col.enabled && col.gameObject.activeInHierarchy && col.OverlapPoint(point))
            {
                currentCollider = col;
                onHover.Invoke(this);
                return;
            }
        }
    }

    public void SetDragEnable(bool enable)
    {
        if (drager != null)
        {
            drager.canDrag = enable;
        }
    }

    public void HideDraggingTip()
    {
        if (draggingTip)
        {
            draggingTip.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces all targets with target's own Collider2D. A null target, or one without a collider,
    /// leaves the list empty, so nothing can be hovered.
    /// </summary>
    public void SetCollider(Transform target)
    {
        if (targetColliders == null)
        {
            targetColliders = new List<Collider2D>();
        }
        targetColliders.Clear();
        Collider2D col = target != null ? target.GetComponent<Collider2D>() : null;
        if (col != null)
        {
            targetColliders.Add(col);
        }
    }
}
