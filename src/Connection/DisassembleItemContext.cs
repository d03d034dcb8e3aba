/*
 * Extends the item-guid context with two slots that start empty: a list of reward sacks and a
 * disassembly guid string.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Connection
{
	public class DisassembleItemContext : ItemOperationContext
	{
		/// <summary>
		/// The constructor sets neither of these, so both stay null until other code assigns them.
		/// </summary>
		public List<ItemsDB.RewardItemInfo> RewardsSacks;
		public string DisassembleGuid;
		
		public DisassembleItemContext(int itemGuid, System.Action<ConnectionHandlerContext> handler): base(itemGuid, handler)
		{
		}
	}
}
