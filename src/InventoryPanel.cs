using System;
using Connection;
using MainMenu.Inventory;
using UnityEngine;

/// <summary>
/// Inventory screen: the backpack, the hero's equipment and potion slots, the selected item's
/// details and the hero stats preview. One selection at a time, either in the backpack or on the
/// hero; the stats preview shows what equipping the selected backpack item would change.
/// </summary>
public class InventoryPanel : MainMenuPanelBase
{
    public static InventoryPanel Instance { get; private set; }

    public ItemsStorage Backpack;
    public MenuEquipmentSlotsManager EquipmentSlotsManager;
    public SelectedItemInfo SelectedItemInfo;
    public HeroSummaryStatsInfo HeroStatsContainer;

    public GameObject TutorialFadeOutMaskSlot;

    /// <summary>
    /// The storage whose selection the details panel follows; the inventory screen has only the
    /// backpack.
    /// </summary>
    public ItemsStorage ItemsStorage
    {
        get { return Backpack; }
    }

    public int StorageItemsCount
    {
        get { return PlayerInfo.Inventory.OccupiedSlotsCount; }
    }

    public int StorageCapacity
    {
        get { return PlayerInfo.Inventory.AvailableSlotsCount; }
    }

    public bool Enable
    {
        get { return Backpack != null && Backpack.Enable; }
    }

    public int CurrentPage
    {
        get { return Backpack.CurrentPage; }
    }

    public int PageCount
    {
        get { return Backpack.PageCount; }
    }

    protected void Awake()
    {
        Instance = this;
    }

    protected void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public override void Show()
    {
        base.Show();

        ConnectionManager.Instance.LogScreen("Inventory");

        HeroAvatarManager.Instance.InventoryAvatar.SetHeroModel(new ActiveHeroStatsProvider());
        Backpack.ApplyFilter(InventoryItem.Type.All);
        EquipmentSlotsManager.UnselectItem(false);
        RefreshCompareInfo(null, -1, EquipmentSlot.SlotType.None, null);
    }

    public override void Hide()
    {
        HideFadeoutMaskToItem();
        if (HeroAvatarManager.Instance)
        {
            HeroAvatarManager.Instance.InventoryAvatar.ClearHeroModel();
        }

        base.Hide();
    }

    public void NextPage()
    {
        Backpack.NextPage();
    }

    public void PreviousPage()
    {
        Backpack.PreviousPage();
    }

    public void RefreshHeroModel()
    {
        HeroAvatarManager.Instance.InventoryAvatar.RefreshHeroModel();
    }

    /// <summary>
    /// Re-reads the backpack after the inventory changed; the backpack selection is dropped since
    /// its item may be gone.
    /// </summary>
    public void RefreshStorage()
    {
        Backpack.Refresh();
        Backpack.UnselectItem(true);
        EquipmentSlotsManager.ForceUpdateAllSlots();
        RefreshHeroModel();
    }

    public void RefreshCompareInfoFromStorage(InventoryItem item, int storageIndex)
    {
        EquipmentSlotsManager.UnselectItem(false);
        RefreshCompareInfo(item, storageIndex, EquipmentSlot.SlotType.None, item as EquipmentItem);
    }

    public void RefreshCompareInfoFromHero(InventoryItem item, EquipmentSlot.SlotType slot)
    {
        Backpack.UnselectItem(false);
        RefreshCompareInfo(item, -1, slot, null);
    }

    /// <summary>
    /// Shows the item in the details panel (equipped when it was not taken from the backpack) and
    /// previews the hero with previewItem equipped; null everywhere clears both.
    /// </summary>
    public void RefreshCompareInfo(InventoryItem item, int storageIndex, EquipmentSlot.SlotType heroSlot, EquipmentItem previewItem)
    {
        bool isEquipped = item != null && (storageIndex < 0 || PlayerInfo.ActiveHero.IsItemEquipped(item));
        SelectedItemInfo.SetItem(item, isEquipped);

        if (previewItem != null && PlayerInfo.ActiveHero.IsSuitableItem(previewItem.Data) && !PlayerInfo.ActiveHero.IsItemEquipped(previewItem))
        {
            HeroStatsContainer.UpdateStats(previewItem, GetSlotToEquip(previewItem));
        }
        else
        {
            HeroStatsContainer.UpdateStats(null, EquipmentSlot.SlotType.None);
        }
    }

    public void ShowInforPopUp(ItemInfoPopUp.ItemInfoPopUpContext context)
    {
        PopupWindowManager.Instance.ItemInfoPopup.Show(context);
    }

    public void OpenBuyInvetorySlotPopup()
    {
        PopupWindowManager.Instance.BuyInvetorySlotPopup.Show(new BuyInvetorySlotPopup.PopupContext());
    }

    /// <summary>
    /// Sends the equip request; with SlotType.None the item goes to its own slot. Returns false,
    /// sending nothing, when the hero can't wear the item there.
    /// </summary>
    public bool EquipItem(EquipmentItem item, EquipmentSlot.SlotType slot)
    {
        if (item == null)
        {
            return false;
        }
        if (slot == EquipmentSlot.SlotType.None)
        {
            slot = GetSlotToEquip(item);
        }
        if (slot == EquipmentSlot.SlotType.None || !PlayerInfo.ActiveHero.CanEquipItem(item, slot))
        {
            return false;
        }

        StorageTransaction.DoEquipItem(item, slot);
        return true;
    }

