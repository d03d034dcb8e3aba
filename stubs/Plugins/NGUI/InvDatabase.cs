// Stand-in for NGUI's inventory example: InvDatabase (the item kinds of a scene, looked up by id).
using System.Collections.Generic;
using UnityEngine;

public class InvDatabase : MonoBehaviour
{
    public List<InvBaseItem> items = new List<InvBaseItem>();

    /// <summary>The databases on active objects of the scene.</summary>
    public static InvDatabase[] list
    {
        get { return FindObjectsOfType<InvDatabase>(); }
    }

    /// <summary>The item kind with that id in any database, or null.</summary>
    public static InvBaseItem FindByID(int id)
    {
        foreach (var db in list)
            foreach (var item in db.items)
                if (item != null && item.id == id) return item;
        return null;
    }
}
