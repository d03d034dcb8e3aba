/*
 * Lets the player combine a number of resources of one rarity into a single resource of the next
 * rarity. Selecting a resource from storage fills the input slot with the required count and the
 * output slot with one resource of rarity + 1, and shows the gold cost. The merge button checks
 * gold, the available count and the input slot's amounts before it sends the request by rarity.
 * When the server answers, the table is rebuilt and a resource of the same rarity is selected
 * again. The selected resource and the input adapter are written by selection and read by the
 * merge button.
 */
using Connection;
using System;
using CymeVik;
using MainMenu.ItemsEnumerable;
using UnityEngine;
using Object = UnityEngine.Object;
using MainMenu.Inventory;

public class BlacksmithMergeResources : BlacksmithContainerWithTable
{
    //======================================   Components  =====================================//

    private InventoryItem upgradingResource;
    /// <summary>
    /// Kept so that OnMergeButtonClick can read the input slot's context back through GetData(0).
    /// </summary>
    private ResourceInfoSlotAdapter inputSlotAdapter;

    public ResourceInfoSlot InputResourcesSlot;
    public ResourceInfoSlot OutputResourcesSlot;

    public UILabel GoldCostLabel;

    public GameObject ItemNotSelectedIndicator;
    public GameObject RewardsContainer;

    //======================================   Properties  =====================================//

    public override string ContainerName
    {
        get { return Localization.LocalizedString("UI_BLACKSMITH_MENU_MERGE_RESOURCES"); }
    }

    //======================================    Events    =====================================//

    public override void Show(Common.Operations.IExecutorOperationControl startAnimationControl, ItemTable table, SelectedItemInfo selectedItemInfo)
    {
        base.Show(startAnimationControl, table, selectedItemInfo);
        ConnectionManager.Instance.LogScreen("BlacksmithMergeRes");

        // Clearing the selection first shows the not-selected indicator and resets both slots
        // before the table caption is set.
        SetSelectItem(null);
        InitSlots();

        Table.TableCaption = Localization.LocalizedString("UI_BLACKSMITH_MERGE_RESOURCES_TABLE_CAPTION");
    }

    //===================================    Overrides   ======================================//

    protected override bool SelectOnlyAvailableInventoryItems()
    {
        return false;
    }

    protected override bool CheckItemOnSuitable(InventoryItem item, bool isFromStorage)
    {
        // Only items from storage are offered for merging, and any other source is rejected before
        // the type check.
        if (!isFromStorage)
            return false;

        // Epic and above are excluded because the merge output is Rarity + 1, and there is no
        // higher tier to produce.
        if (item.Data.ItemType == InventoryItem.Type.Resources && item.Rarity < ItemsDB.Rarity.Epic)
            return true;

        return false;
    }

    //======================================    Static    =====================================//

    public static bool CanBeMerged(ResourceItemData resData)
    {
        // Must stay in step with CheckItemOnSuitable, which applies the same Epic bound.
        return resData.Rarity < ItemsDB.Rarity.Epic;
    }

    //======================================    Events    =====================================//

    public override bool SetSelectItem(InventoryItem item)
    {
        if (!base.SetSelectItem(item))
            return false;

        // Any non-resource item, like null, leaves upgradingResource null and takes the
        // no-selection branch below.
        upgradingResource = item as ResourceItem;

        if (upgradingResource == null)
        {
            ItemNotSelectedIndicator.SetActive(true);
            RewardsContainer.SetActive(false);
            InitSlots();
        }
        else
        {
            ItemNotSelectedIndicator.SetActive(false);
            RewardsContainer.SetActive(true);

            // The per-rarity settings give both the gold price and how many input resources one
            // merge consumes. For example, if they give Gold 100 and ResourceCount 5 for rarity R,
            // the input slot shows 5 of R, the output shows 1 of R + 1, and the label reads 100.
            ItemsDB.MergeResourcesSettings mergeSettings = ItemsDB.GetMergeResourcesSettings(upgradingResource.Rarity);
            GoldCostLabel.text = mergeSettings.Gold.ToString();

            ResourceItemData smallestRes = ItemsDB.GetResourceItemData(upgradingResource.Rarity);
            ResourceItemData biggerRes = ItemsDB.GetResourceItemData(upgradingResource.Rarity + 1);

            InitSlots(new ResourceInfoSlotAdapter(smallestRes, mergeSettings.ResourceCount), new ResourceInfoSlotAdapter(biggerRes, 1));
        }

        return true;
    }

