/*
 * Storage listing the active hero's shop items, with every slot reported as available. It reports
 * StorageType.Hero, so StorageSlot treats double-clicked shop items like hero items.
 */
using System.Collections.Generic;
using System.Linq;
using MainMenu.Inventory;


namespace MainMenu.Inventory
{
    public class MenuItemsShop : ItemsStorage
    {
        public override StorageType StorageType
        {
            get { return StorageType.Hero; }
        }

        protected override int GetStorageCapacity()
        {
            return PlayerInfo.ActiveHero.Shop.Items.Count();
        }

        protected override IEnumerable<InventoryItem> GetItems()
        {
            return PlayerInfo.ActiveHero.Shop.Items;
        }

        public override bool CheckSlotAvailable(int slot)
        {
            return true;
        }
    }
}
