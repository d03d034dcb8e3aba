/*
 * Screen for taking items apart. The shared table lists only inventory items the details panel
 * says can be disassembled. Picking one puts it in the slot and shows the button, and the button
 * opens the confirmation popup with the item and a close callback. When the popup closes, the slot
 * is emptied and the table is rebuilt from the current inventory.
 */
using Connection;
using CymeVik;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;
using UnityEngine;

/// <summary>
/// Takes an equipment item apart for resources, gold or crystals. Only unequipped items above
/// Common rarity are listed; the disassembly itself runs in DisassemblyApplyPopup.
/// </summary>
public class BlacksmithDisassemble : BlacksmithContainerWithTable
{
    //======================================   Components  =====================================//

    public InventoryItemSlot DisassemblingItemSlot;
    public UIButton DisassembleButton;
    public GameObject ItemNotSelectedIndicator;

    public DisassemblyApplyPopup DisassemblyPopup;

    private EquipmentItem disassemblingItem;

    //======================================   Properties  =====================================//

    public override string ContainerName
    {
        get { return Localization.LocalizedString("UI_BLACKSMITH_MENU_DISASSEMBLE_ITEM"); }
    }

    //===================================    Overrides   ======================================//

    public override void Show(Common.Operations.IExecutorOperationControl startAnimationControl, ItemTable table, SelectedItemInfo selectedItemInfo)
    {
        // The screen view is logged before base.Show, which fills the table.
        ConnectionManager.Instance.LogScreen("BlacksmithDisassemble");

        base.Show(startAnimationControl, table, selectedItemInfo);
        Table.TableCaption = Localization.LocalizedString("UI_BLACKSMITH_DISASSEMBLE_ITEM_TABLE_CAPTION");

        // Leaves the screen with an empty slot, the button hidden and the not-selected indicator
        // shown.
        SetSelectItem(null);
    }

    protected override bool CheckItemOnSuitable(InventoryItem item, bool isFromStorage)
    {
        // Worn items never qualify, because isFromStorage is false for them; only inventory items
        // reach the disassembly check.
        return isFromStorage && SelectedItemInfo.CanDisassembleItem(item, false);
    }

    public override bool SetSelectItem(InventoryItem item)
    {
        // An item the table does not list leaves the slot, button and indicator as they were.
        if (!base.SetSelectItem(item))
            return false;

        // A non-equipment item becomes null here, so it shows as nothing selected and the button
        // stays hidden.
        disassemblingItem = item as EquipmentItem;

        DisassemblingItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(disassemblingItem));
        DisassembleButton.gameObject.SetActive(disassemblingItem != null);
        ItemNotSelectedIndicator.SetActive(disassemblingItem == null);

        return true;
    }

    //======================================    Events    =====================================//

    public void OnDisassembleButtonClick()
    {
        // Guards against a click arriving while no item is selected.
        if (disassemblingItem == null)
            return;

        ConnectionManager.Instance.LogEvent("MainMenu", "DisassemblePressed");
        DisassemblyPopup.Show(new DisassemblyApplyContext(disassemblingItem, OnDisassemblyPopupClosed));
    }

    /// <summary>
    /// The item is gone once the popup closes, so the table is rebuilt without it.
    /// </summary>
    private void OnDisassemblyPopupClosed()
    {
        DisassemblingItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(null));
        InitTable();
    }
}
