namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// Binds a slot to one item, whatever its slot index; null shows an empty slot. The slot is
  /// never selected.
  /// </summary>
  public class SingleItemSlotAdapter<TItem> : IItemStorage where TItem : InventoryItem
  {
    private readonly TItem item;

    public SingleItemSlotAdapter(TItem item)
    {
      this.item = item;
    }

    public object GetData(int slotIndex)
    {
      return item;
    }

    public void Select(int slotIndex)
    {
    }

    public void Unselect(int slotIndex)
    {
    }

    public bool IsSelect(int slotIndex)
    {
      return false;
    }
  }
}
