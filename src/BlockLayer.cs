/*
 * Layers stack: Show instantiates a Resources prefab, and Remove destroys the newest one still
 * alive after an optional delay.
 */
using UnityEngine;
using System.Collections.Generic;

// Input blockers put over the page while something plays.
public static class BlockLayer
{
    static List<GameObject> s_Layers = new List<GameObject>();

    public static void Show(string prefabName)
    {
        s_Layers.Add(Object.Instantiate(Resources.Load<GameObject>(prefabName)));
    }

    public static void Remove(float delay = 0f)
    {
        // Drops layers already destroyed, so Remove never picks a dead one.
        s_Layers.RemoveAll(layer => layer == null);
        if (s_Layers.Count > 0)
        {
            Object.Destroy(s_Layers[s_Layers.Count - 1], delay);
            s_Layers.RemoveAt(s_Layers.Count - 1);
        }
    }
}
