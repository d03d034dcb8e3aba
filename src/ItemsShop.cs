/*
 * Holds shop items behind a read-only enumeration and a count; Load has an empty body.
 */
using System.Collections.Generic;

public class ItemsShop {
	private readonly List<InventoryItem> items = new List<InventoryItem>();

	public IEnumerable<InventoryItem> Items { get { return items; } }

	public int ItemCount {
		get {
			return items.Count;
		}
	}

	public void Load()
	{
	}
}
