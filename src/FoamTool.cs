using UnityEngine;
using UnityEngine.Events;

public class FoamTool : MonoBehaviour
{
    public UGUIDrag drager;
    public Collider2D area;                                                     // Where the foam goes
    public Transform foamPrefab;
    public Transform foamRoot;                                                  // Holds the foam that is made
    public float spacing = 0.3f;                                                // World units of movement between two foams
    public int completeCount = 8;
    public UnityEvent<FoamTool> onComplete = new UnityEvent<FoamTool>();

    bool m_IsComplete;
    bool m_HasLastPoint;
    Vector3 m_LastPoint;
    float m_Travel;

    // The foam there now: the active objects under foamRoot.
    int foamCount
    {
        get
        {
            int count = 0;
            if (foamRoot != null)
            {
                foreach (Transform child in foamRoot)
                {
                    if (child.gameObject.activeSelf)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }

    void Awake()
    {
        if (drager == null)
        {
            drager = GetComponent<UGUIDrag>();
        }
    }

    void OnDisable()
    {
        m_HasLastPoint = false;
    }

    // While the tool is dragged over the area, a foam is left every spacing units that the trigger point moves.
    void Update()
    {
        if (m_IsComplete || drager == null || !drager.isDragging || foamPrefab == null || foamRoot == null)
        {
            m_HasLastPoint = false;
            return;
        }
        Vector3 point = drager.TriggerPosition;
        if (area != null && !(area.enabled && area.gameObject.activeInHierarchy && area.OverlapPoint(point)))
        {
            m_HasLastPoint = false;
            return;
        }
        if (m_HasLastPoint)
        {
            m_Travel += Vector2.Distance(m_LastPoint, point);
        }
        m_LastPoint = point;
        m_HasLastPoint = true;
        if (m_Travel < spacing)
        {
            return;
        }
        m_Travel = 0f;
        AddFoam(point);
        if (foamCount >= completeCount)
        {
            m_IsComplete = true;
            onComplete.Invoke(this);
        }
    }

    void AddFoam(Vector3 point)
    {
        Transform foam = Instantiate(foamPrefab);
        foam.SetParent(foamRoot);
        foam.localScale = foamPrefab.localScale;
        foam.position = new Vector3(point.x, point.y, foamRoot.position.z);
        foam.gameObject.SetActive(true);
    }

    // Takes the foam away and lets the tool make foam again.
    public void ResetStatus()
    {
        if (foamRoot != null)
        {
            foreach (Transform child in foamRoot)
            {
                if (child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(false);
                    Destroy(child.gameObject);
                }
            }
        }
        m_IsComplete = false;
        m_HasLastPoint = false;
        m_Travel = 0f;
    }
}
