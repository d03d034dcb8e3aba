namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// Slot for an item that is described rather than owned: a reward (ItemsDB.RewardItemInfo) or a
  /// needed resource (ResourceInfoSlotAdapter.ResourceInfoSlotContext). A reward shows its own
  /// count and rarity, a resource the needed amount and the resource's rarity.
  /// </summary>
  public abstract class BaseCustomInfoSlot : BaseInventoryItemSlot
  {
    protected override string ItemId { get { return GetItemId(CachedContext); } }

    protected override string ObservedItemId { get { return GetItemId(ObservedContext); } }

    protected int ItemCount
    {
      get
      {
        var reward = CachedContext as ItemsDB.RewardItemInfo;
        if (reward != null)
          return reward.Count;
        var resource = CachedContext as ResourceInfoSlotAdapter.ResourceInfoSlotContext;
        return resource != null ? resource.NecessaryAmount : 0;
      }
    }

    protected override ItemsDB.Rarity ItemRarity
    {
      get
      {
        var reward = CachedContext as ItemsDB.RewardItemInfo;
        if (reward != null)
          return reward.Rarity;
        var resource = CachedContext as ResourceInfoSlotAdapter.ResourceInfoSlotContext;
        return resource != null ? resource.Data.Rarity : ItemsDB.Rarity.Common;
      }
    }

    private static string GetItemId(object context)
    {
      var reward = context as ItemsDB.RewardItemInfo;
      if (reward != null)
        return reward.ItemId;
      var resource = context as ResourceInfoSlotAdapter.ResourceInfoSlotContext;
      return resource != null ? resource.ItemId : null;
    }
  }
}
