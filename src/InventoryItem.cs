/*
 * An inventory item at runtime: it wraps shared InventoryItemData and adds a count and a GUID for
 * this instance. FromItemData picks a subclass from the data's type flags. DeserializeItem looks
 * the item id up in ItemsDB, builds an empty item through FromItemData, then fills in count and
 * GUID through the virtual Deserialize. Serialize writes the id, count and GUID back out.
 * ChestItem and RewardItem are small subclasses with private constructors, so they are created
 * only through their Internal_CreateItem factories.
 */
using System;
using System.Collections.Generic;
using CymeVik;
using UnityEngine;

/// <summary>
/// InventoryItem: item of the player's inventory
/// </summary>
public class InventoryItem
{
	/// <summary>
	/// Type: equipment type for inventory
	/// </summary>
	[Flags]
	public enum Type
	{	
		Head            = (1 <<  0),
		Body            = (1 <<  1),
		Legs            = (1 <<  2),
		Arms            = (1 <<  3),
		Glove           = (1 <<  4),
		Belt            = (1 <<  5),
		Neck            = (1 <<  6),
		Rings           = (1 <<  7),
		Potions         = (1 <<  8),
		Resources		= (1 <<  9),
		Orbs			= (1 <<	10),
		/// <summary>
		/// Chest and RewardItem use bits 26 and 27, which lie outside every group mask below except
		/// All.
		/// </summary>
		Chest			= (1 << 26),
		RewardItem		= (1 << 27),  // item that can be issued
		
		None            = 0,
		
		Weapon          = (Arms),
		/// <summary>
		/// Armor is 1|2|4|16|32, which is 55.
		/// </summary>
		Armor           = (Head | Body | Legs | Glove | Belt),
		Jewelry         = (Neck | Rings),
		Misc 			= (Resources | Orbs ),
		
		/// <summary>
		/// Upgradeable covers the same eight bits as Equipment, 255.
		/// </summary>
		Upgradeable		= Weapon | Armor | Jewelry,
		Equipment       = Head | Body | Legs | Arms | Glove | Belt | Neck | Rings,
		StackableItems  = Potions | Misc,
		/// <summary>
		/// All sets bits 0 to 30, so it includes every flag above.
		/// </summary>
		All             = int.MaxValue,
	}
	
	public InventoryItemData Data { get; private set; } // Reference to inventory item data

	/// <summary>
	/// Stack size. The constructor sets it to 1; Deserialize and subclasses may change it.
	/// </summary>
	public int Count;
	
	public virtual string NameString			{ get { return Localization.LocalizedItemName( this.Data.ItemId ); } }
	public virtual string DescriptionString		
	{ 
		get
		{
			string description = Localization.LocalizedItemDescription(this.Data.ItemId);
			// The stack-count line is added only for stacks of two or more.
			if(Count>1)
				description += string.Format(Localization.LocalizedString("UI_INVENTORY_ITEM_DESCRIPTION_STACK_COUNT"),Count);
			return description;
		}
	}
	public virtual string StatsString 			{ get { return string.Empty; } }
	public virtual ItemsDB.Rarity Rarity 		{ get { return ItemsDB.Rarity.Common; } }
	
	public int ItemGuid { get; private set; }
	
	// Methods ---------------------------------------------
	public void HACK_SetGuid() 
	{
		// Assigns only once. An item that already has a positive GUID keeps it; otherwise the
		// shared counter on PlayerInfo.Inventory is incremented and the new value is taken.
		if (this.ItemGuid <= 0) 
		{
			this.ItemGuid = ++PlayerInfo.Inventory.HACK_LastItemGuid;
		}
	}
	
	protected InventoryItem( InventoryItemData data )
	{
		this.Data = data;
		this.Count = 1;
	}
	
