/*
 * Base for requests on a single item: stores an int item guid and passes the handler to
 * ConnectionHandlerContext.
 */
using UnityEngine;

namespace Connection
{
	public class ItemOperationContext : ConnectionHandlerContext
	{
		public readonly int ItemGuid;
		
		public ItemOperationContext(int itemGuid, System.Action<ConnectionHandlerContext> handler): base(handler)
		{
			ItemGuid = itemGuid;
		}
	}
}
