/*
 * Base fields shared by item definitions: id, prices, disassembly gold, type flags and stack
 * limit.
 */
using System;
using UnityEngine;

public class InventoryItemData
{	
	public string					ItemId;
	public int						SellCost;				// gold
	public int						CrystalsCost;			// crystals
	public int						DisassembleGold;
	public InventoryItem.Type		ItemType;
	public int 						MaxStackCount = 1;
}
