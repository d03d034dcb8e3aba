/*
 * Resource inventory item made only through Internal_CreateItem; rarity comes from ResourceData,
 * whose cast throws when Data is another type.
 */
using UnityEngine;

public class ResourceItem : InventoryItem { 
	private ResourceItem(InventoryItemData data) : base(data) { }

	public ResourceItemData ResourceData { get { return (ResourceItemData)Data; } }

	public static ResourceItem Internal_CreateItem(InventoryItemData data) { 
		return new ResourceItem (data);
	}

	public override ItemsDB.Rarity Rarity { 
		get { return ResourceData.Rarity; }
	}
}
