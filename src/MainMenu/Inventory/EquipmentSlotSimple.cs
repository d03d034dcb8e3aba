/*
 * Display-only slot that shows whatever Stats has equipped in Slot. Selection always reads false
 * and the transaction and selection hooks are empty, so dragging or clicking it changes nothing.
 * The empty-slot placeholder is toggled alongside the base empty state.
 */
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class EquipmentSlotSimple : ItemSlot
    {
        public HeroStats Stats;

        public EquipmentSlot.SlotType Slot;

        public GameObject EmptySlotView;

        #region override
        protected override void StartTransaction()
        {
        }

        protected override void EndTransaction()
        {
        }

        protected override bool IsSelected
        {
            get { return false; }
        }

        protected override void Select()
        {
        }

        protected override void Unselect()
        {
        }

        protected override InventoryItem ObservedItem
        {
            // Stats must be assigned, as it is read every frame without a null check.
            get { return Stats.EquippedItem(Slot); }
        }

        protected void OnDoubleClick()
        {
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
