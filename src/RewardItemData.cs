/*
 * A reward definition naming another item id, with a minimum and maximum count.
 */
using System;
using UnityEngine;

public class RewardItemData : InventoryItemData
{
	public string RewardItemId;
	public int MinCount;
	public int MaxCount;
	
	public RewardItemData()
	{
		ItemType = InventoryItem.Type.RewardItem;
	}
}
