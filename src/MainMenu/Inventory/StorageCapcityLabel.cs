/*
 * Shows how many items the storage holds out of its capacity, refreshed every frame.
 */
using CymeVik;
using MainMenu;
using UnityEngine;

namespace MainMenu.Inventory
{
    public class StorageCapcityLabel : MonoBehaviourExt
    {
        public UILabel Label;
        public ItemsStorage Storage;

        protected void Awake()
        {
            CheckProperty(Label, "Label");
        }

        protected void Update()
        {
            // The Storage reference only decides whether counts are shown; the numbers themselves
            // come from InventoryPanel.
            if (Storage == null || !Storage.Enable)
            {
                Label.text = "--/--";
                return;
            }

            int current = InventoryPanel.Instance.StorageItemsCount;
            int capacity = InventoryPanel.Instance.StorageCapacity;
            // At or over capacity the limited text is used, as for 40 of 40 items, while 39 of 40
            // uses the normal text.
            Label.text = string.Format(current < capacity
             ? Localization.LocalizedString("UI_INVENTORY_TOTAL_CAPACITY")
             : Localization.LocalizedString("UI_INVENTORY_TOTAL_CAPACITY_LIMITED"), current, capacity);
        }
    }}
