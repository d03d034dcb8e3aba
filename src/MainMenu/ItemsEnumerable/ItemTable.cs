using System;
using System.Collections.Generic;
using UnityEngine;

namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// Paged grid of slots over the items of an IDataProvider. Slot indexes are local to the current
  /// page, item ("total") indexes run across all pages. At most one item is selected; selection
  /// changes are reported with the item's total index, or -1 when nothing is selected.
  /// </summary>
  public class ItemTable : MonoBehaviourExt, IItemStorage
  {
    public ItemSlot Template;
    public UILabel CaptionLabel;

    public int Rows = 3;
    public int Columns = 4;
    public int Spacing = 128;
    public int Padding = 10;

    public event Action<int> SelectionChanged;

    private readonly List<ItemSlot> slots = new List<ItemSlot>();
    private IDataProvider dataProvider;
    private int currentPage;
    private int selectedIndex = -1;

    /// <summary>
    /// Set while the table has items to show.
    /// </summary>
    public bool Enable
    {
      get { return dataProvider != null; }
    }

    public string TableCaption
    {
      get { return CaptionLabel != null ? CaptionLabel.text : string.Empty; }
      set
      {
        if (CaptionLabel != null)
          CaptionLabel.text = value;
      }
    }

    public int CountSlotsOnPage
    {
      get { return Rows * Columns; }
    }

    public int ItemsCount
    {
      get { return dataProvider != null ? dataProvider.ItemsCount : 0; }
    }

    /// <summary>
    /// At least one page, so an empty table still shows page 1 of 1.
    /// </summary>
    public int PageCount
    {
      get { return Mathf.Max(1, Mathf.CeilToInt((float)ItemsCount / CountSlotsOnPage)); }
    }

    public int CurrentPage
    {
      get { return currentPage; }
    }

    /// <summary>
    /// Shows the provider's items from the first page with nothing selected; null empties the
    /// table.
    /// </summary>
    public void Init(IDataProvider provider)
    {
      dataProvider = provider;
      currentPage = 0;
      selectedIndex = -1;

      CreateSlots();
      for (int i = 0; i < slots.Count; i++)
      {
        if (slots[i] != null)
          slots[i].Init(this, i);
      }
    }

    public bool NextPage()
    {
      if (currentPage >= PageCount - 1)
        return false;
      currentPage++;
      return true;
    }

    public bool PreviousPage()
    {
      if (currentPage <= 0)
        return false;
      currentPage--;
      return true;
    }

    public int GetTotalIndex(int slotIndex)
    {
      return slotIndex + CountSlotsOnPage * currentPage;
    }

    /// <summary>
    /// Turns to the item's page and returns its slot, or null for an index outside the items.
    /// </summary>
    public Transform GetSlotWithTotalIndex(int totalIndex)
    {
      if (totalIndex < 0 || totalIndex >= ItemsCount)
        return null;

      currentPage = totalIndex / CountSlotsOnPage;
      int slotIndex = totalIndex % CountSlotsOnPage;
      return slotIndex < slots.Count && slots[slotIndex] != null ? slots[slotIndex].transform : null;
    }

    /// <summary>
    /// Selects the item and turns to its page; an index outside the items is ignored.
    /// </summary>
    public void SelectItemWithTotalIndex(int totalIndex)
    {
      if (totalIndex < 0 || totalIndex >= ItemsCount)
        return;

      currentPage = totalIndex / CountSlotsOnPage;
      selectedIndex = totalIndex;
      OnSelectionChanged();
    }

    public void UnselectItem()
    {
      if (selectedIndex < 0)
        return;
      selectedIndex = -1;
      OnSelectionChanged();
    }

    //=====================    IItemStorage    =======================

    public virtual object GetData(int slotIndex)
    {
      int totalIndex = GetTotalIndex(slotIndex);
      return totalIndex < ItemsCount ? dataProvider.GetItem(totalIndex) : null;
    }

    public void Select(int slotIndex)
    {
      if (AudioManager.Instance)
        AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.ItemSelect);

      int totalIndex = GetTotalIndex(slotIndex);
      // A click on an empty slot clears the selection.
      if (totalIndex >= ItemsCount || dataProvider.GetItem(totalIndex) == null)
        UnselectItem();
      else
        SelectItemWithTotalIndex(totalIndex);
    }

    public void Unselect(int slotIndex)
    {
      if (selectedIndex >= 0 && selectedIndex == GetTotalIndex(slotIndex))
        UnselectItem();
    }

    public virtual bool IsSelect(int slotIndex)
    {
      return selectedIndex >= 0 && selectedIndex == GetTotalIndex(slotIndex);
    }

    //======================================================================

    private void OnSelectionChanged()
    {
      var handler = SelectionChanged;
      if (handler != null)
        handler(selectedIndex);
    }

    /// <summary>
    /// The slots are made once from the template, row by row, half a spacing in from the padding.
    /// </summary>
    private void CreateSlots()
    {
      if (slots.Count > 0 || Template == null)
        return;

      for (int row = 0; row < Rows; row++)
      {
        for (int col = 0; col < Columns; col++)
        {
          GameObject slotGO = NGUITools.AddChild(gameObject, Template.gameObject);
          slotGO.transform.localPosition = new Vector3(Padding + (col + 0.5f) * Spacing, -Padding - (row + 0.5f) * Spacing, 0);
          slots.Add(slotGO.GetComponent<ItemSlot>());
        }
      }
    }
  }
}