    private void InitSlots()
    {
        InitSlots(new ResourceInfoSlotAdapter(), new ResourceInfoSlotAdapter());
    }

    private void InitSlots(ResourceInfoSlotAdapter inputContext, ResourceInfoSlotAdapter outputContext)
    {
        inputSlotAdapter = inputContext;
        InputResourcesSlot.Init(inputContext, 0);
        OutputResourcesSlot.Init(outputContext, 0);

    }

    public void OnMergeButtonClick()
    {
        // Expects upgradingResource to have been set by SetSelectItem. Each failed check shows a
        // popup or logs a warning, then returns without contacting the server.
        ItemsDB.MergeResourcesSettings mergeSettings = ItemsDB.GetMergeResourcesSettings(upgradingResource.Rarity);

        if (mergeSettings.Gold > PlayerInfo.Instance.Gold)
        {
            // Confirming this popup opens the shop on its gold category.
            PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_MERGE_RESOURCES_POPUP_CAPTION"), Localization.LocalizedString("UI_NOT_ENOUGH_GOLD_MESSAGE"), result => { if (result) NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Gold); }));
            return;
        }

        int totalResCount = PlayerInfo.Inventory.GetAvailableResourceCount(upgradingResource.Rarity);

        if (totalResCount < mergeSettings.ResourceCount)
        {
            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_MERGE_RESOURCES_POPUP_CAPTION"), Localization.LocalizedString("UI_NOT_ENOUGH_RESOURCES_MESSAGE")));
            return;
        }

        // A second check on the slot's own figures: NecessaryAmount above TotalAmount blocks the
        // request even after the inventory count has passed.
        var inputRes = (ResourceInfoSlotAdapter.ResourceInfoSlotContext)inputSlotAdapter.GetData(0);
        if (inputRes == null)
        {
            ProccesError(ErrorCode.CantUpgradeItem);
            return;
        }

        if (inputRes.NecessaryAmount > inputRes.TotalAmount)
        {
            ProccesError(ErrorCode.CantUpgradeItem);
            return;
        }

        ConnectionManager.Instance.MergeResources(new MergeResourcesContext(upgradingResource.Rarity, OnMergeResounceDone));

    }

    protected void OnMergeResounceDone(ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            ProccesError(context.ErrorCode);
        }

        // The rarity is captured before the table is rebuilt, and -1 marks no selection so that
        // reselection is skipped.
        ItemsDB.Rarity rarity = upgradingResource != null ? upgradingResource.Rarity : (ItemsDB.Rarity)(-1);

        InitTable();

        if (rarity != (ItemsDB.Rarity)(-1))
        {
            // InitTable refreshes SuitableItems, so indexes are looked up again. Scanning from the
            // end selects every match and ends with the lowest index.
            for (int i = SuitableItems.Count - 1; i >= 0; --i)
            {
                InventoryItem item = SuitableItems[i];
                if (item != null && item.Rarity == rarity)
                    Table.SelectItemWithTotalIndex(i);
            }
        }
    }

    private void OnInventoryIsFullConfirmation(bool result)
    {
        if (result)
        {
            ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsFree");
            NavigationPanel.Instance.ShowInventory();
        }
        else
        {
            ConnectionManager.Instance.LogEvent("Menu", "MMNeedMoreSlotsCancel");
        }
    }

    /// <summary>
    /// Only logs a warning; no popup is shown and the screen state is left as it is.
    /// </summary>
    private void ProccesError(ErrorCode errorCode)
    {
        UnityEngine.Debug.LogWarning(string.Format("Resource merge failed: {0}", errorCode));
    }
}
