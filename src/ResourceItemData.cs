/*
 * A resource definition that adds a rarity and presets the Resources flag.
 */
using System;
using UnityEngine;

public class ResourceItemData : InventoryItemData
{
	public ItemsDB.Rarity Rarity;
	
	public ResourceItemData()
	{
		ItemType = InventoryItem.Type.Resources;
	}
}
