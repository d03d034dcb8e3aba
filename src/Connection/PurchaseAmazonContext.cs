/*
 * Holds a OnePF purchase object for the Amazon store path, and passes the handler to the base
 * context.
 */
using System;

namespace Connection
{
	public class PurchaseAmazonContext : ConnectionHandlerContext
	{
		public readonly OnePF.Purchase _purchase;

		public PurchaseAmazonContext(OnePF.Purchase purchase, Action<ConnectionHandlerContext> handler)
			: base(handler)
		{
			_purchase = purchase;
		}
	}
}
