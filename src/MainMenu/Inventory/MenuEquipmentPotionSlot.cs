/*
 * Hero potion slot that derives directly from BaseItemSlot. Every Observed* property reads the
 * active hero's equipped potion info for Slot afresh, so the slot follows hero data without
 * caching. Selection goes through SlotsManager, and dragging starts or ends a HeroPotions
 * transaction keyed by the potion id and this slot. Labels differ from the base: the count shows
 * whenever a potion is equipped, and a blackout covers slots whose potion has run out.
 */
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class MenuEquipmentPotionSlot : BaseItemSlot
    {
        public EquipmentSlot.PotionSlotType Slot;

        public GameObject EmptySlotView;
        public GameObject BlackoutView;

        public AudioClip GrabSound;
        public AudioClip PlaceSound;
        public AudioClip ErrorSound;

        public MenuEquipmentSlotsManager SlotsManager;

        public HeroStats.EquippedPotionInfo ObservedPotionInfo
        {
            get { return PlayerInfo.ActiveHero.GetEquippedPotionInfo(Slot); }
        }

        protected override string ObservedItemId
        {
            get
            {
                var info = ObservedPotionInfo;
                // Null info means no potion is equipped, which the base class treats as an empty
                // slot.
                return info != null ? info.PotionData.ItemId : null;
            }
        }

        protected override int ObservedItemCount
        {
            get
            {
                var info = ObservedPotionInfo;
                return info != null ? info.Count : 0;
            }
        }

        protected override int ObservedItemLevel
        {
            // Potions report no level, so the level label never appears.
            get { return 0; }
        }

        protected override ItemsDB.Rarity ObservedItemRarity
        {
            get
            {
                var info = ObservedPotionInfo;
                return info != null ? info.PotionData.Rarity : ItemsDB.Rarity.Common;
            }
        }

        protected override bool CanStartTransaction()
        {
            // Dragging is possible only when a potion id is equipped here.
            return !string.IsNullOrEmpty(ObservedItemId);
        }

        protected override void StartTransaction()
        {
            if (IsSelected)
            {
                Unselect();
            }

            NGUITools.PlaySound(GrabSound);

            // The context carries the potion id rather than an InventoryItem; when the context
            // holds no item, StorageTransaction.UpdateCursor takes the cursor view from that id.
            StorageTransaction.Start(new TransactionContext(ObservedItemId, StorageType.HeroPotions, Slot));
        }

        protected override void EndTransaction()
        {
            // Runs on the slot receiving the drop, so the end context names that slot and its own
            // potion.
            StorageTransaction.End(new TransactionContext(ObservedItemId, StorageType.HeroPotions, Slot));
        }

        /// <summary>
        /// Without a manager the slot is never selected and Select and Unselect do nothing;
        /// MenuEquipmentSlotsManager.Start assigns it.
        /// </summary>
        private bool IsSelected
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

        protected void Select()
        {
            if (SlotsManager == null)
            {
                return;
            }
            SlotsManager.SelectItem(Slot);
        }

        protected void Unselect()
        {
            if (SlotsManager == null)
            {
                return;
            }
            SlotsManager.UnselectItem(Slot);
        }

        protected void OnClick()
        {
            Select();
        }

        protected void OnDoubleClick()
        {
        }

        protected override void SetEmptyView(bool visibility)
        {
            base.SetEmptyView(visibility);

            if (EmptySlotView != null)
            {
                EmptySlotView.SetActive(visibility);
            }
        }

        /// <summary>
        /// Replaces the base labels entirely: unlike the base rule, a count of 0 or 1 is still
        /// shown while a potion is equipped.
        /// </summary>
        protected override void UpdateLabel()
        {
            bool notEmpty = ObservedPotionInfo != null;
            int count = notEmpty ? ObservedItemCount : 0;
            if (CountLabel != null)
            {
                if (notEmpty)
                {
                    CountLabel.text = count.ToString();
                    CountLabel.gameObject.SetActive(true);
                }
                else
                {
                    CountLabel.gameObject.SetActive(false);
                }
            }

            if (BlackoutView != null)
            {
                // An equipped potion with count 0 is dimmed, while an empty slot shows neither a
                // count nor the blackout.
                BlackoutView.SetActive(notEmpty && count <= 0);
            }

            if (SelectionView != null)
            {
                // Refreshed here because this class does not inherit ItemSlot's per-frame
                // selection update.
                SelectionView.SetActive(IsSelected);
            }
        }
    }
}
