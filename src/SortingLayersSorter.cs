/*
 * Gives each renderer under this object, itself included, consecutive sorting orders starting at
 * startOrder.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortingLayersSorter : MonoBehaviour
{
    public int StartSortingLayerOrder;
    public bool SortByZ;

    public void SortChilds(int startOrder)
    {
        var renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
        if (SortByZ)
        {
            // Sorts by falling z. E.g. z values 3, 1, 2 with startOrder 5 get orders 5, 7, 6;
            // equal z values keep no fixed order.
            renderers.Sort((r1, r2) => r2.transform.position.z.CompareTo(r1.transform.position.z));
        }
        foreach (var r in renderers)
        {
            r.sortingOrder = startOrder++;
        }
    }
}
