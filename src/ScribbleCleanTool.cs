/*
 * Wipes a painter's scribble with a dragged tool. On each dragged frame it sets the painter to
 * erase at the trigger point, and onComplete fires once when the erased ratio reaches
 * completeRatio. The stroke ends when the drag stops or the tool is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScribbleCleanTool : MonoBehaviour
{
    public UGUIDrag drager;
    public RenderTexturePainter painter;                                        // The scribble that is wiped off
    [Range(0f, 1f)]
    public float completeRatio = 0.9f;                                          // Share of the scribble to wipe off
    public UnityEvent<ScribbleCleanTool> onComplete = new UnityEvent<ScribbleCleanTool>();

    bool m_IsErasing;
    bool m_IsComplete;

    void Awake()
    {
        if (drager == null)
        {
            drager = GetComponent<UGUIDrag>();
        }
    }

    void OnDisable()
    {
        EndErase();
    }

    // While the tool is dragged, it erases the painter under its trigger point.
    void Update()
    {
        if (drager == null || !drager.isDragging || !painter)
        {
            EndErase();
            return;
        }
        painter.paintType = RenderTexturePainter.PaintType.Erase;
        // TriggerPosition is a world point; Camera.main turns it into the screen pixels that
        // Drawing takes.
        painter.Drawing(Camera.main.WorldToScreenPoint(drager.TriggerPosition));
        m_IsErasing = true;
        if (!m_IsComplete && painter.ErasedRatio >= completeRatio)
        {
            m_IsComplete = true;
            onComplete.Invoke(this);
        }
    }

    void EndErase()
    {
        if (m_IsErasing)
        {
            m_IsErasing = false;
            if (painter)
            {
                painter.EndDraw();
            }
        }
    }
}
