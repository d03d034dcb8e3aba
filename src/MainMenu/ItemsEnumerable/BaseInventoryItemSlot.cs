using MainMenu.Inventory;
using UnityEngine;

namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// Slot that shows an item's icon and rarity frame. The icon is rebuilt only when the shown
  /// item id changes; an empty context hides icon and frames.
  /// </summary>
  public abstract class BaseInventoryItemSlot : ItemSlot
  {
    public GameObject IconAnchor;
    public GameObject EmptySlotView;
    public GameObject[] RarityFrames;

    private GameObject itemView;
    private string viewItemId;

    /// <summary>
    /// Id of the cached context's item; read only while the cached context is set.
    /// </summary>
    protected abstract string ItemId { get; }

    /// <summary>
    /// Id of the item now at the slot's index; read only while the observed context is set.
    /// </summary>
    protected abstract string ObservedItemId { get; }

    protected abstract ItemsDB.Rarity ItemRarity { get; }

    protected override void ChangeContext()
    {
      if (CachedContext == null)
      {
        SetEmptyView(true);
        return;
      }

      SetEmptyView(false);

      string itemId = ItemId;
      if (itemView == null || viewItemId != itemId)
      {
        SetView(itemId);
      }
      ShowRarityFrame((int)ItemRarity);
    }

    /// <summary>
    /// A new object at the index, or the same object now showing another item, changes the
    /// context.
    /// </summary>
    protected override bool CheckChangeContext(object cahcedItem, object newItem)
    {
      if (base.CheckChangeContext(cahcedItem, newItem))
        return true;
      return newItem != null && itemView != null && ObservedItemId != viewItemId;
    }

    /// <summary>
    /// visibility true means the slot is empty.
    /// </summary>
    protected virtual void SetEmptyView(bool visibility)
    {
      if (EmptySlotView != null)
        EmptySlotView.SetActive(visibility);

      if (visibility)
      {
        if (itemView != null)
          Destroy(itemView);
        itemView = null;
        viewItemId = null;
        ShowRarityFrame(-1);
      }
    }

    private void SetView(string itemId)
    {
      if (itemView != null)
        Destroy(itemView);
      itemView = null;
      viewItemId = itemId;

      if (IconAnchor == null || ItemsViewSettings.Instance == null)
        return;

      itemView = Instantiate(ItemsViewSettings.Instance.GetView(itemId));
      itemView.transform.parent = IconAnchor.transform;
      itemView.transform.localPosition = Vector3.zero;
      itemView.transform.localScale = Vector3.one;
      itemView.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Shows only the frame at the rarity's index; -1 hides them all.
    /// </summary>
    private void ShowRarityFrame(int rarity)
    {
      if (RarityFrames == null)
        return;
      for (int i = 0; i < RarityFrames.Length; i++)
      {
        if (RarityFrames[i])
          RarityFrames[i].SetActive(i == rarity);
      }
    }
  }
}
