/*
 * Tracks which hero equipment or potion slot is selected and tells the inventory panel what to
 * compare. Awake publishes the scene instance, and Start hands it to every slot listed in slots
 * and potionSlots. Those slots then query and change selection through CheckSelection, SelectItem
 * and UnselectItem. Choosing a gear slot clears the potion selection and vice versa, and each
 * selection change refreshes the compare info unless the caller passes false.
 */
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class MenuEquipmentSlotsManager : MonoBehaviourExt
    {
        private static MenuEquipmentSlotsManager instance;

        /// <summary>
        /// Logs an error but still returns null when read before Awake or after the instance is
        /// destroyed.
        /// </summary>
        public static MenuEquipmentSlotsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    Debug.LogError("MenuEquipmentSlotsManager: access to instance before initialize");
                }

                return instance;
            }
        }

        /// <summary>
        /// Redraws all listed slots immediately rather than waiting for their next Update.
        /// </summary>
        public void ForceUpdateAllSlots()
        {
            foreach (var slot in slots)
            {
                slot.Refresh();
            }

            foreach (var potionSlot in potionSlots)
            {
                potionSlot.Refresh();
            }
        }

        protected void Awake()
        {
            instance = this;
        }

        protected void Start()
        {
            foreach (MenuEquipmentSlot slot in slots)
            {
                slot.SlotsManager = this;
            }

            foreach (MenuEquipmentPotionSlot potionSlot in potionSlots)
            {
                potionSlot.SlotsManager = this;
            }
        }

        protected override void OnDestroy()
        {
            // Clears the static reference only if it still points here, so a newer manager set in
            // its own Awake is not cleared.
            if (instance == this)
                instance = null;
            base.OnDestroy();
        }

        /// <summary>
        /// None means nothing is selected in that group.
        /// </summary>
        private EquipmentSlot.SlotType selectedSlot = EquipmentSlot.SlotType.None;
        private EquipmentSlot.PotionSlotType selectedPotionSlot = EquipmentSlot.PotionSlotType.None;

        public MenuEquipmentSlot[] slots;
        public MenuEquipmentPotionSlot[] potionSlots;

        public bool CheckSelection(EquipmentSlot.SlotType slot)
        {
            return slot == selectedSlot;
        }

        public bool CheckSelection(EquipmentSlot.PotionSlotType slot)
        {
            return slot == selectedPotionSlot;
        }

        public void SelectItem(EquipmentSlot.SlotType slot)
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemSelect);
            }

            // Selecting an empty slot clears the whole selection instead of highlighting it; the
            // select sound still plays.
            if (PlayerInfo.ActiveHero.EquippedItem(slot) == null)
            {
                UnselectItem(true);
                return;
            }

            selectedSlot = slot;
            selectedPotionSlot = EquipmentSlot.PotionSlotType.None;
            RefreshCompareInfo();
        }

        public void SelectItem(EquipmentSlot.PotionSlotType slot)
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemSelect);
            }

            // Same rule for potions, tested on the equipped potion id.
            if (PlayerInfo.ActiveHero.EquippedPotionId(slot) == null)
            {
                UnselectItem(true);
                return;
            }

            selectedSlot = EquipmentSlot.SlotType.None;
            selectedPotionSlot = slot;
            RefreshCompareInfo();
        }

        /// <summary>
        /// Ignored unless that slot is the selected one, so a slot cannot clear another slot's
        /// selection.
        /// </summary>
        public void UnselectItem(EquipmentSlot.SlotType slot)
        {
            if (selectedSlot == slot)
            {
                UnselectItem(true);
            }
        }

        public void UnselectItem(EquipmentSlot.PotionSlotType slot)
        {
            if (selectedPotionSlot == slot)
            {
                UnselectItem(true);
            }
        }

        /// <summary>
        /// Passing false clears both selections without updating the compare panel.
        /// </summary>
        public void UnselectItem(bool refreshCompareInfo)
        {
            selectedSlot = EquipmentSlot.SlotType.None;
            selectedPotionSlot = EquipmentSlot.PotionSlotType.None;

            if (refreshCompareInfo)
            {
                RefreshCompareInfo();
            }
        }

        /// <summary>
        /// A gear selection passes the equipped item and its slot. A potion selection passes the
        /// first inventory entry, within the available count, whose id matches the equipped potion.
        /// With no match or no selection, the panel gets null.
        /// </summary>
        private void RefreshCompareInfo()
        {
            if (selectedSlot != EquipmentSlot.SlotType.None)
            {
                InventoryPanel.Instance.RefreshCompareInfoFromHero(PlayerInfo.ActiveHero.EquippedItem(selectedSlot), selectedSlot);
            }
            else if (selectedPotionSlot != EquipmentSlot.PotionSlotType.None)
            {
                string potionId = PlayerInfo.ActiveHero.EquippedPotionId(selectedPotionSlot);
                for (int i = 0, n = PlayerInfo.Inventory.AvailableItemsCount; i < n; i++)
                {
                    if (PlayerInfo.Inventory[i].Data.ItemId == potionId)
                    {
                        InventoryPanel.Instance.RefreshCompareInfoFromHero(PlayerInfo.Inventory[i], EquipmentSlot.SlotType.None);
                        return;
                    }
                }
                // selectedSlot is None here, because selecting a potion resets it.
                InventoryPanel.Instance.RefreshCompareInfoFromHero(null, selectedSlot);
            }
            else
            {
                InventoryPanel.Instance.RefreshCompareInfoFromHero(null, selectedSlot);
            }
        }
    }
}
