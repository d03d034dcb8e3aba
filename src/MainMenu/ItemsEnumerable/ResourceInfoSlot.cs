/*
 * Shows a resource slot's count as "have/need", coloured red when the stock is short and green
 * when it is enough. The amounts are read from the ResourceInfoSlotContext stored in
 * CachedContext, and the label is hidden when no amount is required.
 */
using System.Globalization;
using UnityEngine;

namespace MainMenu.ItemsEnumerable
{
  public class ResourceInfoSlot : BaseCustomInfoSlot
  {
    public UILabel CountLabel;

    /// <summary>
    /// Both amounts require CachedContext to be a ResourceInfoSlotContext.
    /// </summary>
    protected int NecessaryAmount { get { return ((ResourceInfoSlotAdapter.ResourceInfoSlotContext)CachedContext).NecessaryAmount; } }

    protected int TotalAmount { get { return ((ResourceInfoSlotAdapter.ResourceInfoSlotContext)CachedContext).TotalAmount; } }

    protected override void SetEmptyView(bool visibility)
    {
      base.SetEmptyView(visibility);

      if (CountLabel != null)
      {
        CountLabel.gameObject.SetActive(!visibility);
      }
    }

    protected override void UpdateInfo()
    {
      if (CachedContext == null)
        return;

      // обновляем кол-во ресурса
      if (CountLabel != null)
      {
        // A requirement of 0 or less hides the count.
        if (NecessaryAmount > 0)
        {
          // The text uses NGUI colour tags; with TotalAmount 3 and NecessaryAmount 5 it becomes
          // "[c][FF0000]3[/c][c]/[FFFFFF]5[/c]", while 5 of 5 uses 00FF00 for the first number.
          CountLabel.text = "[c][" + (TotalAmount < NecessaryAmount ? "FF0000" : "00FF00") + "]" +
                            TotalAmount.ToString(CultureInfo.InvariantCulture) + "[/c][c]/[FFFFFF]" +
                            NecessaryAmount.ToString(CultureInfo.InvariantCulture) + "[/c]";
          CountLabel.gameObject.SetActive(true);
        }
        else
        {
          CountLabel.gameObject.SetActive(false);
        }
      }
    }
  }
}
