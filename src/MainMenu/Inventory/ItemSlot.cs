/*
 * Slot variant backed by an InventoryItem. Update fetches ObservedItem from the subclass and keeps
 * it in cachedItem, and the base class's Observed* properties are all derived from that cached
 * reference. Subclasses supply where the item lives and how selection works; this class adds the
 * selection highlight, the in-transaction marker and the grab sound.
 */
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public abstract class ItemSlot : BaseItemSlot
    {
        public GameObject InTransactionView;

        public AudioClip GrabSound;
        public AudioClip PlaceSound;
        public AudioClip ErrorSound;

        protected abstract bool IsSelected { get; }

        /// <summary>
        /// Compared by reference, so a different object with the same contents still counts as a
        /// change.
        /// </summary>
        private InventoryItem cachedItem = null;

        protected override string ObservedItemId
        {
            get { return cachedItem != null ? cachedItem.Data.ItemId : null; }
        }

        protected override int ObservedItemCount
        {
            get { return cachedItem != null ? cachedItem.Count : 0; }
        }

        protected override int ObservedItemLevel
        {
            get
            {
                // Only items flagged Upgradeable that are also EquipmentItem report a level;
                // everything else returns 0, which hides the level label.
                if (cachedItem != null && (cachedItem.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
                {
                    EquipmentItem equipmentItem = cachedItem as EquipmentItem;
                    if (equipmentItem != null)
                        return equipmentItem.Level;
                }

                return 0;
            }
        }

        protected override ItemsDB.Rarity ObservedItemRarity
        {
            get { return cachedItem != null ? cachedItem.Rarity : ItemsDB.Rarity.Common; }
        }

        protected abstract InventoryItem ObservedItem { get; }

        protected void OnClick()
        {
            Select();
        }

        protected override void Update()
        {
            InventoryItem item = ObservedItem;

            // Called before base.Update so subclasses can reset per-item caches before the labels
            // are recomputed.
            if (cachedItem != item)
            {
                cachedItem = item;
                OnObservedItemUpdated();
            }

            base.Update();

            if (SelectionView != null)
            {
                SelectionView.SetActive(IsSelected);
            }
        }

        protected override void UpdateLabel()
        {
            base.UpdateLabel();

            if (InTransactionView != null)
            {
                // Lit while this slot's item is the one currently being dragged.
                InTransactionView.SetActive(StorageTransaction.CheckItemInTransaction(ObservedItem));
            }
        }

        protected abstract void Select();

        protected abstract void Unselect();

        protected override bool CanStartTransaction()
        {
            return ObservedItem != null;
        }

        /// <summary>
        /// Drops any selection on this slot before the drag begins; subclasses call this first and
        /// then register the transaction.
        /// </summary>
        protected override void StartTransaction()
        {
            if (IsSelected)
            {
                Unselect();
            }

            NGUITools.PlaySound(GrabSound);
        }
    }
}
