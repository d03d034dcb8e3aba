using UnityEngine;

/// <summary>
/// Example script showing how you can add an item to the equipment list.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
    public InvEquipment equipment;

    void OnClick()
    {
        // With no target or an empty first database, a click does nothing.
        if (equipment == null) return;
        // Picks items only from the first database.
        var list = InvDatabase.list[0].items;
        if (list.Count == 0) return;

        // Quality is drawn from 0 to 11, since the upper bound is excluded.
        int maxQuality = 12;

        // Randomly pick an index
        int index = Random.Range(0, list.Count);

        // Get the random item based on the index
        InvBaseItem baseItem = list[index];

        // Create a new item
        InvGameItem item = new InvGameItem(index, baseItem);

        // Randomize the quality and item level
        item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
        item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);

        // Equip the new item
        equipment.Equip(item);
    }
}
