/*
 * Upgrades one equipment item by a level, paid with gold or crystals plus resources. Selecting an
 * item fills its slot, a preview one level higher, the resource requirement, both costs and the
 * gold success chance. The gold and crystal buttons run CheckCanUpgradeItem, start the progress
 * animation and send the request. The server answer sets the animation's outcome and, when the
 * request succeeds, raises UpgradeDone, rebuilds the table and reselects the item by guid.
 * upgradingItem is shared by selection, the buttons and the answer handler; a tutorial mask can
 * also be placed over an item's table slot.
 */
using Connection;
using System;
using System.Globalization;
using CymeVik;
using MainMenu.Inventory;
using MainMenu.ItemsEnumerable;
using UnityEngine;

public class BlacksmithUpgrade : BlacksmithContainerWithTable
{
    //======================================   Components  =====================================//

    public InventoryItemSlot UpgradingItemSlot;
    /// <summary>
    /// Shows the selected item one level higher, as a preview of the result.
    /// </summary>
    public InventoryItemSlot DummyItemSlot;
    public ResourceInfoSlot ResourcesSlot;

    public UILabel CristallsCostLabel;
    public UIButton CristallsButton;
    public UILabel GoldCostLabel;
    public UILabel GoldChanceLabel;
    public UIButton GoldButton;

    public GameObject ItemNotSelectedIndicator;

    public BlacksmithProgressAnimator ProgressAnimator;

    public GameObject TutorialFadeOutMaskTableSlot;

    /// <summary>
    /// Set by SetSelectItem. It is null when nothing or a non-equipment item is selected, and then
    /// both pay buttons return early.
    /// </summary>
    private EquipmentItem upgradingItem;

    //======================================    Events    =====================================//

    public event Action<EquipmentItem> UpgradeDone;

    //======================================   Properties  =====================================//

    public override string ContainerName
    {
        get { return Localization.LocalizedString("UI_BLACKSMITH_MENU_UPGRADE_ITEM"); }
    }

    //===================================    Overrides   ======================================//

    public override void Show(Common.Operations.IExecutorOperationControl startAnimationControl, ItemTable table, SelectedItemInfo selectedItemInfo)
    {
        ConnectionManager.Instance.LogScreen("BlacksmithUpgrade");
        
        base.Show(startAnimationControl, table, selectedItemInfo);
        Table.TableCaption = Localization.LocalizedString("UI_BLACKSMITH_UPGRADE_ITEM_TABLE_CAPTION");

        // Starts with no selection, which hides both pay buttons and shows the not-selected
        // indicator.
        SetSelectItem(null);
    }

    //===================================      Static    ======================================//

