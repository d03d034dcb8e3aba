/*
 * Holds a potion item id (a string, not an int guid) and a potion slot type, and passes the
 * handler to the base context.
 */
using UnityEngine;

namespace Connection
{
	public class EquipPotionContext : ConnectionHandlerContext
	{
		/// <summary>
		/// This is a string id, unlike the int ItemGuid used by ItemOperationContext.
		/// </summary>
		public readonly string PotionItemId;
		public readonly EquipmentSlot.PotionSlotType TargetSlot;
		
		public EquipPotionContext(string potionItemId, EquipmentSlot.PotionSlotType targetSlot, System.Action<ConnectionHandlerContext> handler): base(handler)
		{
			PotionItemId = potionItemId;
			TargetSlot = targetSlot;
		}
	}
}
