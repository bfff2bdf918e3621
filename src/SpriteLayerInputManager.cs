using UnityEngine;

public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pressObject;                                          // The object that was pressed
        public GameObject pointerOnObject;                                      // The object under the pointer now
        public Vector3 position;                                                // The pointer, in the world
    }

    GameObject m_PressObject;

    // A press on a sprite's collider sends OnDown up from its object; the release sends OnUp, and OnClick if still on it.
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            TouchEvent evt = CreateEvent();
            m_PressObject = evt.pointerOnObject;
            if (m_PressObject != null)
            {
                evt.pressObject = m_PressObject;
                m_PressObject.SendMessageUpwards("OnDown", evt);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            GameObject pressObject = m_PressObject;
            m_PressObject = null;
            if (pressObject != null)
            {
                TouchEvent evt = CreateEvent();
                evt.pressObject = pressObject;
                pressObject.SendMessageUpwards("OnUp", evt);
                if (pressObject != null && evt.pointerOnObject == pressObject)
                {
                    pressObject.SendMessageUpwards("OnClick", evt);
                }
            }
        }
    }

    TouchEvent CreateEvent()
    {
        TouchEvent evt = new TouchEvent();
        evt.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D col = Physics2D.OverlapPoint(evt.position);
        evt.pointerOnObject = col != null ? col.gameObject : null;
        return evt;
    }
}
