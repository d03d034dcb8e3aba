namespace MainMenu.Inventory
{
    /// <summary>
    /// One end of a drag between storages: the item (or, for a potion slot, the potion id) and the
    /// place it was taken from or dropped on. Fields that a place does not have keep their "none"
    /// value: no item, no potion id, SlotType.None, PotionSlotType.None, slot index -1.
    /// </summary>
    public class TransactionContext
    {
        public readonly InventoryItem Item;
        public readonly string PotionItemId;
        public readonly StorageType Storage;
        public readonly EquipmentSlot.SlotType SlotType = EquipmentSlot.SlotType.None;
        public readonly EquipmentSlot.PotionSlotType PotionSlot = EquipmentSlot.PotionSlotType.None;
        public readonly int SlotIndex = -1;

        public TransactionContext(InventoryItem item, StorageType storage)
        {
            Item = item;
            Storage = storage;
        }

        /// <summary>
        /// A backpack slot; slotIndex is the index over all pages.
        /// </summary>
        public TransactionContext(InventoryItem item, StorageType storage, int slotIndex)
            : this(item, storage)
        {
            SlotIndex = slotIndex;
        }

        /// <summary>
        /// A hero equipment slot.
        /// </summary>
        public TransactionContext(InventoryItem item, StorageType storage, EquipmentSlot.SlotType slotType)
            : this(item, storage)
        {
            SlotType = slotType;
        }

        /// <summary>
        /// A hero potion slot, which holds a potion id rather than an item.
        /// </summary>
        public TransactionContext(string potionItemId, StorageType storage, EquipmentSlot.PotionSlotType potionSlot)
        {
            PotionItemId = potionItemId;
            Storage = storage;
            PotionSlot = potionSlot;
        }
    }
}
