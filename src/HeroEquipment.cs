/*
 * Holds what a hero has equipped. There is one EquipmentSlot for each slot type except None, and
 * one potion id string for each potion slot type except None. initializeEmpty fills both maps at
 * construction and again at the start of each Deserialize. Callers read and write through the two
 * indexers or the Slots and PotionSlots views, and can find an item's slot by reference. Serialize
 * and Deserialize turn this state into a two-key dictionary of maps keyed by enum name, and back
 * again, leaving empty slots out.
 */
using System;
using System.Collections.Generic;
using CymeVik;
using UnityEngine;

/// <summary>
/// HeroEquipment: collection of hero equipment items with slots
/// </summary>
public class HeroEquipment
{	
	public HeroEquipment()
	{
		initializeEmpty();
	}
	
	/// <summary>
	/// These are live views of the dictionaries' values, so they reflect later changes to the
	/// slots.
	/// </summary>
	public IEnumerable<EquipmentSlot> Slots
	{
		get { return slots.Values; }
	}
	public IEnumerable<string> PotionSlots
	{
		get { return potions.Values; }
	}
	
	/// <summary>
	/// Returns null for None, which is the only slot type with no entry.
	/// </summary>
	public EquipmentSlot GetSlot( EquipmentSlot.SlotType slotType )
	{
		return slots.ContainsKey(slotType) ? slots[slotType] : null;
	}
	
	// equipment item array access
	public EquipmentItem this[EquipmentSlot.SlotType slotType]
	{
		get
		{
			// None is answered here because slots holds no None key. Every other declared slot
			// type always has an entry, so the lookup below finds it.
			if( slotType == EquipmentSlot.SlotType.None )
				return null;
			
			EquipmentSlot slot = slots[slotType];
			return slot.Item;
		}
		set
		{
			EquipmentSlot slot = slots[slotType];
			slot.Item = value;
		}
	}
	public string this[EquipmentSlot.PotionSlotType slotType]
	{
		get { return potions[slotType]; }
		set { potions[slotType] = value; }
	}
	
	/// <summary>
	/// Empties both maps and adds back one entry for each enum value except None, with no item and
	/// no potion. Deserialize calls this first, so loaded data replaces the old state instead of
	/// merging into it.
	/// </summary>
	void initializeEmpty()
	{
		slots.Clear();
		// fill empty slots
		foreach( EquipmentSlot.SlotType slotType in Enum.GetValues( typeof(EquipmentSlot.SlotType) ) )
		{
			if( slotType != EquipmentSlot.SlotType.None )
				slots.Add( slotType, new EquipmentSlot(slotType, null) );
		}
		
		potions.Clear();
		// fill empty slots
		foreach( EquipmentSlot.PotionSlotType slotType in Enum.GetValues( typeof(EquipmentSlot.PotionSlotType) ) )
		{
			if( slotType != EquipmentSlot.PotionSlotType.None )
				potions.Add( slotType, null );
		}
	}
	
	public EquipmentItem GetEquippedItemForSlot(EquipmentSlot.SlotType slot)
	{
		EquipmentSlot eSlot = slots[slot];
		if(eSlot.Item==null)
			return null;
		else
			return eSlot.Item;
	}
	
	public EquipmentSlot.SlotType GetSlot( EquipmentItem equipmentItem )
	{
		foreach( KeyValuePair<EquipmentSlot.SlotType, EquipmentSlot> kv in slots )
		{
			// Casting both sides to object compares references, so only the same instance matches
			// and an equal copy does not. A null argument matches an empty slot.
			if( (object)kv.Value.Item == (object)equipmentItem )
				return kv.Key;
		}
		
		// Returned when no slot holds this instance.
		return EquipmentSlot.SlotType.None;
	}

	private readonly Dictionary<EquipmentSlot.SlotType, EquipmentSlot> slots = new Dictionary<EquipmentSlot.SlotType, EquipmentSlot>();
	private readonly Dictionary<EquipmentSlot.PotionSlotType, string> potions = new Dictionary<EquipmentSlot.PotionSlotType, string>();
	
	#region Serialization
	private const string jsonSlotsDictString	= "slots";
	private const string jsonPotionsDictString	= "potions";
	public Dictionary<string, object> Serialize()
	{
		// For example, a hero with one equipped item and no potions yields a slots map with a
		// single entry, keyed by that slot's enum name, and an empty potions map.
		var slotsDict 		= new Dictionary<string, object>(this.slots.Count);
		var potionsDict		= new Dictionary<string, object>(this.potions.Count);
		
		foreach( var kv in this.slots )
		{
			var slotType = kv.Key;
			var slot = kv.Value;
			
			// Empty slots and unset potions are left out. Deserialize restores them as empty
			// through initializeEmpty.
			if( slot.Item == null )
				continue;
	
			slotsDict.Add( slotType.ToString(), slot.Item.Serialize() );
		}
		
		foreach( var kv in this.potions )
		{
			
			if( kv.Value == null ) 
				continue;
			
			potionsDict.Add( kv.Key.ToString(), kv.Value );
		}
		
		var result = new Dictionary<string, object>
		{
			{ jsonSlotsDictString, slotsDict },
			{ jsonPotionsDictString, potionsDict }
		};
		return result;
	}
	public bool Deserialize( Dictionary<string, object> serializedObject  )
	{		
		initializeEmpty();	//clear all slots
		
		// Both keys must be present, because indexing a missing key throws. Both values must also
		// be dictionaries for the loops below to run.
		var slotsData = serializedObject[jsonSlotsDictString] as Dictionary<string, object>;
		var potionsData = serializedObject[jsonPotionsDictString] as Dictionary<string, object>;
		
		foreach( var kv in slotsData )
		{
			string		slotString			= kv.Key;
			// Enum.IsDefined matches exact, case-sensitive names, which are the same strings
			// Serialize wrote with ToString.
			if( !Enum.IsDefined( typeof(EquipmentSlot.SlotType), slotString ) )
			{
				Debug.LogWarning( "Failed to deserialize equipment: unknown slot type '"+slotString+"'! (skipped)" );
				continue;
			}
			
			var itemCollection = kv.Value as Dictionary<string, object>;
			if( itemCollection == null )
			{
				Debug.LogWarning( "Deserialize equipment: broken item in slot '"+slotString+"'! (skipped)" );
				continue;
			}
			
			var inventorySlotType = (EquipmentSlot.SlotType) Enum.Parse( typeof(EquipmentSlot.SlotType), slotString );
			slots[ inventorySlotType ].Item = EquipmentItem.DeserializeEquipmentItem( ref itemCollection );
		}
		
		foreach( var kv in potionsData )
		{
			string		slotString			= kv.Key;
			if( !Enum.IsDefined( typeof(EquipmentSlot.PotionSlotType), slotString ) )
			{
				Debug.LogWarning( "Failed to deserialize equipment: unknown potion slot type '"+slotString+"'! (skipped)" );
				continue;
			}
			
			var slotType = (EquipmentSlot.PotionSlotType) Enum.Parse( typeof(EquipmentSlot.PotionSlotType), slotString );
			// A value that is not a string is stored as null, which leaves that potion slot empty.
			this.potions[ slotType ] = kv.Value as string;
		}
		// Returns true even when entries were skipped; skipped entries show up only as warnings.
		return true;
	}
	#endregion
}
