/*
 * Maps equipment slots to inventory item types in both directions and pairs a slot with the item
 * equipped in it. Both ring slots accept ring items, while an item's own slot lookup returns the
 * first ring slot.
 */
using System;


public class EquipmentSlot
{
    /// <summary>
    /// Uses exact equality, not a flag test, so a combined type such as Armor never fits a slot;
    /// None or an unlisted slot throws ArgumentOutOfRangeException.
    /// </summary>
    static public bool CheckItemType(SlotType slot, InventoryItem.Type itemType)
    {
        InventoryItem.Type slotType;
        switch(slot)
        {
            case SlotType.Head:
                slotType = InventoryItem.Type.Head;
                break;
            case SlotType.Body:
                slotType = InventoryItem.Type.Body;
                break;
            case SlotType.Legs:
                slotType = InventoryItem.Type.Legs;
                break;
            case SlotType.Arms:
                slotType = InventoryItem.Type.Arms;
                break;
            case SlotType.Glove:
                slotType = InventoryItem.Type.Glove;
                break;
            case SlotType.Belt:
                slotType = InventoryItem.Type.Belt;
                break;
            case SlotType.Neck:
                slotType = InventoryItem.Type.Neck;
                break;
            case SlotType.Rings1:
            case SlotType.Rings2:
                slotType = InventoryItem.Type.Rings;
                break;

            default:
                throw new ArgumentOutOfRangeException("slot");
        }
        return slotType == itemType;
    }

    /// <summary>
    /// Rings always map to Rings1, leaving any use of Rings2 to the caller; group types and None
    /// map to SlotType.None, and any other value throws.
    /// </summary>
    static public SlotType GetSlotTypeForItem(InventoryItem.Type type)
    {
        switch (type)
        {
            case InventoryItem.Type.None:
                return SlotType.None;
            case InventoryItem.Type.Head:
                return SlotType.Head;
            case InventoryItem.Type.Body:
                return SlotType.Body;
            case InventoryItem.Type.Legs:
                return SlotType.Legs;
            case InventoryItem.Type.Arms:
                return SlotType.Arms;
            case InventoryItem.Type.Glove:
                return SlotType.Glove;
            case InventoryItem.Type.Belt:
                return SlotType.Belt;
            case InventoryItem.Type.Neck:
                return SlotType.Neck;
            case InventoryItem.Type.Rings:
                return SlotType.Rings1;

            case InventoryItem.Type.Armor:
            case InventoryItem.Type.Jewelry:
            case InventoryItem.Type.Potions:
            case InventoryItem.Type.All:
                return SlotType.None;

            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }
	
	public enum SlotType
	{
		None = 0,
		
		Head = 1,
		Body = 2,
		Legs = 3,
		Arms = 4,
		Glove = 5,
		Belt = 6,
		
		Neck = 7,
		Rings1 = 8,
		Rings2 = 9,
	}
	
	/// <summary>
	/// None sits after the bottles at 3, unlike SlotType where None is 0.
	/// </summary>
	public enum PotionSlotType
	{
		Bottle1 = 0,
		Bottle2 = 1,
		Bottle3 = 2,
		
		None = 3,
	}


		
	/// <summary>
	/// Item can be swapped in place while Slot stays fixed for the object's lifetime.
	/// </summary>
	public EquipmentItem Item;
	public readonly SlotType Slot;
	
	public EquipmentSlot(SlotType slot, EquipmentItem item)
	{
		this.Slot = slot;
		this.Item = item;
	}
}
