/*
 * Holds a OnePF purchase object for the Google Play path, and passes the handler to the base
 * context.
 */
using System;

namespace Connection
{
	public class PurchaseGooglePlayContext : ConnectionHandlerContext
	{
		public readonly OnePF.Purchase _purchase;

		public PurchaseGooglePlayContext(OnePF.Purchase purchase, Action<ConnectionHandlerContext> handler)
			: base(handler)
		{
			_purchase = purchase;
		}
	}
}
