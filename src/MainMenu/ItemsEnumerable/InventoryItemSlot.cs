/*
 * Draws one inventory slot: item count, upgrade level, selection state, "not suitable" and
 * "equipped" markers and a minimum-level label. It builds on the ItemSlot cycle, reading the item
 * from CachedContext, the snapshot ItemSlot takes from the data provider, while ObservedItemId
 * reads the live provider value. UpdateInfo runs every frame and recomputes each optional label
 * only when that label is assigned, using the active hero for suitability, level and equipped
 * checks. SetEmptyView toggles the same set of decorations off for an empty slot and back on
 * otherwise.
 */
using System;
using System.Globalization;
using UnityEngine;



namespace MainMenu.ItemsEnumerable
{
  public class InventoryItemSlot : BaseInventoryItemSlot
  {
    public GameObject SelectionView;
    public GameObject NotSuitableIndicator;
    public GameObject EquippedIndicator;
    public UILabel CountLabel;
    public UILabel LevelLabel;
    public UILabel MinLevelLabel;

    /// <summary>
    /// The cast requires the provider to supply InventoryItem objects for this slot.
    /// </summary>
    protected InventoryItem CachedItem { get { return (InventoryItem)this.CachedContext; } }
    protected override string ItemId { get { return CachedItem.Data.ItemId; } }

    protected override string ObservedItemId { get { return ((InventoryItem)this.ObservedContext).Data.ItemId; } }

    protected virtual int ItemCount
    {
      get
      {
        return CachedItem.Count;
      }
    }

    private int GetItemLevel()
    {
      InventoryItem item = CachedItem;
      // ItemType is a bit mask, so the Upgradeable test is a bit test, and items with that bit are
      // read as EquipmentItem.
      if (item != null && (item.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
      {
        return (item as EquipmentItem).Level;
      }
      // A zero result means no level, which UpdateInfo treats as hiding the level label.
      return 0;
    }

    private int GetMinLevelToEquip()
    {
      InventoryItem item = CachedItem;
      if (item != null && (item.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
      {
        return (item as EquipmentItem).EquipmentData.MinLevel;
      }
      else if (item != null && (item.Data.ItemType & InventoryItem.Type.Potions) != 0)
      {
        return (item as PotionItem).PotionData.MinLevel;
      }
      return 0;
    }
    /// <summary>
    /// An empty slot reports Common rarity instead of failing on a null item.
    /// </summary>
    protected override ItemsDB.Rarity ItemRarity { get { return CachedItem != null ? CachedItem.Rarity : ItemsDB.Rarity.Common; } }


    /// <summary>
    /// visibility true means the slot is empty, so every optional decoration is hidden; false shows
    /// them again for UpdateInfo to refine.
    /// </summary>
    protected override void SetEmptyView(bool visibility)
    {
      base.SetEmptyView(visibility);

      if (CountLabel != null)
        CountLabel.gameObject.SetActive(!visibility);

      if (LevelLabel != null)
        LevelLabel.gameObject.SetActive(!visibility);

      if (SelectionView != null)
        SelectionView.SetActive(!visibility);

      if (NotSuitableIndicator != null)
        NotSuitableIndicator.SetActive(!visibility);

      if (MinLevelLabel != null)
        MinLevelLabel.gameObject.SetActive(!visibility);

      if (EquippedIndicator != null)
        EquippedIndicator.SetActive(!visibility);
    }

    protected override void UpdateInfo()
    {
      var item = CachedItem;
      // An empty slot is left to SetEmptyView, so nothing here is updated.
      if (item == null)
        return;

      // обновляем количество предметов
      if (CountLabel != null)
      {
        var count = ItemCount;
        // Counts of 0 and 1 hide the label; only stacks, such as 5, show a number.
        if (count > 1)
        {
          CountLabel.text = count.ToString(CultureInfo.InvariantCulture);
          CountLabel.gameObject.SetActive(true);
        }
        else
        {
          CountLabel.gameObject.SetActive(false);
        }
      }

      // обновляем текущий уровень предмета
      if (LevelLabel)
      {
        var level = GetItemLevel();
        if (level > 0)
        {
          // A level of 3 is shown as "+3"; level 0, including all non-upgradeable items, hides the
          // label.
          LevelLabel.text = "+" + level.ToString(CultureInfo.InvariantCulture);
          LevelLabel.gameObject.SetActive(true);
        }
        else
        {
          LevelLabel.gameObject.SetActive(false);
        }
      }
      
      // обновляем индикатор "выбран ли предмет"
      if (SelectionView)
        SelectionView.SetActive(IsSelected);

      // обновляем индикатор "Этот предмет не подходит"
      if (NotSuitableIndicator)
        NotSuitableIndicator.SetActive(CachedItem != null && !PlayerInfo.ActiveHero.IsSuitableItem(CachedItem.Data));

      // обновляем индикатор "минимальный уровень, для одевания"
      if (MinLevelLabel != null)
      {
        var minLvlToEquip = GetMinLevelToEquip();
        // Visible only while the hero's level is below the requirement, for example hero level 4
        // against MinLevel 9.
        MinLevelLabel.gameObject.SetActive(PlayerInfo.ActiveHero.Level < minLvlToEquip);

        // The displayed number is one above minLvlToEquip, so MinLevel 9 reads "10".
        MinLevelLabel.text = (minLvlToEquip + 1).ToString();
      }

      // обновляем индикатор "Одет"
      if (EquippedIndicator)
        EquippedIndicator.SetActive(CachedItem != null && PlayerInfo.ActiveHero.IsItemEquipped(CachedItem));
    }
  }
}
