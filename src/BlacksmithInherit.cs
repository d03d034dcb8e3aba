/*
 * Inherit panel: each table pick goes through SetSelectItem, which updates the shared sourceItem
 * and targetItem fields, and RefreshInfo then redraws both slots and the two prices. A currency
 * button calls Inherit, which checks the player's balance and sends the request. OnInheritDone
 * clears both fields, rebuilds the table and selects the former target again. Show resets the
 * selection through SetSelectItem(null).
 */
using System.Globalization;
using Connection;
using CymeVik;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;
using UnityEngine;

/// <summary>
/// Moves the upgrade of one equipment item to another of the same kind. The first item picked in
/// the table is the source, the second the target; a pick after that starts over with a new
/// source. The price is the source level's inherit cost times the target tier's multiplier; with
/// gold the target loses StatsDB.InheritWithGoldLevelPenalty levels, with crystals none.
/// </summary>
public class BlacksmithInherit : BlacksmithContainerWithTable
{
    //======================================   Components  =====================================//

    public InventoryItemSlot SourceItemSlot;
    public InventoryItemSlot TargetItemSlot;

    public UILabel GoldCostLabel;
    public UIButton GoldButton;
    public UILabel CristallsCostLabel;
    public UIButton CristallsButton;

    public GameObject ItemNotSelectedIndicator;

    /// <summary>
    /// sourceItem always has a level above zero; targetItem is set only while sourceItem is set,
    /// differs from it and has the same ItemType.
    /// </summary>
    private EquipmentItem sourceItem;
    private EquipmentItem targetItem;

    //======================================   Properties  =====================================//

    public override string ContainerName
    {
        get { return Localization.LocalizedString("UI_BLACKSMITH_MENU_INHERIT_ITEMS"); }
    }

    //===================================    Overrides   ======================================//

    public override void Show(Common.Operations.IExecutorOperationControl startAnimationControl, ItemTable table, SelectedItemInfo selectedItemInfo)
    {
        ConnectionManager.Instance.LogScreen("BlacksmithInherit");

        base.Show(startAnimationControl, table, selectedItemInfo);
        Table.TableCaption = Localization.LocalizedString("UI_BLACKSMITH_INHERIT_ITEMS_TABLE_CAPTION");

        // Null takes the non-equipment branch of SetSelectItem, which clears any pair left from an
        // earlier visit, provided the base call accepts it.
        SetSelectItem(null);
    }

    protected override bool CheckItemOnSuitable(InventoryItem item, bool isFromStorage)
    {
        return item is EquipmentItem;
    }

    public override bool SetSelectItem(InventoryItem item)
    {
        if (!base.SetSelectItem(item))
            return false;

        EquipmentItem equipItem = item as EquipmentItem;
        if (equipItem == null)
        {
            sourceItem = null;
            targetItem = null;
        }
        else if (sourceItem == null || targetItem != null || equipItem == sourceItem)
        {
            // Only an upgraded item has a level to give away.
            sourceItem = equipItem.Level > 0 ? equipItem : null;
            targetItem = null;
        }
        else if (equipItem.Data.ItemType == sourceItem.Data.ItemType)
        {
            targetItem = equipItem;
        }

        RefreshInfo();
        return true;
    }

    //===================================    Private     ======================================//

    private int GetCost(bool withCrystals)
    {
        // With an InheritGoldCost of 75 and a tier multiplier of 1.5, the gold price is
        // CeilToInt(112.5) = 113.
        ItemsDB.UpgradeSettings settings = ItemsDB.GetUpgradeSettings(sourceItem.Level);
        float multiplier = ItemsDB.GetItemTierSettings(targetItem.EquipmentData.Tier).InheritCostMultiplier;
        return Mathf.CeilToInt((withCrystals ? settings.InheritCrystalsCost : settings.InheritGoldCost) * multiplier);
    }

    private void RefreshInfo()
    {
        SourceItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(sourceItem));
        TargetItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(targetItem));

        // Prices are computed only when both items are chosen, because GetCost reads both of them.
        bool ready = sourceItem != null && targetItem != null;
        ItemNotSelectedIndicator.SetActive(!ready);
        GoldButton.gameObject.SetActive(ready);
        CristallsButton.gameObject.SetActive(ready);
        if (ready)
        {
            GoldCostLabel.text = GetCost(false).ToString(CultureInfo.InvariantCulture);
            CristallsCostLabel.text = GetCost(true).ToString(CultureInfo.InvariantCulture);
        }
    }

    private void Inherit(bool withCrystals)
    {
        if (sourceItem == null || targetItem == null)
            return;

        int cost = GetCost(withCrystals);
        // The balance is checked here before the request is sent. When it falls short, a
        // confirmation is shown, and accepting it opens the shop in the category of the missing
        // currency.
        if ((withCrystals ? PlayerInfo.Instance.Crystals : PlayerInfo.Instance.Gold) < cost)
        {
            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_MENU_INHERIT_ITEMS"),
                Localization.LocalizedString(withCrystals ? "UI_NOT_ENOUGH_CRYSTALS_MESSAGE" : "UI_NOT_ENOUGH_GOLD_MESSAGE"),
                result => { if (result) NavigationPanel.Instance.ShowShopInCategory(withCrystals ? ItemsDB.ShopCategory.Crystals : ItemsDB.ShopCategory.Gold); }));
            return;
        }

        ConnectionManager.Instance.InheritItems(new InheritItemsContext(sourceItem.ItemGuid, targetItem.ItemGuid, withCrystals, OnInheritDone));
    }

    private void OnInheritDone(ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            Debug.LogError(string.Format("Inherit items failed, server returned error: {0}", context.ErrorCode));
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_MENU_INHERIT_ITEMS"), Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"), null));
        }

        // This runs after both success and failure. The target's guid is read before the fields
        // are cleared and is passed on after InitTable rebuilds the table; it is -1 when there was
        // no target.
        int targetGuid = targetItem != null ? targetItem.ItemGuid : -1;
        sourceItem = null;
        targetItem = null;
        InitTable();
        SelectItemWithGuid(targetGuid);
    }

    //======================================    Events    =====================================//

    public void OnGoldButtonClick()
    {
        Inherit(false);
    }

    public void OnCristallsButtonClick()
    {
        Inherit(true);
    }
}
