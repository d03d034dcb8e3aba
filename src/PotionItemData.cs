/*
 * A potion definition with effect value, duration, cooldown, rarity, level and charges.
 * StatsString builds a localized stat line from these fields.
 */
using System;
using CymeVik;
using UnityEngine;

public class PotionItemData: InventoryItemData
{
	public enum PotionType
	{
		Health=0,
		Attack=1,
		RechargeEx=2,
	}
	
	public PotionType Type;
	public float Value;
	public float Duration;
	public float CooldownTime;
	public ItemsDB.Rarity Rarity;
	public int MinLevel;
	public int ChargesCount;
	
	//potionStats
	public string StatsString
	{
		get		
		{
			// Shows at most one decimal: 2.54 prints as 2.5 and 3.0 prints as 3.
			var cooldownTime = this.CooldownTime.ToString("0.#");
			
			switch( Type )
			{
				case PotionItemData.PotionType.Health:
					// Health potions use the charges text only when ChargesCount is positive.
					// Value is floored, so 49.9 shows as 49.
					if(ChargesCount>0)
						return string.Format( Localization.LocalizedString("UI_INVENTORY_ITEM_DESCRIPTION_HP_POTION_CHARGES"), Mathf.FloorToInt( this.Value ), cooldownTime, ChargesCount );
					else
						return string.Format( Localization.LocalizedString("UI_INVENTORY_ITEM_DESCRIPTION_HP_POTION"), Mathf.FloorToInt( this.Value ), cooldownTime );
				case PotionItemData.PotionType.RechargeEx:
					return string.Format( Localization.LocalizedString("UI_INVENTORY_ITEM_DESCRIPTION_RECHARGE_EX_POTION"), cooldownTime, ChargesCount );
			}
			// Attack potions end up here with an empty string.
			return string.Empty;
		}
	}
	
	public PotionItemData()
	{
		ItemType = InventoryItem.Type.Potions;
	}
}
