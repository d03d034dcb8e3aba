/*
 * Adds an initially null list of reward items to the item-guid context for opening a chest.
 */
using System.Collections.Generic;

namespace Connection
{
	public class OpenChestContext : ItemOperationContext
	{
		/// <summary>
		/// The constructor does not set this, so it stays null until other code assigns it.
		/// </summary>
		public List<ItemsDB.RewardItemInfo> RewardItems;
		
		public OpenChestContext(int itemGuid, System.Action<ConnectionHandlerContext> handler): base(itemGuid, handler)
		{
		}
	}
}
