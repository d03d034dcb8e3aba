/*
 * Adds a target equipment slot to the item-guid context for an equip request.
 */
using UnityEngine;

namespace Connection
{
	public class EquipItemContext : ItemOperationContext
	{
		public readonly EquipmentSlot.SlotType TargetSlot;
		
		/// <summary>
		/// The base constructor stores itemGuid before TargetSlot is set here.
		/// </summary>
		public EquipItemContext(EquipmentSlot.SlotType targetSlot, int itemGuid, System.Action<ConnectionHandlerContext> handler): base(itemGuid, handler)
		{
			TargetSlot = targetSlot;
		}
	}
}