    public static bool CheckCanUpgradeItem(EquipmentItem upgradingItem, bool withCrystals, bool silent)
    {
        if (!upgradingItem.IsUpgradeable)
        {
            if (!silent)
            {
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_UPGRADE_ITEM_POPUP_CAPTION"), Localization.LocalizedString("UI_BLACKSMITH_UPGRADE_ITEM_CAN_UPGRADE_ITEM")));
            }

            return false;
        }

        ItemsDB.UpgradeSettings upgradeSettings = ItemsDB.GetUpgradeSettings(upgradingItem.Level);

        if (!withCrystals)
        {
            // The gold cost depends on both level and rarity. A cost of 0 or less counts as
            // unavailable, so the gold path fails however much gold the player has.
            int itemCost = upgradeSettings.Gold[upgradingItem.Rarity];
            if (itemCost <= 0 || PlayerInfo.Instance.Gold < itemCost)
            {
                if (!silent)
                {
                    PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_UPGRADE_ITEM_POPUP_CAPTION"), Localization.LocalizedString("UI_NOT_ENOUGH_GOLD_MESSAGE"), result => { if (result) NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Gold); }));
                }

                return false;
            }
        }
        else
        {
            int itemCost = upgradeSettings.Crystals;
            // Unlike gold, a crystal cost of exactly 0 passes; only a negative cost or too few
            // crystals fails.
            if (itemCost < 0 || PlayerInfo.Instance.Crystals < itemCost)
            {
                if (!silent)
                {
                    PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_UPGRADE_ITEM_POPUP_CAPTION"), Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"), result => { if (result) NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals); }));
                }

                return false;
            }
        }

        // The resource requirement uses the rarity from the level's settings, not the item's own
        // rarity.
        int totalResCount = PlayerInfo.Inventory.GetAvailableResourceCount(upgradeSettings.ResourceRarity);

        if (totalResCount < upgradeSettings.ResourceCount)
        {
            if (!silent)
            {
                PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_MERGE_RESOURCES_POPUP_CAPTION"), Localization.LocalizedString("UI_NOT_ENOUGH_RESOURCES_MESSAGE")));
            }

            return false;
        }

        return true;
    }

    public override bool SetSelectItem(InventoryItem item)
    {
        // If the base rejects the item, nothing here changes and false is returned.
        if (!base.SetSelectItem(item))
            return false;

        upgradingItem = item as EquipmentItem;

        // The item slot is filled even for a non-upgradeable item, while the rest of the panel is
        // cleared below.
        UpgradingItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(upgradingItem));

        if (upgradingItem != null && upgradingItem.IsUpgradeable)
        {
            ItemsDB.UpgradeSettings upgradeSettings = upgradingItem != null ? ItemsDB.GetUpgradeSettings(upgradingItem.Level) : null;
            // Each pay button is shown only when its cost is above zero.
            CristallsButton.gameObject.SetActive(upgradeSettings.Crystals > 0);
            CristallsCostLabel.text = upgradeSettings.Crystals.ToString(CultureInfo.InvariantCulture);
            int itemCost = upgradeSettings.Gold[upgradingItem.Rarity];
            GoldButton.gameObject.SetActive(itemCost > 0);
            // Chance is scaled by 100 for the format string, so 0.35 gives 35.
            GoldChanceLabel.text = string.Format(Localization.LocalizedString("UI_BLACKSMITH_UPGRADE_ITEM_SUCCESS_CHANCE"), upgradeSettings.Chance * 100f);
            GoldCostLabel.text = itemCost.ToString(CultureInfo.InvariantCulture);

            ResourceItemData smallestRes = ItemsDB.GetResourceItemData(upgradeSettings.ResourceRarity);
            ResourcesSlot.Init(new ResourceInfoSlotAdapter(smallestRes, upgradeSettings.ResourceCount));


            // The preview item comes from CreateDummyItem and then has its level raised by one
            // through HACK_SetLevel, so the dummy slot shows the next level.
            var dummyItem = (upgradingItem != null) ? CreateDummyItem(upgradingItem) : null;
            dummyItem.HACK_SetLevel(dummyItem.Level + 1);
            DummyItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(dummyItem));

            ItemNotSelectedIndicator.SetActive(false);
        }
        else
        {
            ResourcesSlot.Init(new ResourceInfoSlotAdapter());
            DummyItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(null));

            CristallsButton.gameObject.SetActive(false);
            GoldButton.gameObject.SetActive(false);

            ItemNotSelectedIndicator.SetActive(true);
        }

        return true;
    }

    public Transform SetFadeoutMaskToItem(int itemGuid)
    {
        // Looks the item up by guid in SuitableItems, whose index is used as the table's total
        // slot index. The first match found from the end decides the result.
        for (int i = SuitableItems.Count - 1; i >= 0; --i)
        {
            InventoryItem item = SuitableItems[i];

            if (item.ItemGuid == itemGuid)
            {
                Transform slotTransform = Table.GetSlotWithTotalIndex(i);

                if (slotTransform)
                {
                    TutorialFadeOutMaskTableSlot.SetActive(true);
                    // TransformPoint(Vector3.zero) gives the slot's world position, so the mask
                    // lands on the slot whatever its parents are.
                    TutorialFadeOutMaskTableSlot.transform.position = slotTransform.TransformPoint(Vector3.zero);

                    return slotTransform;
                }

                // If the matching item has no slot transform, the search stops and null is
                // returned.
                break;
            }
        }

        return null;
    }

    //===================================    Protected   ======================================//

    protected override bool CheckItemOnSuitable(InventoryItem item, bool isFromStorage)
    {
        EquipmentItem equipItem = item as EquipmentItem;

        // Any upgradeable equipment item qualifies, whether it comes from storage or not.
        return equipItem != null && equipItem.IsUpgradeable;
    }

    private void ShowProgressAnimation()
    {
        if (AudioManager.Instance)
        {
            AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.UpgradeItemAnimaionWork);
        }
        
        // The done handler is set before Show, so it is in place whenever the animation finishes.
        ProgressAnimator.onAnimationDoneHandler = OnProgressAnimationDone;
        ProgressAnimator.Show();
    }

    private void ShowProgressResultAnimation(bool success)
    {
        if (success)
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.UpgradeItemAnimaionSuccess);
            }
            ProgressAnimator.OnSuccess();
        }
        else
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.UpgradeItemAnimaionFailed);
            }
            ProgressAnimator.OnFailed();
        }
    }

    private void OnProgressAnimationDone()
    {
        // Hides the animator object once its finishing step has called back.
        ProgressAnimator.gameObject.SetActive(false);
    }


    private void UpdateAfterUpgrade()
    {
        // UpgradeDone subscribers receive the item before the slot and the table are reset.
        OnUpgradeDone(upgradingItem);

        // The guid is saved before the slot is cleared and the table rebuilt, because InitTable
        // refreshes SuitableItems and the indexes may shift. -1 marks no item.
        var upgradedItemGuid = upgradingItem != null ? upgradingItem.ItemGuid : -1;

        UpgradingItemSlot.Init(new SingleItemSlotAdapter<EquipmentItem>(null));

        InitTable();

        if (upgradedItemGuid != -1)
        {
            // Selects every entry with the saved guid, scanning from the end.
            for (int i = SuitableItems.Count - 1; i >= 0; --i)
            {
                InventoryItem item = SuitableItems[i];
                if (item.ItemGuid == upgradedItemGuid)
                    Table.SelectItemWithTotalIndex(i);
            }
        }
    }

    protected virtual void OnUpgradeDone(EquipmentItem upgradeItem)
    {
        if (UpgradeDone != null)
            UpgradeDone(upgradeItem);
    }

    //======================================    Events    =====================================//

    public void OnGoldButtonClick()
    {
        if (upgradingItem == null)
            return;

        ConnectionManager.Instance.LogEvent("MainMenu", "UpgradeWithGoldPressed");

        // The checks run with popups shown. The animation starts before the request is sent, and
        // the answer then sets its outcome.
        if (CheckCanUpgradeItem(upgradingItem, false, false))
        {
            ShowProgressAnimation();

            // false selects gold payment. OnUpgradeDone here binds to the ConnectionHandlerContext
            // overload, not to the virtual EquipmentItem one.
            ConnectionManager.Instance.UpgradeItem(new UpgradeItemContext(upgradingItem.ItemGuid, false, HeroStats.ScrollTypeNone, OnUpgradeDone));
        }
    }

    public void OnCristallsButtonClick()
    {
        if (upgradingItem == null)
            return;

        ConnectionManager.Instance.LogEvent("MainMenu", "UpgradeWithCrystalPressed");

        if (CheckCanUpgradeItem(upgradingItem, true, false))
        {
            ShowProgressAnimation();

            ConnectionManager.Instance.UpgradeItem(new UpgradeItemContext(upgradingItem.ItemGuid, true, HeroStats.ScrollTypeNone, OnUpgradeDone));
        }
    }

    /// <summary>
    /// A failed request ends the animation as failed and keeps the selection. A successful request
    /// can still report UpgradeSuccess as false, which plays the failure outcome but still
    /// refreshes the table.
    /// </summary>
    private void OnUpgradeDone(ConnectionHandlerContext answer)
    {
        // Expects the answer to be the UpgradeItemContext sent by the button handlers.
        var upgradeAnswer = answer as UpgradeItemContext;

        if (!answer.Success)
        {
            // The event name is picked from the answer's UpgradeSuccess and WithCristalls flags.
            ConnectionManager.Instance.LogEvent("MainMenu", upgradeAnswer.UpgradeSuccess ? (upgradeAnswer.WithCristalls ? "UpgradeWithCrystalsSuccess" : "UpgradeWithGoldSuccess") : (upgradeAnswer.WithCristalls ? "UpgradeWithCrystalsFailed" : "UpgradeWithGoldFailed"));
            Debug.LogError(string.Format("Upgrade with " + (upgradeAnswer.WithCristalls ? "crystals" : "gold") + " failed, server return error: {0}", answer.ErrorCode));

            PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_BLACKSMITH_UPGRADE_ITEM_POPUP_CAPTION"), Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE")));

            ShowProgressResultAnimation(false);

            return;
        }

        ShowProgressResultAnimation(upgradeAnswer.UpgradeSuccess);
        UpdateAfterUpgrade();
    }
}
