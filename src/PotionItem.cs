/*
 * Potion inventory item made only through Internal_CreatePotion; rarity and stats come from
 * PotionData, which is null when Data is another type.
 */
using UnityEngine;

public class PotionItem : InventoryItem { 
	private PotionItem(InventoryItemData data) : base(data) { }

	public PotionItemData PotionData { get { return Data as PotionItemData; } }

	public override ItemsDB.Rarity Rarity { get { return PotionData.Rarity; } }

	public override string StatsString { get { return PotionData.StatsString; } }

	public static PotionItem Internal_CreatePotion(InventoryItemData data) { 
		return new PotionItem (data);
	}
}
