namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// Binds a slot to a resource and the amount of it that is needed; without a resource the slot
  /// is empty. Selecting the slot opens the resource info popup.
  /// </summary>
  public class ResourceInfoSlotAdapter : IItemStorage
  {
    /// <summary>
    /// One context per adapter, so the slot sees the same object every frame. TotalAmount is read
    /// from the inventory on each access and follows its changes.
    /// </summary>
    public class ResourceInfoSlotContext
    {
      public readonly ResourceItemData Data;
      public readonly int NecessaryAmount;

      public ResourceInfoSlotContext(ResourceItemData data, int necessaryAmount)
      {
        Data = data;
        NecessaryAmount = necessaryAmount;
      }

      public string ItemId
      {
        get { return Data.ItemId; }
      }

      public int TotalAmount
      {
        get { return PlayerInfo.Inventory.GetAvailableResourceCount(Data.Rarity); }
      }
    }

    private readonly ResourceInfoSlotContext context;

    public ResourceInfoSlotAdapter()
    {
    }

    public ResourceInfoSlotAdapter(ResourceItemData data, int necessaryAmount)
    {
      if (data != null)
        context = new ResourceInfoSlotContext(data, necessaryAmount);
    }

    public object GetData(int slotIndex)
    {
      return context;
    }

    public void Select(int slotIndex)
    {
      if (context != null && PopupWindowManager.Instance)
        PopupWindowManager.Instance.ResourceInfoPopup.Show(context);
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
