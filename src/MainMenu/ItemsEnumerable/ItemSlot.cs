/*
 * Base for slots that show one entry of an IItemStorage at a fixed index. Init stores the provider
 * and index, takes a snapshot of the entry into CachedContext and calls ChangeContext and
 * UpdateInfo. Each frame, Update compares the snapshot with the live entry by reference,
 * re-snapshots and calls ChangeContext only when it differs, and then always calls UpdateInfo.
 * Clicks select the index through the provider.
 */
using UnityEngine;

namespace MainMenu.ItemsEnumerable
{
  public abstract class ItemSlot : MonoBehaviourExt
  {
    private IItemStorage dataProvider;
    private int slotIndex;

    protected object CachedContext;

    protected abstract void ChangeContext();

    protected abstract void UpdateInfo();

    public virtual void Init(IItemStorage dataProvider, int slotIndex = 0)
    {
      this.dataProvider = dataProvider;
      this.slotIndex = slotIndex;

      // The snapshot is taken before ChangeContext so subclasses can read CachedContext there.
      CachedContext = ObservedContext;

      ChangeContext();
      UpdateInfo();
    }

    protected object ObservedContext
    {
      get
      {
        // Before Init, or with no provider, the live entry is null.
        return dataProvider != null ? dataProvider.GetData(slotIndex) : null;
      }
    }

    protected bool IsSelected
    {
      // Unlike ObservedContext, this does not check dataProvider for null, so it needs Init to
      // have run.
      get { return dataProvider.IsSelect(slotIndex); }
    }

    protected virtual void Awake()
    {
      // Runs before any Init, so subclasses see a null CachedContext here.
      ChangeContext();
    }

    protected void Update()
    {
      if (CheckChangeContext(CachedContext, ObservedContext))
      {
        CachedContext = ObservedContext;
        ChangeContext();
      }
      UpdateInfo();
    }

    protected virtual bool CheckChangeContext(object cahcedItem, object newItem)
    {
      // Plain reference comparison: a different object counts as a change, even one with equal
      // contents.
      return cahcedItem != newItem;
    }

    public void OnClick()
    {
      Select();
    }

    protected virtual void Select()
    {
      dataProvider.Select(slotIndex);
    }

    protected virtual void Unselect()
    {
      dataProvider.Unselect(slotIndex);
    }

    protected virtual void OnDrag(Vector2 delta)
    {
      
    }

    protected virtual void OnDrop(GameObject go)
    {
      
    }

    protected virtual void OnDragEnd()
    {
      
    }
  }
}
