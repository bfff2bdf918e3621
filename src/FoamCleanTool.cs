using UnityEngine;
using UnityEngine.Events;

public class FoamCleanTool : MonoBehaviour
{
    public UGUIDrag drager;
    public Transform foamRoot;                                                  // Holds the foam to clean
    public float radius = 0.5f;                                                 // Foam this near the trigger point goes
    public UnityEvent<FoamCleanTool> onComplete = new UnityEvent<FoamCleanTool>();

    void Awake()
    {
        if (drager == null)
        {
            drager = GetComponent<UGUIDrag>();
        }
    }

    // While the tool is dragged, it removes the foam near its trigger point; removing the last one completes it.
    void Update()
    {
        if (drager == null || !drager.isDragging || foamRoot == null)
        {
            return;
        }
        Vector2 point = drager.TriggerPosition;
        int removed = 0;
        int left = 0;
        foreach (Transform foam in foamRoot)
        {
            if (!foam.gameObject.activeSelf)
            {
                continue;
            }
            if (Vector2.Distance(point, foam.position) <= radius)
            {
                foam.gameObject.SetActive(false);
                Destroy(foam.gameObject);
                removed++;
            }
            else
            {
                left++;
            }
        }
        if (removed > 0 && left == 0)
        {
            onComplete.Invoke(this);
        }
    }
}
