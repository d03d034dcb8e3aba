/*
 * Adds nothing to the item-guid context; the type alone marks the request as a sale.
 */
using UnityEngine;

namespace Connection
{
	public class SellItemContext : ItemOperationContext
	{
		public SellItemContext(int itemGuid, System.Action<ConnectionHandlerContext> handler): base(itemGuid, handler)
		{
		}
	}
}
