namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// What an ItemSlot is bound to: the object shown at a slot index and the selection of slots.
  /// </summary>
  public interface IItemStorage
  {
    /// <summary>
    /// The object shown at the index, or null for an empty slot. Slots compare it by reference
    /// each frame, so an unchanged slot must get the same object back.
    /// </summary>
    object GetData(int slotIndex);

    void Select(int slotIndex);

    void Unselect(int slotIndex);

    bool IsSelect(int slotIndex);
  }
}
