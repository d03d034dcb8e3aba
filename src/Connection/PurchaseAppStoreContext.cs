/*
 * Holds a OnePF purchase object for the App Store path, and passes the handler to the base
 * context.
 */
using System;

namespace Connection
{
	public class PurchaseAppStoreContext : ConnectionHandlerContext
	{
		public readonly OnePF.Purchase _purchase;

		public PurchaseAppStoreContext(OnePF.Purchase purchase, Action<ConnectionHandlerContext> handler)
			: base(handler)
		{
			_purchase = purchase;
		}
	}
}
