/*
 * Holds the item rarity for a merge request, and passes the handler to the base context.
 */
using UnityEngine;
using System;

namespace Connection
{
	public class MergeResourcesContext : ConnectionHandlerContext
	{
		public readonly ItemsDB.Rarity Rarity;
		
		public MergeResourcesContext(ItemsDB.Rarity rarity, Action<ConnectionHandlerContext> handler): base(handler)
		{
			Rarity = rarity;
		}
	}
}
