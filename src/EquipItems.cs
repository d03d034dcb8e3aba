using UnityEngine;

/// <summary>
/// Example script showing how you can add an item to the equipment list.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
    /// <summary>
    /// The array of item IDs to add to the equipment.
    /// </summary>

    public int[] itemIDs;


    /// <summary>
    /// Create inventory items and equip them.
    /// </summary>

    void Start()
    {
        // With no IDs, the script only removes itself.
        if (itemIDs != null && itemIDs.Length > 0)
        {
            InvEquipment eq = GetComponent<InvEquipment>();
            if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

            // Quality is drawn from 0 to 11, since the int overload of Random.Range excludes the
            // upper bound.
            int maxQuality = 12;

            for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
            {
                int id = itemIDs[i];
                InvBaseItem bi = InvDatabase.FindByID(id);

                // Unknown IDs are logged and skipped, and the remaining items are still equipped.
                if (bi != null)
                {
                    InvGameItem item = new InvGameItem(id, bi);
                    item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
                    item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
                    eq.Equip(item);
                }
                else Debug.LogWarning("Can't resolve the item ID of " + id);
            }
        }

        // Immediately remove this script
        Destroy(this);
    }
}
