/*
 * Describes a chest item: how many items it drops, from min to max, and a list of possible drops,
 * each with a chance and a value range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChestItemData : InventoryItemData
{
	public struct ItemDropRate
	{
		public string		DropItemId;
		public float 		Chance;
		public float		MinValue; // for example: amount of dropping coins
		public float		MaxValue;
	}
	
	public int 						MinItems;
	public int 						MaxItems;
	
	public List<ItemDropRate> 		PossibleItems = null;
	
	public ChestItemData()
	{
		ItemType = InventoryItem.Type.Chest;
	}
}
