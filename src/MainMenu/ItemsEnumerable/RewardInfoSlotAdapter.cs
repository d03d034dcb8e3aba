namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// Binds a slot to one reward, whatever its slot index; without a reward the slot is empty. The
  /// slot is never selected: RewardInfoSlot opens its own info popup.
  /// </summary>
  public class RewardInfoSlotAdapter : IItemStorage
  {
    private readonly ItemsDB.RewardItemInfo reward;

    public RewardInfoSlotAdapter()
      : this(null)
    {
    }

    public RewardInfoSlotAdapter(ItemsDB.RewardItemInfo reward)
    {
      this.reward = reward;
    }

    public object GetData(int slotIndex)
    {
      return reward;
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
