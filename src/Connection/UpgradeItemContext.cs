/*
 * Adds a crystals flag and a scroll type to the item-guid context, plus a writable UpgradeSuccess
 * result flag.
 */
using UnityEngine;

namespace Connection
{
	public class UpgradeItemContext : ItemOperationContext
	{
		public readonly bool WithCristalls;
		public readonly HeroStats.ScrollType UsedScroll;
		
		/// <summary>
		/// The constructor does not set this, so it stays false until other code assigns it.
		/// </summary>
		public bool UpgradeSuccess;
		
		public UpgradeItemContext(int itemGuid, bool withCristalls, HeroStats.ScrollType usedScroll, System.Action<ConnectionHandlerContext> handler): base(itemGuid, handler)
		{
			WithCristalls = withCristalls;
			UsedScroll = usedScroll;
		}
	}
}