    /// <summary>
    /// A null id empties the slot. With PotionSlotType.None the potion goes to the slot that
    /// already holds it, else to the first empty one, else to the first slot. Returns false,
    /// sending nothing, when the hero can't use the potion.
    /// </summary>
    public bool EquipPotion(string potionItemId, EquipmentSlot.PotionSlotType slot)
    {
        if (!PlayerInfo.ActiveHero.CanEquipPotion(potionItemId))
        {
            return false;
        }

        if (slot == EquipmentSlot.PotionSlotType.None)
        {
            if (string.IsNullOrEmpty(potionItemId))
            {
                return false;
            }
            slot = PlayerInfo.ActiveHero.GetPotionEquippedSlot(potionItemId);
            if (slot == EquipmentSlot.PotionSlotType.None)
            {
                slot = EquipmentSlot.PotionSlotType.Bottle1;
                foreach (EquipmentSlot.PotionSlotType potionSlot in Enum.GetValues(typeof(EquipmentSlot.PotionSlotType)))
                {
                    if (potionSlot != EquipmentSlot.PotionSlotType.None && string.IsNullOrEmpty(PlayerInfo.ActiveHero.EquippedPotionId(potionSlot)))
                    {
                        slot = potionSlot;
                        break;
                    }
                }
            }
        }

        StorageTransaction.DoEquipPotion(potionItemId, slot);
        return true;
    }

    public void UnequipItem(EquipmentItem item)
    {
        if (item == null)
        {
            return;
        }

        if (AudioManager.Instance)
        {
            AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemDrop);
        }
        ConnectionManager.Instance.UnequipItem(new UnequipItemContext(item.ItemGuid, OnUnequipFinished));
    }

    private void OnUnequipFinished(ConnectionHandlerContext context)
    {
        if (!context.Success)
        {
            Debug.LogError(string.Format("Unequip error:{0}", context.ErrorCode));
            return;
        }

        RefreshHeroModel();
        Backpack.Refresh();
        EquipmentSlotsManager.UnselectItem(false);
        RefreshCompareInfo(null, -1, EquipmentSlot.SlotType.None, null);
    }

    /// <summary>
    /// True when an available backpack item would raise the hero's combat points.
    /// </summary>
    public bool HasMorePowerfulItems()
    {
        for (int i = 0, n = PlayerInfo.Inventory.AvailableItemsCount; i < n; i++)
        {
            EquipmentItem item = PlayerInfo.Inventory[i] as EquipmentItem;
            if (item != null && GetItemCPDiffIfEquip(item) > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Combat points the active hero would gain (or lose, if negative) by equipping the item in
    /// the slot EquipItem would choose; 0 for an item he wears or can't wear.
    /// </summary>
    public static int GetItemCPDiffIfEquip(EquipmentItem item)
    {
        HeroStats hero = PlayerInfo.ActiveHero;
        if (item == null || hero.IsItemEquipped(item))
        {
            return 0;
        }
        EquipmentSlot.SlotType slot = GetSlotToEquip(item);
        if (slot == EquipmentSlot.SlotType.None || !hero.CanEquipItem(item, slot))
        {
            return 0;
        }

        HeroStats dummy = PlayerInfo.Instance.GetDummyHeroInfo();
        dummy.Dummy_EquipItem(item, slot);
        return dummy.CombatPoints - hero.CombatPoints;
    }

    /// <summary>
    /// The item's own slot; a ring goes to Rings2 only when Rings1 is taken and Rings2 is free.
    /// </summary>
    private static EquipmentSlot.SlotType GetSlotToEquip(EquipmentItem item)
    {
        EquipmentSlot.SlotType slot = EquipmentSlot.GetSlotTypeForItem(item.Data.ItemType);
        if (slot == EquipmentSlot.SlotType.Rings1 && PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Rings1) != null && PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Rings2) == null)
        {
            slot = EquipmentSlot.SlotType.Rings2;
        }
        return slot;
    }

    /// <summary>
    /// Turns the backpack to the page of the first item the checker accepts and puts the tutorial
    /// mask on its slot. Returns the slot, or null when no such item is shown.
    /// </summary>
    public Transform SetFadeoutMaskToItem(Func<InventoryItem, bool> checker)
    {
        int page = Backpack.GetPageForItem(checker);
        if (page < 0)
        {
            return null;
        }
        Backpack.SetCurrentPage(page);

        Transform slotTransform = Backpack.GetSlotTransformForItemOnPage(checker);
        if (slotTransform != null && TutorialFadeOutMaskSlot != null)
        {
            TutorialFadeOutMaskSlot.SetActive(true);
            TutorialFadeOutMaskSlot.transform.position = slotTransform.TransformPoint(Vector3.zero);
        }
        return slotTransform;
    }

    public void HideFadeoutMaskToItem()
    {
        if (TutorialFadeOutMaskSlot != null)
        {
            TutorialFadeOutMaskSlot.SetActive(false);
        }
    }
}
