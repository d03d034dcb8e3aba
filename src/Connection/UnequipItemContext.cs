/*
 * Adds nothing to the item-guid context; the type alone marks the request as an unequip.
 */
using UnityEngine;

namespace Connection
{
	public class UnequipItemContext : ItemOperationContext
	{
		public UnequipItemContext(int itemGuid, System.Action<ConnectionHandlerContext> handler): base(itemGuid, handler)
		{
		}
	}
}
