/*
 * Holds the shop item id for one purchase request, and passes the handler to the base context.
 */
using System;

namespace Connection
{
	public class BuyItemContext : ConnectionHandlerContext
	{
		public readonly string ShopItemId;
		
		public BuyItemContext(string shopItemId, Action<ConnectionHandlerContext> handler): base(handler)
		{
			ShopItemId = shopItemId;
		}
	}
}
