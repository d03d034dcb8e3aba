/*
 * Shows the selected inventory item in a side panel, with its name, description and stats, plus
 * specials and a rarity-colored name for upgradeable items. It also turns action buttons on or
 * off. The public static Can* predicates decide each action from the item and an equipped flag
 * alone, so the panel and any other caller get the same answer. Button handlers act on
 * SelectedItem: selling goes through ConnectionManager, equipping and unequipping go to
 * InventoryPanel, and opening chests and merging go to NavigationPanel. Calling SetItem changes
 * the selection and refreshes text and buttons together.
 */
using CymeVik;
using Connection;
using MainMenu;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class SelectedItemInfo : MonoBehaviour
    {
        public InventoryItem SelectedItem { get; private set; }
        /// <summary>
        /// Whether the item is equipped comes from the caller of SetItem; the panel does not work
        /// it out itself.
        /// </summary>
        private bool IsEquipped;

        public UILabel ItemName;
        public GameObject NoSelectedItemStub;
        public UILabel LabelInfo; 
        public UILabel LabelStats;
        public UILabel LabelSpecials;
        public UIButton ButtonFullInfo;

        public GameObject SellButton;
        public UILabel SellCostLabel;
        public UILabel SellCostLabel2;
        public GameObject EquipButton;
        public GameObject UnequipButton;
        public GameObject OpenButton;
        public GameObject MergeButton;

        public void OpenSeletedItemFullInfo()
        {
            if (SelectedItem == null) return;

            // Does nothing without a selection; otherwise the popup receives the item together
            // with its equipped flag.
            InventoryPanel.Instance.ShowInforPopUp(new ItemInfoPopUp.ItemInfoPopUpContext(SelectedItem, IsEquipped));
        }

        public void ResetItem()
        {
            SetItem(null, false);
        }

        public void SetItem(InventoryItem item, bool isEquipped)
        {
            // Both fields must be set before RefreshItemInfo, which reads them to fill the labels
            // and buttons.
            IsEquipped = isEquipped;
            SelectedItem = item;
            RefreshItemInfo();
            // The full-info button is disabled while nothing is selected.
            ButtonFullInfo.SetState(item == null ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal, true);
        }

        public static bool CanSellItem(InventoryItem item, bool isEquipped)
        {
            // Equipped items and items with no sell price cannot be sold.
            return item != null && !isEquipped && item.SellGoldAmount() > 0;
        }

        public static bool CanEquipItem(InventoryItem item, bool isEquipped)
        {
            if (item != null)
            {
                // ItemType is a set of flags tested with a bitwise and. An item with the
                // Upgradeable flag is judged by this rule alone, even if it also has the Potions
                // flag.
                if ((item.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
                    return !isEquipped;
                // A potion can be equipped only while it sits in no potion slot; types with
                // neither flag are never equippable.
                if ((item.Data.ItemType & InventoryItem.Type.Potions) != 0)
                    return PlayerInfo.ActiveHero.GetPotionEquippedSlot(item.Data.ItemId) == EquipmentSlot.PotionSlotType.None;
            }
            return false;
        }

        public static bool CanUnequipItem(InventoryItem item, bool isEquipped)
        {
            if (item != null)
            {
                if ((item.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
                    return isEquipped;
                if ((item.Data.ItemType & InventoryItem.Type.Potions) != 0)
                    return PlayerInfo.ActiveHero.GetPotionEquippedSlot(item.Data.ItemId) != EquipmentSlot.PotionSlotType.None;
            }
            return false;
        }

        public static bool CanOpenItem(InventoryItem item, bool isEquipped)
        {
            // Unlike the flag tests above, this compares the whole type, so only items whose type
            // equals Chest exactly qualify.
            return item != null && item.Data.ItemType == InventoryItem.Type.Chest;
        }

        public static bool CanUpgradeItem(InventoryItem item, bool isEquipped)
        {
            EquipmentItem equipment = item as EquipmentItem;
            // The as cast yields null for anything that is not an EquipmentItem, including a null
            // item.
            return equipment != null && equipment.IsUpgradeable && PlayerInfo.ActiveHero.CanUseBlacksmith();
        }

        public static bool CanDisassembleItem(InventoryItem item, bool isEquipped)
        {
            EquipmentItem equipment = item as EquipmentItem;
            // Rarity comparisons follow the enum's order, so only items ranked above Common can be
            // disassembled.
            return !isEquipped && equipment != null && equipment.Rarity > ItemsDB.Rarity.Common && PlayerInfo.ActiveHero.CanUseBlacksmith();
        }

        public static bool CanMergeItem(InventoryItem item, bool isEquipped)
        {
            // Resources can be merged only below Epic rarity, and only when the hero can use the
            // blacksmith.
            return item != null && !isEquipped && (item.Data.ItemType & InventoryItem.Type.Resources) != 0 && item.Rarity < ItemsDB.Rarity.Epic && PlayerInfo.ActiveHero.CanUseBlacksmith();
        }

        private void UpdateButtons()
        {
            // Each button is optional; only the ones assigned in the inspector are switched.
            if (SellButton)
                SellButton.SetActive(CanSellItem(SelectedItem, IsEquipped));
            if (EquipButton)
                EquipButton.SetActive(CanEquipItem(SelectedItem, IsEquipped));
            if (UnequipButton)
                UnequipButton.SetActive(CanUnequipItem(SelectedItem, IsEquipped));
            if (OpenButton)
                OpenButton.SetActive(CanOpenItem(SelectedItem, IsEquipped));
            if (MergeButton)
                MergeButton.SetActive(CanMergeItem(SelectedItem, IsEquipped));
        }

        private void RefreshItemInfo()
        {
            // Buttons are refreshed first, so they also update when the selection is cleared.
            UpdateButtons();
            if (SelectedItem == null)
            {
                ItemName.text = string.Empty;
                LabelInfo.gameObject.SetActive(false);
                LabelStats.gameObject.SetActive(false);
                LabelSpecials.gameObject.SetActive(false);
                NoSelectedItemStub.SetActive(true);

            }
            else
            {
                // The sell price is shown only for unequipped items, matching CanSellItem, and the
                // same text goes to both cost labels.
                if (!IsEquipped && SellCostLabel)
                {
                    var sellCostString = string.Format(CymeVik.Localization.LocalizedString("UI_INVENTORY_ITEM_SELL_ITEM_COST"), SelectedItem.SellGoldAmount());
                    SellCostLabel.text = sellCostString;
                    SellCostLabel2.text = sellCostString;
                }
                NoSelectedItemStub.SetActive(false);
                LabelInfo.gameObject.SetActive(true);
                LabelStats.gameObject.SetActive(true);

                LabelInfo.text = SelectedItem.DescriptionString;
                LabelStats.text = SelectedItem.StatsString;

                if ((SelectedItem.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
                {
                    EquipmentItem item = SelectedItem as EquipmentItem;
                    // The name is followed by the localized rarity in an NGUI color tag, e.g.
                    // "Sword ([c][FF8000FF]Rare[/c])" for a rarity color of (255, 128, 0, 255).
                    ItemName.text = string.Format("{0} ([c][{1}]{2}[/c])", SelectedItem.NameString, ItemsViewSettings.ColorToBBCString(ItemsViewSettings.Instance.GetSlotColorForItem(SelectedItem.Rarity)), CymeVik.Localization.LocalizedItemRarity(SelectedItem.Rarity));
                    LabelSpecials.gameObject.SetActive(true);
                    LabelSpecials.text = item.SpecialsString;
                }
                else
                {
                    ItemName.text = SelectedItem.NameString;
                    LabelSpecials.gameObject.SetActive(false);
                }
            }
        }

        public void OnSellButtonClick()
        {
            // Magic, Rare, Unique and Epic items ask for confirmation first, and SellItem is
            // passed as the popup's callback to receive the user's choice. Other rarities sell at
            // once.
            if(SelectedItem.Rarity == ItemsDB.Rarity.Magic ||
               SelectedItem.Rarity == ItemsDB.Rarity.Rare ||
               SelectedItem.Rarity == ItemsDB.Rarity.Unique ||
               SelectedItem.Rarity == ItemsDB.Rarity.Epic)
            {
                PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(
                    CymeVik.Localization.LocalizedString("UI_INVENTORY_ITEM_SELL_RARE_ITEM_CONFIRMATION_HEADER"), 
                    CymeVik.Localization.LocalizedString("UI_INVENTORY_ITEM_SELL_RARE_ITEM_CONFIRMATION_MESSAGE"),
                    SellItem));                
            }
            else
                SellItem(true);
        }

        private void SellItem(bool result)
        {
            if (result)
            {
                // The sale is a server request identified by the item's guid, and the storage view
                // is refreshed only when the request completes.
                ConnectionManager.Instance.SellItem(new SellItemContext(SelectedItem.ItemGuid, OnSellItemFinishedHandler));
            }
        }

        private void OnSellItemFinishedHandler(ConnectionHandlerContext context)
        {
            // The context is not read, so the storage is reloaded after every completed sell
            // request.
            InventoryPanel.Instance.RefreshStorage();
        }

        public void OnEquipButtonClick()
        {
            bool result = false;
            if ((SelectedItem.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
            {
                EquipmentItem equipmentItem = SelectedItem as EquipmentItem;
                // Slot None is passed for both item kinds. A failure, or an item that is neither
                // upgradeable nor a potion, leaves result false and shows the cannot-equip popup.
                result = InventoryPanel.Instance.EquipItem(equipmentItem, EquipmentSlot.SlotType.None);
            }
            else
                if ((SelectedItem.Data.ItemType & InventoryItem.Type.Potions) != 0)
                {
                    result = InventoryPanel.Instance.EquipPotion(SelectedItem.Data.ItemId, EquipmentSlot.PotionSlotType.None);
                }
            if (!result)
            {
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(
                    CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_HEADER"),
                    CymeVik.Localization.LocalizedString("UI_ERROR_POPUP_CANT_EQUIP_MESSAGE"),
                    null));
            }
        }

        public void OnUnequipButtonClick()
        {
            if (SelectedItem != null)
            {
                if ((SelectedItem.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
                {
                    EquipmentItem equipmentItem = SelectedItem as EquipmentItem;
                    if (equipmentItem != null && IsEquipped)
                    {
                        InventoryPanel.Instance.UnequipItem(equipmentItem);
                        return;
                    }
                }
                else if ((SelectedItem.Data.ItemType & InventoryItem.Type.Potions) != 0)
                {
                    EquipmentSlot.PotionSlotType slot = PlayerInfo.ActiveHero.GetPotionEquippedSlot(SelectedItem.Data.ItemId);
                    if (slot != EquipmentSlot.PotionSlotType.None)
                    {
                        // A potion is unequipped by putting null into the slot it currently
                        // occupies.
                        InventoryPanel.Instance.EquipPotion(null, slot);
                        return;
                    }
                }
            }
            // Reached when nothing was unequipped: there is no selection, an upgradeable item is
            // not marked equipped, a potion sits in no slot, or the item is of another type.
            Debug.LogError("Can't unequip - item is not equpped!");
        }

        public void OnOpenButtonClick()
        {
            // The same exact Chest test as in CanOpenItem guards the popup.
            if (SelectedItem != null && SelectedItem.Data.ItemType == InventoryItem.Type.Chest)
            {
                NavigationPanel.Instance.ChestPopup.ShowChestPopup(SelectedItem);
            }
        }

        public void  OnMergeButtonClick()
        {
            // Opens the blacksmith's resource merge view for the selected item.
            NavigationPanel.Instance.ShowBlacksmithOnMergeResources(SelectedItem);            
        }

    }

}
