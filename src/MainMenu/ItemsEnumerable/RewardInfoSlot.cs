/*
 * Shows a reward item with its localized name and a stack count, and opens an info popup for it on
 * request. The name is set only when the slot's context changes, while the count is recomputed on
 * every UpdateInfo call. Both labels are optional and hidden for an empty slot.
 */
using System.Globalization;
using UnityEngine;

namespace MainMenu.ItemsEnumerable
{
  public class RewardInfoSlot : BaseCustomInfoSlot
  {
    public UILabel CountLabel;
    public UILabel ItemNameLabel;

    protected override void SetEmptyView(bool visibility)
    {
      base.SetEmptyView(visibility);

      if (CountLabel != null)
        CountLabel.gameObject.SetActive(!visibility);
      if (ItemNameLabel != null)
        ItemNameLabel.gameObject.SetActive(!visibility);
    }

    protected override void ChangeContext()
    {
      base.ChangeContext();
      // The name is looked up only when the context changes, not on every frame.
      if (ItemNameLabel != null && CachedContext != null)
      {
        ItemNameLabel.text = CymeVik.Localization.LocalizedItemName(ItemId);
      }
    }

    protected override void UpdateInfo()
    {
      if (CachedContext != null && CountLabel != null)
      {
        // A count of 1 hides the label; only larger stacks show a number.
        if (ItemCount > 1)
        {
          CountLabel.text = ItemCount.ToString(CultureInfo.InvariantCulture);
          CountLabel.gameObject.SetActive(true);
        }
        else
        {
          CountLabel.gameObject.SetActive(false);
        }
      }
    }

    public void ShowItemInfoPopup()
    {
      // Does nothing when no PopupWindowManager exists; otherwise it passes the current id, count
      // and rarity.
      if (PopupWindowManager.Instance)
        PopupWindowManager.Instance.RewardInfoPopup.Show(new ItemsDB.RewardItemInfo { ItemId = ItemId, Count = ItemCount, Rarity = ItemRarity });
    }
  }
}
