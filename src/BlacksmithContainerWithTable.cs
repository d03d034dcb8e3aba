using System.Collections.Generic;
using Common.Operations;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;

/// <summary>
/// Blacksmith screen that lists the items it can work on in the shared table: first the items the
/// active hero wears, then the inventory's, each filtered by CheckItemOnSuitable. Picking an item
/// in the table selects it here and in the details panel.
/// </summary>
public abstract class BlacksmithContainerWithTable : BlacksmithContainer, IDataProvider
{
    protected readonly List<InventoryItem> SuitableItems = new List<InventoryItem>();

    private InventoryItem selectedItem;

    /// <summary>
    /// -1 while nothing is selected.
    /// </summary>
    public int SelectedItemGuid
    {
        get { return selectedItem != null ? selectedItem.ItemGuid : -1; }
    }

    public override void Show(IExecutorOperationControl startAnimationControl, ItemTable table, SelectedItemInfo selectedItemInfo)
    {
        base.Show(startAnimationControl, table, selectedItemInfo);
        Table.SelectionChanged += OnTableSelectionChanged;
    }

    public override void Hide(IExecutorOperationControl hideAnimationControl)
    {
        if (Table != null)
        {
            Table.SelectionChanged -= OnTableSelectionChanged;
        }
        base.Hide(hideAnimationControl);
    }

    /// <summary>
    /// Rebuilds the list from the hero and the inventory and shows it with nothing selected.
    /// </summary>
    protected override void InitTable()
    {
        SuitableItems.Clear();

        foreach (EquipmentSlot.SlotType slot in System.Enum.GetValues(typeof(EquipmentSlot.SlotType)))
        {
            if (slot == EquipmentSlot.SlotType.None)
            {
                continue;
            }
            EquipmentItem equipped = PlayerInfo.ActiveHero.EquippedItem(slot);
            if (equipped != null && CheckItemOnSuitable(equipped, false))
            {
                SuitableItems.Add(equipped);
            }
        }

        int inventoryCount = SelectOnlyAvailableInventoryItems() ? PlayerInfo.Inventory.AvailableItemsCount : PlayerInfo.Inventory.OccupiedSlotsCount;
        for (int i = 0; i < inventoryCount; i++)
        {
            InventoryItem item = PlayerInfo.Inventory[i];
            if (item != null && CheckItemOnSuitable(item, true))
            {
                SuitableItems.Add(item);
            }
        }

        Table.gameObject.SetActive(true);
        Table.Init(this);
        SetSelectItem(null);
    }

    public override void SelectItemWithGuid(int itemGuid)
    {
        if (itemGuid == -1)
        {
            return;
        }
        for (int i = 0; i < SuitableItems.Count; i++)
        {
            if (SuitableItems[i].ItemGuid == itemGuid)
            {
                Table.SelectItemWithTotalIndex(i);
                return;
            }
        }
    }

    /// <summary>
    /// Null clears the selection. Returns false, changing nothing, for an item the table does not
    /// list.
    /// </summary>
    public virtual bool SetSelectItem(InventoryItem item)
    {
        if (item != null && !SuitableItems.Contains(item))
        {
            return false;
        }

        selectedItem = item;
        if (SelectedItemInfo != null)
        {
            SelectedItemInfo.SetItem(item, item != null && PlayerInfo.ActiveHero.IsItemEquipped(item));
        }
        return true;
    }

    /// <summary>
    /// Whether the container can work on the item; isFromStorage is false for items the hero
    /// wears.
    /// </summary>
    protected abstract bool CheckItemOnSuitable(InventoryItem item, bool isFromStorage);

    /// <summary>
    /// True to leave out inventory items in slots the player has not bought.
    /// </summary>
    protected virtual bool SelectOnlyAvailableInventoryItems()
    {
        return true;
    }

    /// <summary>
    /// A separate copy of the item, for previews that must not touch the real one.
    /// </summary>
    protected EquipmentItem CreateDummyItem(EquipmentItem item)
    {
        var serialized = item.Serialize();
        return EquipmentItem.DeserializeEquipmentItem(ref serialized);
    }

    private void OnTableSelectionChanged(int totalIndex)
    {
        SetSelectItem(totalIndex >= 0 && totalIndex < SuitableItems.Count ? SuitableItems[totalIndex] : null);
    }

    //=====================    IDataProvider    =======================

    public int ItemsCount
    {
        get { return SuitableItems.Count; }
    }

    public object GetItem(int index)
    {
        return SuitableItems[index];
    }
}