	// Factory methods --------------------------------------
	public static InventoryItem FromItemData( InventoryItemData data )
	{
		// Order matters here. Potions must equal the type exactly, while the later cases test
		// single bits, so the first matching category wins. A type such as Orbs matches none of
		// them and is logged and returned as null.
		if(data.ItemType == Type.Potions)
			return PotionItem.Internal_CreatePotion(data);
		else if((data.ItemType&Type.Resources)!=0)
			return ResourceItem.Internal_CreateItem(data);
		else if((data.ItemType&Type.Upgradeable)!=0)
			return EquipmentItem.Internal_CreateItem(data);
		else if((data.ItemType&Type.Chest)!=0)
			return ChestItem.Internal_CreateItem(data);
		else if((data.ItemType&Type.RewardItem)!=0)
			return RewardItem.Internal_CreateItem(data);
		else
		{
			Debug.LogError( "Load item error: unsupported item type '"+data.ItemType+"'" );
			return null;
		}
	}
	
	#region Serialization
	private const string jsonItemIdKeyString 		= "ItemId"; // String
	private const string jsonCountKeyString			= "Count"; // Int
	private const string jsonItemGuidKeyString 		= "Guid"; // Int
	
	public static InventoryItem DeserializeItem(Dictionary<string, object> serializedObject)
	{
		// Each failure below logs an error and returns null instead of throwing.
		if (serializedObject == null || !serializedObject.ContainsKey( jsonItemIdKeyString ))
		{
			Debug.LogError( "Load item error: source not contains 'ItemId'!" );
			return null;
		}

		string itemId = serializedObject[jsonItemIdKeyString] as string;
		if(string.IsNullOrEmpty(itemId))
		{
			Debug.LogError( "Load item error: itemId is empty!" );
			return null;
		}
		
		var data = ItemsDB.GetItemData( itemId );
		if( data == null )
		{
			Debug.LogError( "Load item error: item with itemId = '"+itemId+"' could not be found!" );
			return null;
		}
		
		var item = FromItemData( data ); // load empty item of given type
		
		// A failed Deserialize, such as one with a missing Count, also yields null.
		if( item != null && !item.Deserialize( serializedObject ) )
			item = null;
		
		return item;
	}
	
	
	/// <summary>
	/// Subclasses may override this to add fields. The three keys here are the ones the base
	/// Deserialize reads back.
	/// </summary>
	public virtual Dictionary<string,object> Serialize()
	{
		var result = new Dictionary<string,object>
		{
			{ jsonItemIdKeyString, this.Data.ItemId },
			{ jsonCountKeyString, Count },
			{ jsonItemGuidKeyString, ItemGuid }
		};
		
		return result;
	}
	
	protected virtual bool Deserialize(Dictionary<string, object> source)
	{
		if( !source.ContainsKey(jsonCountKeyString) )
		{
			Debug.LogWarning( "Failed to load item: property 'Count' is not found!" );
			return false;
		}
		
		// Count is known to be present from the check above; 1 is passed to jsonReadInt as the
		// default.
		this.Count = Utility.jsonReadInt( source, jsonCountKeyString, 1 );
		 
		ItemGuid = Utility.jsonReadInt( source, jsonItemGuidKeyString, 0 );
		// A missing or non-positive GUID is logged but does not fail the load. HACK_SetGuid
		// assigns one later, since it acts only when the GUID is not positive.
		if (this.ItemGuid <= 0)
			Debug.LogError( "Wrong serialized item GUID!" );
		
		return true;
	}
	
	#endregion
	
	#region Sell/Upgrade/Destroy logic

	public virtual int SellGoldAmount()
	{
		// The price scales with the stack: SellCost 5 with Count 3 gives 15.
		return (this.Data.SellCost * Count);
	}
	#endregion
}

public class ChestItem : InventoryItem
{
	private ChestItem( ChestItemData data )
		: base( data )
	{
	}
	
	public static InventoryItem Internal_CreateItem( InventoryItemData data )
	{
		return new ChestItem( data as ChestItemData );
	}
}

public class RewardItem : InventoryItem
{
	private RewardItem( InventoryItemData data, int count )
		: base( data )
	{
		this.Count = count;
	}
	
	/// <summary>
	/// A direct cast, so Data must be a RewardItemData.
	/// </summary>
	public RewardItemData RewardData { get { return (RewardItemData)Data; } }
	
	public static RewardItem Internal_CreateItem( InventoryItemData data )
	{
		// New reward items always start with a count of 1.
		return new RewardItem( data, 1 );
	}
}
