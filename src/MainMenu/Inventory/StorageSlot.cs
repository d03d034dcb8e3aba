/*
 * Grid cell of an ItemsStorage: it shows the entry Storage returns for Slot on the current page
 * and forwards selection and drag transactions to the storage. On top of the base count and level,
 * its labels add combat-point arrows plus blocked, unsuitable, minimum-level and equipped markers.
 */
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class StorageSlot : ItemSlot
    {
        public ItemsStorage Storage;
        public int Slot;

        public GameObject MoreCombatPointIcon;
        public GameObject LessCombatPointIcon;
        public GameObject BlockedStatusView;
        public GameObject NotSuitableIndicator;
        public GameObject EquippedIndicator;
        public UILabel MinLevelLabel;

        /// <summary>
        /// Active hero version for which the combat-point arrows were last computed; -1 forces a
        /// recompute.
        /// </summary>
        private int cachedCPHeroVersion = -1;

        protected override InventoryItem ObservedItem
        {
            get { return Storage != null ? Storage.GetItem(Slot) : null; }
        }

        /// <summary>
        /// Storage is used without a null check here and in the other selection and transaction
        /// members, so it must be assigned before these run.
        /// </summary>
        protected override bool IsSelected
        {
            get { return Storage.CheckSelection(Slot); }
        }

        protected override void Select()
        {
            Storage.SelectItem(Slot);
        }

        protected override void Unselect()
        {
            Storage.UnselectItem(Slot);
        }

        protected override void StartTransaction()
        {
            base.StartTransaction();

            Storage.StartTransaction(Slot);
        }

        protected override void EndTransaction()
        {
            Storage.EndTransaction(Slot);
        }

        protected override void OnObservedItemUpdated()
        {
            // A new item needs its own comparison, so the cached version is invalidated.
            cachedCPHeroVersion = -1;
            base.OnObservedItemUpdated();
        }

        protected override void UpdateLabel()
        {
            base.UpdateLabel();

            InventoryItem item = ObservedItem;
            EquipmentItem equipmentItem = item as EquipmentItem;

            if (MoreCombatPointIcon && LessCombatPointIcon)
            {
                if (equipmentItem == null)
                {
                    MoreCombatPointIcon.SetActive(false);
                    LessCombatPointIcon.SetActive(false);
                }
                else if (PlayerInfo.Instance.GetActiveHeroVersion() != cachedCPHeroVersion)
                {
                    // A positive diff means equipping would raise combat points and a negative one
                    // would lower them; zero hides both arrows.
                    int cpDiff = InventoryPanel.GetItemCPDiffIfEquip(equipmentItem);
                    MoreCombatPointIcon.SetActive(cpDiff > 0);
                    LessCombatPointIcon.SetActive(cpDiff < 0);
                    cachedCPHeroVersion = PlayerInfo.Instance.GetActiveHeroVersion();
                }
            }

            if (BlockedStatusView)
            {
                // Shown whenever the storage reports this slot index as unavailable, even for an
                // empty slot.
                BlockedStatusView.SetActive(!Storage.CheckSlotAvailable(Slot));
            }

            if (NotSuitableIndicator)
            {
                // Empty slots never show the not-suitable marker.
                NotSuitableIndicator.SetActive(item != null && !PlayerInfo.ActiveHero.IsSuitableItem(item.Data));
            }

            if (MinLevelLabel)
            {
                PotionItem potionItem = item as PotionItem;

                // Equipment and potions read their own minimum level; other items count as 0,
                // which never exceeds the hero level.
                int minLevel = (equipmentItem != null)
                    ? equipmentItem.EquipmentData.MinLevel
                    : (potionItem != null ? potionItem.PotionData.MinLevel : 0);
                // The label appears only when MinLevel is above the hero's level and reads one
                // more than MinLevel, e.g. MinLevel 4 with a level 3 hero shows "5".
                MinLevelLabel.gameObject.SetActive(minLevel > PlayerInfo.ActiveHero.Level);
                MinLevelLabel.text = (minLevel + 1).ToString();
            }

            if (EquippedIndicator)
            {
                EquippedIndicator.SetActive(item != null && PlayerInfo.ActiveHero.IsItemEquipped(item));
            }
        }

        protected void OnDoubleClick()
        {
            // Fetched afresh from the storage rather than taken from cachedItem.
            InventoryItem item = Storage != null ? Storage.GetItem(Slot) : null;
            if (Storage == null || item == null)
            {
                return;
            }

            //Not a big crap here,  we just don't want to create separate fields for holding
            //bool value "Hero storage or not", so just calculate it from storage type;
            bool heroStorage = (Storage.StorageType == StorageType.Hero || Storage.StorageType == StorageType.HeroPotions);
            InventoryPanel.Instance.ShowInforPopUp(new ItemInfoPopUp.ItemInfoPopUpContext(item, heroStorage));
        }
    }
}
