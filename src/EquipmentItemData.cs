/*
 * Data for an equipment item: which heroes can use it, its tier, minimum level, orb slot count and
 * skin, its base stat modifiers, and float values keyed by special name.
 */
using System;
using System.Collections.Generic;
using Object=System.Object;

public class EquipmentItemData: InventoryItemData
{
	public PlayerInfo.HeroId					SuitableHeroes;
	public int									Tier;	// upgrade tier
	public int 									MinLevel;
	public int 									OrbSlots;
	public string 								Skin;
	public Dictionary< StatsDB.StatId, StatsDB.StatModifier >	BaseStats		= new Dictionary<StatsDB.StatId, StatsDB.StatModifier>();
	public Dictionary< string, float >							AvailableSpecials= new Dictionary<string, float>();
}
