/*
 * Hero equipment slot showing the item the active hero wears in Slot. Dragging from it opens a
 * Hero transaction with that item and slot, and dropping onto it closes one. Selection is
 * delegated to SlotsManager, and a double click opens the item info popup.
 */
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class MenuEquipmentSlot : ItemSlot
    {
        public MenuEquipmentSlotsManager SlotsManager;
        public EquipmentSlot.SlotType Slot;
        public GameObject EmptySlotView;

        #region override
        protected override InventoryItem ObservedItem
        {
            get { return PlayerInfo.ActiveHero.EquippedItem(Slot); }
        }

        protected override void StartTransaction()
        {
            base.StartTransaction();

            // Registered after base.StartTransaction, so any selection is cleared and the grab
            // sound played first.
            StorageTransaction.Start(new TransactionContext(ObservedItem, StorageType.Hero, Slot));
        }

        protected override void EndTransaction()
        {
            // Uses the item currently in this slot, which is null for an empty target.
            StorageTransaction.End(new TransactionContext(ObservedItem, StorageType.Hero, Slot));
        }

        /// <summary>
        /// Without a manager, which MenuEquipmentSlotsManager.Start sets, the slot never counts as
        /// selected and Select and Unselect are ignored.
        /// </summary>
        protected override bool IsSelected
        {
            get
            {
                if (SlotsManager == null)
                {
                    return false;
                }
                return SlotsManager.CheckSelection(Slot);
            }
        }

        protected override void Select()
        {
            if (SlotsManager == null)
            {
                return;
            }
            SlotsManager.SelectItem(Slot);
        }

        protected override void Unselect()
        {
            if (SlotsManager == null)
            {
                return;
            }
            SlotsManager.UnselectItem(Slot);
        }

        protected void OnDoubleClick()
        {
            // Empty slots ignore double clicks; the popup is flagged with true, as for other hero
            // storages.
            InventoryItem item = PlayerInfo.ActiveHero.EquippedItem(Slot);
            if (item == null)
            {
                return;
            }
            InventoryPanel.Instance.ShowInforPopUp(new ItemInfoPopUp.ItemInfoPopUpContext(item, true));
        }
        #endregion

        protected override void SetEmptyView(bool visibility)
        {
            base.SetEmptyView(visibility);

            if (EmptySlotView != null)
            {
                EmptySlotView.SetActive(visibility);
            }
        }
    }
}
