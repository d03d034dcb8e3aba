// Stand-in for NGUI's inventory example: InvEquipment (the items an object has equipped).
using System.Collections.Generic;
using UnityEngine;

public class InvEquipment : MonoBehaviour
{
    public List<InvGameItem> equippedItems = new List<InvGameItem>();

    /// <summary>Equips the item in place of one of the same kind; returns the item it replaced, or null.</summary>
    public InvGameItem Equip(InvGameItem item)
    {
        if (item == null) return null;
        int index = equippedItems.FindIndex(e => e.baseItem == item.baseItem);
        if (index < 0)
        {
            equippedItems.Add(item);
            return null;
        }
        var previous = equippedItems[index];
        equippedItems[index] = item;
        return previous;
    }
}
