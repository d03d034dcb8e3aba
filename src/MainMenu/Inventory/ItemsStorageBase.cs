/*
 * Paged grid of slots. Start builds Rows × Columns slot objects from Template once, and the same
 * slots then show different entries of Items depending on CurrentPage. A slot index maps to an
 * Items index through GetTotalIndex, and GetItem returns null past the end of the list. Subclasses
 * provide capacity and per-slot initialisation.
 */
using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.Inventory
{
    public abstract class ItemsStorageBase<TSlot> : MonoBehaviourExt where TSlot : BaseItemSlot
    {
        private int currentPage = 0;

        public GameObject Template;

        public UIWidget Background;

        //Settings
        public int Rows = 4;

        public int Columns = 4;

        public int Spacing = 128;

        public int Padding = 10;

        //Properties
        public bool Enable { get; protected set; }

        public int CountSlotsOnPage
        {
            get { return Rows*Columns; }
        }

        public int PageCount
        {
            // One extra position is counted, so a full page is followed by an empty one. With 16
            // slots per page, 15 items give 1 page, 16 items give 2, and an empty list still gives
            // 1.
            get { return Mathf.CeilToInt((float) (Items.Count + 1)/CountSlotsOnPage); }
        }

        public int CurrentPage
        {
            get { return currentPage; }
            protected set { currentPage = value; }
        }

        //Methods
        public virtual bool NextPage()
        {
            // Returns false instead of moving past the last page, leaving CurrentPage unchanged.
            if (currentPage >= PageCount - 1)
                return false;

            currentPage++;
            return true;
        }

        public virtual bool PreviousPage()
        {
            if (currentPage <= 0)
                return false;

            currentPage--;
            return true;
        }

        public virtual bool SetCurrentPage(int page)
        {
            // Rejects pages outside 0..PageCount-1 and keeps the current page.
            if (page < 0 || page >= PageCount)
                return false;

            currentPage = page;
            return true;
        }

        //Implementation
        protected readonly System.Collections.Generic.List<TSlot> Slots = new System.Collections.Generic.List<TSlot>();

        protected readonly System.Collections.Generic.List<InventoryItem> Items =
            new System.Collections.Generic.List<InventoryItem>();

        //For serialize
        protected ItemsStorageBase()
        {
        }

        public InventoryItem GetItem(int slot)
        {
            return GetItemFromCurrentPage(slot);
        }

        private InventoryItem GetItemFromCurrentPage(int slot)
        {
            // Any slot past the end of Items reads as empty.
            if (GetTotalIndex(slot) >= Items.Count)
            {
                return null;
            }

            return Items[GetTotalIndex(slot)];
        }

        public int GetTotalIndex(int slot)
        {
            // Example: with 16 slots per page, slot 3 on page 2 is item 35.
            return slot + CountSlotsOnPage*currentPage;
        }

        public int GetTotalPage(int totalSlotIndex)
        {
            // Inverse page lookup, e.g. total index 35 with 16 slots per page is page 2.
            return totalSlotIndex/CountSlotsOnPage;
        }

        protected virtual void Start()
        {
            CreateStorage();
        }

        private void CreateStorage()
        {
            if (Template != null)
            {
                int index = 0;

                Bounds bounds = new Bounds();

                for (int row = 0; row < Rows; row++)
                {
                    for (int col = 0; col < Columns; col++)
                    {
                        // Slots are created row by row, so index = row × Columns + col.
                        GameObject slotGO = NGUITools.AddChild(gameObject, Template);

                        Transform slotTransform = slotGO.transform;
                        // Each slot is centred in its cell, with rows growing downward; Padding 10
                        // and Spacing 128 put the first slot at (74, -74).
                        slotTransform.localPosition = new Vector3(Padding + (col + 0.5f)*Spacing,
                            -Padding - (row + 0.5f)*Spacing, 0);

                        TSlot slot = slotGO.GetComponent<TSlot>();
                        if (slot != null)
                        {
                            InitSlot(slot, index);
                        }

                        // Added even when the template lacks a TSlot component, so list positions
                        // stay aligned with slot indices.
                        Slots.Add(slot);

                        // Tracks the far corner of each cell plus a margin. With the default 4×4,
                        // Padding 10 and Spacing 128, the last corner is (532, -532); since the
                        // bounds start at the origin, the size is 532 × 532.
                        bounds.Encapsulate(new Vector3(Padding*2 + (col + 1)*Spacing, -Padding*2 - (row + 1)*Spacing, 0));

                        index++;
                    }
                }

                if (Background != null)
                {
                    // The background is stretched through its scale to cover the whole grid.
                    Background.transform.localScale = bounds.size;
                }
            }
        }

        protected abstract int GetStorageCapacity();

        protected abstract void InitSlot(TSlot slot, int slotIndex);
    }
}
