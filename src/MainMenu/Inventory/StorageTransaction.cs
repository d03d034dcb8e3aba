/*
 * Drag-and-drop bookkeeping for inventory moves. A lazily created singleton holds the start
 * context recorded when a drag begins and the end context supplied by the drop target. Ending a
 * transaction dispatches on the pair of storage types to equip, unequip or move potions through
 * ConnectionManager, and the callbacks refresh the inventory panel when the server reports
 * success. Slots read the static IsTransaction flag to avoid starting a second drag and to mark
 * the dragged item, and the cursor mirrors the start context throughout.
 */
using System;
using Connection;
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class StorageTransaction
    {
        /// <summary>
        /// Created on first use and never replaced, so start and end persist between calls until
        /// reset.
        /// </summary>
        private static StorageTransaction instance;
        private TransactionContext start;
        private TransactionContext end;

        protected static StorageTransaction Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StorageTransaction();
                }
                return instance;
            }
        }

        /// <summary>
        /// Shortcut for callers that start from an item and storage type without a slot.
        /// </summary>
        public static void Start(InventoryItem item, StorageType type)
        {
            Instance.StartTransaction(new TransactionContext(item, type));
        }

        public static void Start(TransactionContext transactionContext)
        {
            Instance.StartTransaction(transactionContext);
        }

        public static bool IsTransaction { get; private set; }

        /// <summary>
        /// A second Start while one is open overwrites the start context.
        /// </summary>
        private void StartTransaction(TransactionContext transactionContext)
        {
            IsTransaction = true;
            start = transactionContext;

            // The cursor now shows the dragged item's view.
            Instance.UpdateCursor();
        }

        public static void End(TransactionContext context)
        {
            Instance.EndTransaction(context);
        }

        private void EndTransaction(TransactionContext transactionContext)
        {
            // A drop with no recorded start, for example after Cancel, is ignored and leaves the
            // flag and cursor as they are.
            if (start == null)
            {
                return;
            }

            end = transactionContext;

            FinishTransaction();

            // Runs after FinishTransaction has nulled start, so UpdateCursor clears the cursor.
            CleanupTransaction();
        }

        public static void Cancel()
        {
            // Nulling start first makes the following UpdateCursor clear the cursor.
            Instance.start = null;
            Instance.end = null;

            Instance.CleanupTransaction();
        }

        private void FinishTransaction()
        {
            // When a hero potion is dragged, dropping it on an Unknown storage equips null into
            // the source slot and dropping it on another potion slot moves it there. Any other
            // target, such as the same slot, is only logged.
            if (start.Storage == StorageType.HeroPotions)
            {
                if (end.Storage == StorageType.Unknown)
                {
                    EquipPotion(null, start.PotionSlot);
                }
                else if (end.Storage == StorageType.HeroPotions && end.PotionSlot != start.PotionSlot)
                {
                    EquipPotion(start.PotionItemId, end.PotionSlot);
                }
                else
                {
                    Debug.LogWarning("Wrong transaction!");
                }
            }
            else if (end.Storage == StorageType.HeroPotions && start.Storage == StorageType.Unknown)
            {
                // The potion id comes from the start context's id, else from its item if that item
                // carries the Potions type flag, else null.
                string potionItemId = !string.IsNullOrEmpty(start.PotionItemId)
                    ? start.PotionItemId
                    : (start.Item != null && (start.Item.Data.ItemType & InventoryItem.Type.Potions) != 0)
                        ? start.Item.Data.ItemId
                        : null;
                // Proceeds when an id was found or the target slot is not None; only when both are
                // missing is an error logged.
                if (!string.IsNullOrEmpty(potionItemId) || end.PotionSlot != EquipmentSlot.PotionSlotType.None)
                {
                    EquipPotion(potionItemId, end.PotionSlot);
                }
                else
                {
                    Debug.LogError("Has no potion to equip!");
                }
            }
            else if (start.Storage == StorageType.Hero)
            {
                // Any drag that starts from hero equipment and is not caught above unequips the
                // item, whatever the end storage.
                Unequip(start.Item, start.SlotType, end.SlotIndex);
            }
            else if (start.Storage == StorageType.Unknown && end.Storage == StorageType.Hero)
            {
                EquipmentItem item = start.Item as EquipmentItem;
                // The cast gives null for non-equipment items, which is passed on to Equip.
                Equip(item, end.SlotType);
            }
            // Other combinations send no request; both contexts are reset either way.
            start = null;
            end = null;
        }

        private void CleanupTransaction()
        {
            Instance.UpdateCursor();
            IsTransaction = false;
        }

        /// <summary>
        /// Public entry that bypasses the slot-type correction and CanEquipItem check done in
        /// Equip.
        /// </summary>
        public static void DoEquipItem(EquipmentItem item, EquipmentSlot.SlotType slotType)
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemEquip);
            }
            ConnectionManager.Instance.EquipItem(new EquipItemContext(slotType, item.ItemGuid, Instance.EquipCallback));
        }

        private void Equip(EquipmentItem item, EquipmentSlot.SlotType slotType)
        {
            // A target slot that does not accept the item's type is replaced by the item's own
            // slot type. A ring dropped on the wrong slot goes to Rings1, or to Rings2 when Rings1
            // is taken and Rings2 is free.
            if (item != null && !EquipmentSlot.CheckItemType(slotType, item.Data.ItemType))
            {
                slotType = EquipmentSlot.GetSlotTypeForItem(item.Data.ItemType);
                if (slotType == EquipmentSlot.SlotType.Rings1 && PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Rings1) != null && PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Rings2) == null)
                {
                    slotType = EquipmentSlot.SlotType.Rings2;
                }
            }
            // Rejected equips show a localized error popup and send no request.
            if (!PlayerInfo.ActiveHero.CanEquipItem(item, slotType))
            {
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                                                   CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_CANT_EQUIP_MESSAGE"),
                                                   null));
                return;
            }

            DoEquipItem(item, slotType);
        }

        private void EquipCallback(ConnectionHandlerContext context)
        {
            // On success the hero model, backpack, storage selection and compare panel are all
            // refreshed; failures are only logged.
            if (context.Success)
            {
                InventoryPanel.Instance.RefreshHeroModel();
                InventoryPanel.Instance.Backpack.Refresh();
                InventoryPanel.Instance.ItemsStorage.UnselectItem(false);

                InventoryPanel.Instance.RefreshCompareInfo(null, -1, EquipmentSlot.SlotType.None, null);
            }
            else
            {
                Debug.LogError(string.Format("Equip error:{0}", context.ErrorCode));
            }
        }

        /// <summary>
        /// Public entry without the CanEquipPotion check; FinishTransaction passes a null id with
        /// the source slot when a potion is dragged out.
        /// </summary>
        public static void DoEquipPotion(string potionItemId, EquipmentSlot.PotionSlotType targetSlot)
        {
            ConnectionManager.Instance.EquipPotion(new EquipPotionContext(potionItemId, targetSlot, Instance.EquipPotionCallback));
        }

        private void EquipPotion(string potionItemId, EquipmentSlot.PotionSlotType targetSlot)
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemEquip);
            }

            // The check is skipped when the target is None, and the equip sound has already played
            // even if the equip is then refused.
            if (targetSlot != EquipmentSlot.PotionSlotType.None && !PlayerInfo.ActiveHero.CanEquipPotion(potionItemId))
            {
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                                                   CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_CANT_EQUIP_MESSAGE"),
                                                   null));
                return;
            }
            DoEquipPotion(potionItemId, targetSlot);
        }

        private void EquipPotionCallback(ConnectionHandlerContext context)
        {
            if (context.Success)
            {
                InventoryPanel.Instance.Backpack.Refresh();
                InventoryPanel.Instance.ItemsStorage.UnselectItem(false);

                InventoryPanel.Instance.RefreshCompareInfo(null, -1, EquipmentSlot.SlotType.None, null);
            }
            else
            {
                Debug.LogError(string.Format("Equip potion error:{0}", context.ErrorCode));
            }
        }

        /// <summary>
        /// Plays the drop sound and asks the server to unequip the item by its guid; the callback
        /// refreshes the hero model, backpack and compare panel.
        /// </summary>
        private void Unequip(InventoryItem item, EquipmentSlot.SlotType slotType, int inventorySlotIndex)
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemDrop);
            }

            ConnectionManager.Instance.UnequipItem(new UnequipItemContext(item.ItemGuid, UnequipCallback));
        }

        private void UnequipCallback(ConnectionHandlerContext context)
        {
            if (context.Success)
            {
                InventoryPanel.Instance.RefreshHeroModel();
                InventoryPanel.Instance.Backpack.Refresh();
                InventoryPanel.Instance.RefreshCompareInfo(null, -1, EquipmentSlot.SlotType.None, null);
            }
            else
            {
                Debug.LogError(string.Format("Unequip error:{0}", context.ErrorCode));
            }
        }

        protected void UpdateCursor()
        {
            // An item takes precedence over a potion id when choosing the cursor view; with
            // neither, the cursor is cleared.
            if (start != null && start.Item != null)
            {
                MainMenu.Inventory.Cursor.Set(
                    MainMenu.Inventory.ItemsViewSettings.Instance.GetView(start.Item.Data.ItemId));
            }
            else if (start != null && !string.IsNullOrEmpty(start.PotionItemId))
            {
                MainMenu.Inventory.Cursor.Set(
                    MainMenu.Inventory.ItemsViewSettings.Instance.GetView(start.PotionItemId));
            }
            else
            {
                MainMenu.Inventory.Cursor.Clear();
            }
        }

        public static bool CheckItemInTransaction(InventoryItem item)
        {
            // Outside a transaction nothing is marked; inside one, the match is by reference
            // against the start context's item.
            if (!IsTransaction)
            {
                return false;
            }

            return Instance.start.Item == item;
        }
    }
}
