/*
 * Tracks a player hero's progression on top of UnitStats, along with the combat numbers derived
 * from it. The stored state covers experience and level, talent levels, timed talent upgrades,
 * time-regenerated energy, survival tokens, boost scroll counts, equipment and potion slots, and
 * mail and friend data. CreateEmptyHero picks the concrete subclass by hero id; the factory and
 * deserialize paths then fill it and finish with UpdateStats so derived values match the loaded
 * state. Energy is kept as a cached count plus a refresh timestamp and is advanced lazily whenever
 * an energy property is read. The HACK_ methods that change level, talents or equipment call
 * UpdateStats afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine;
using Newtonsoft.Json.Linq;
using Connection;
using CymeVik;

public abstract class HeroStats : UnitStats {
	// Constants
	public const TalantId TalantIdNone = (TalantId)(-1);
	/// <summary>
	/// Sentinel meaning "no scroll", stored in FreeBoost; like TalantIdNone it is not a valid index
	/// into the scrolls array.
	/// </summary>
	public const ScrollType ScrollTypeNone = (ScrollType)(-1);

	// PaRAMS
	const float DefPierceToCpKoef = 0.8f;
	/// <summary>
	/// Weight applied to the block term when CombatPoints sums its parts.
	/// </summary>
	const float BlockToCpKoef = 0.8f;
	const float MooveSpeedToCpCoef = 0.5f;

	// Json values strings
	const string jsonExperienceValueString = "experience";
	const string jsonSurvivalTokensValueString = "surv_tokens";
	const string jsonUpgradingTalantIdValueString = "upgradingTalantId";
	const string jsonUpgradingTalantFinishTimeValueString = "upgradingTalantFinishTime";
	/// <summary>
	/// Formatted with the talent's integer index, so the keys are talantLevel_0, talantLevel_1 and
	/// so on in enum order.
	/// </summary>
	const string jsonTalantLevelMaskString = "talantLevel_{0}";
	const string jsonEquipmentDataString = "equipment";
	const string jsonHeroNameValueString = "heroName";
	const string jsonCampaignProgressDataString = "campaing";
	const string jsonQuestsDataString = "quests";
	/// <summary>
	/// Formatted with the ScrollType name rather than its number, so the key for PveHealth is
	/// scroll_PveHealth.
	/// </summary>
	const string jsonScrollCountMaskString = "scroll_{0}";
	const string jsonHeroIdString = "hero_id";
	const string jsonEnergyString = "EnergyPoints";
	const string jsonEnergyRefreshTimeString = "RefreshEnergyTime";
	const string jsonQuestsStr = "quests";
	const string jsonFreeBoostsStr = "free_boost";
	const string jsonSurvivalPointsStr = "survival_points";
	const string jsonHeroGuidValueString = "hero_guid";
	const string jsonMailString = "mail";
	const string jsonIconString = "icon";
	const string jsonFriendsString = "friends";
	const string jsonMatesUsedString = "mates_used";

	// energy
	int CachedEnergyPoints;
	/// <summary>
	/// Together with CachedEnergyPoints this forms the lazily updated energy state: the timestamp
	/// is the local-clock moment from which the next point's regeneration is counted, and it is
	/// pinned to the current time whenever energy is at or above the maximum.
	/// </summary>
	DateTime CachedEnergyRefreshTime;

	public Dictionary<long, MailData> Mail {
		get;
		private set;
	}

	/// <summary>
	/// Holds a ScrollType value or ScrollTypeNone.
	/// </summary>
	public ScrollType FreeBoost;

	/// <summary>
	/// Local-clock completion time of the current talent upgrade; set to the current time when
	/// nothing is being upgraded.
	/// </summary>
	DateTime UpgradingTalantFinishTime;

	/// <summary>
	/// Unlike Friends and MatesUsed, this starts as an empty dictionary; those two are only created
	/// by DeserializeHero and must be loaded before HasFriendInvitions or HenchmenAvailable run.
	/// </summary>
	public Dictionary<long, FriendProfile> CachedFriendProfiles = new Dictionary<long, FriendProfile>();
	public Dictionary<long, FriendState> Friends;
	public Dictionary<long, DateTime> MatesUsed;
	
	public DateTime FriendCacheTime;

	// hero equipment
	HeroEquipment equipment;
	// boost scrolls count
	int[] scrolls = new int[Enum.GetValues(typeof(ScrollType)).Length];
	// talant levels
	protected int[] Talants = new int[Enum.GetValues(typeof(TalantId)).Length];

	/// <summary>
	/// Starts with no talent upgrade in progress and creates fresh equipment, shop and campaign
	/// objects. The shop is loaded immediately, so every hero, including a short-deserialized one,
	/// has shop data.
	/// </summary>
	public HeroStats(string unitName, PlayerInfo.HeroId heroId)
		: base(unitName) {
		HeroId = heroId;
		UpgradingTalantFinishTime = DateTime.Now;
		UpgradingTalantId = TalantIdNone;
		// create player equipment
		equipment = new HeroEquipment();
		// Items shop
		Shop = new ItemsShop();
		CampaignInfo = new HeroCampaignInfo();
		Shop.Load();
	}

	#region creation
	/// <summary>
	/// Only Viking and Archer are mapped; any other id logs an error and returns null, so callers
	/// that use the result directly need a known id.
	/// </summary>
	public static HeroStats CreateEmptyHero(PlayerInfo.HeroId heroId) {
		switch(heroId) {
			case PlayerInfo.HeroId.Viking:
			return new VikingStats();
			case PlayerInfo.HeroId.Archer:
			return new ArcherStats();
		}
		Debug.LogError("Unknown hero id: '" + heroId.ToString() + "'");
		return null;
	}

	/// <summary>
	/// Fills a freshly created hero with starting values: two of every scroll, a new guid, full
	/// energy, empty quests, the first dungeon and no free boost.
	/// </summary>
	public static HeroStats HACK_CreateNewHero(PlayerInfo.HeroId heroId) {
		var newHero = CreateEmptyHero(heroId);
		if(newHero != null) {
			// UpdateStats runs first so Level is computed from experience before MaxEnergyPoints
			// reads it below.
			newHero.UpdateStats();
			newHero.Shop.Load();
			foreach(ScrollType scrollType in Enum.GetValues(typeof(ScrollType))) {
				newHero.scrolls[(int)scrollType] = 2;
			}
			// Pre-increments the shared inventory counter so each created hero gets a guid that
			// has not been handed out before.
			newHero.HeroGuid = ++PlayerInfo.Inventory.HACK_LastItemGuid;
			newHero.CachedEnergyPoints = newHero.MaxEnergyPoints;
			newHero.CachedEnergyRefreshTime = DateTime.Now;
			newHero.Quests = new Dictionary<string, Quest>();
			newHero.CampaignInfo.Dungeons.Add("Dungeon_1", DungeonInstance.HACK_CreateDungeonInstance("Dungeon_1", 0));
			newHero.FreeBoost = ScrollTypeNone;
			newHero.SurvivalPoints = 0;
		}
		return newHero;
	}

	/// <summary>
	/// Builds a Viking at the level-0 experience value with fixed talent levels for the tutorial.
	/// Energy, quests and friend data are left at their defaults.
	/// </summary>
	public static HeroStats CreateTutorialHero() {
		var newHero = CreateEmptyHero(PlayerInfo.HeroId.Viking);
		newHero.Experience = StatsDB.GetExpForLevel(0);
		newHero.Talants[(int)TalantId.Special1] = 2;
		newHero.Talants[(int)TalantId.Special2] = 3;
		newHero.Talants[(int)TalantId.Special3] = 2;
		newHero.Talants[(int)TalantId.Passive1] = 27;
		newHero.Talants[(int)TalantId.Passive2] = 12;
		newHero.Talants[(int)TalantId.Passive3] = 1;
		newHero.Talants[(int)TalantId.Passive4] = 20;
		newHero.Talants[(int)TalantId.SpecialEx] = 0;
		newHero.Talants[(int)TalantId.Passive6] = 3;
		newHero.Talants[(int)TalantId.Passive7] = 3;
		newHero.UpdateStats();
		return newHero;
	}
	#endregion // creation

	#region properties
	public string HeroName {
		get;
		private set;
	}

	public int HeroGuid {
		get;
		private set;
	}

	/// <summary>
	/// The base class names only the four passive talents, and any other id yields a placeholder
	/// string; subclasses override this for their own talents.
	/// </summary>
	public virtual string TalantName(TalantId talantId) {
		switch(talantId) {
			case TalantId.Passive1:
			return Localization.LocalizedString("UI_HERO_TALENT_NAME_PASSIVE_1");
			case TalantId.Passive2:
			return Localization.LocalizedString("UI_HERO_TALENT_NAME_PASSIVE_2");
			case TalantId.Passive3:
			return Localization.LocalizedString("UI_HERO_TALENT_NAME_PASSIVE_3");
			case TalantId.Passive4:
			return Localization.LocalizedString("UI_HERO_TALENT_NAME_PASSIVE_4");
		}
		return "<UNKNOWN_TALANT>";
	}

	public virtual string GetTalantDescription(TalantId talantId) {
		switch(talantId) {
			case TalantId.Passive1:
			return Localization.LocalizedString("UI_HERO_TALENT_DESC_PASSIVE_1");
			case TalantId.Passive2:
			return Localization.LocalizedString("UI_HERO_TALENT_DESC_PASSIVE_2");
			case TalantId.Passive3:
			return Localization.LocalizedString("UI_HERO_TALENT_DESC_PASSIVE_3");
			case TalantId.Passive4:
			return Localization.LocalizedString("UI_HERO_TALENT_DESC_PASSIVE_4");
		}
		return "<UNKNOWN_TALANT>";
	}
	
	/// <summary>
	/// Returns a localized template whose {PropertyName} placeholders are filled in by
	/// GetTalantStatsDescription.
	/// </summary>
	protected virtual string getTalantStatsStringMask(TalantId talantId) {
		switch(talantId) {
			case TalantId.Passive1:
			return Localization.LocalizedString("UI_HERO_TALENT_STATS_PASSIVE_1");
			case TalantId.Passive2:
			return Localization.LocalizedString("UI_HERO_TALENT_STATS_PASSIVE_2");
			case TalantId.Passive3:
			return Localization.LocalizedString("UI_HERO_TALENT_STATS_PASSIVE_3");
			case TalantId.Passive4:
			return Localization.LocalizedString("UI_HERO_TALENT_STATS_PASSIVE_4");
		}
		return "<UNKNOWN_TALANT>";
	}

	/// <summary>
	/// Copies literal text from the template and replaces each {Name} with the ToString of the
	/// public property Name on the runtime hero type. For example, "Adds {Passive1Health} HP" at
	/// Passive1Health 120 gives "Adds 120 HP". An unknown name is logged and kept as "{Name}". A
	/// missing closing brace or an empty name returns "&lt;ERROR&gt;". No escape exists for a
	/// literal brace.
	/// </summary>
	public string GetTalantStatsDescription(TalantId talantId) {
		string stringMask = getTalantStatsStringMask(talantId);
		string str = string.Empty;
		// The loop exits either by break when no further '{' exists or when pos runs past the end
		// after a closing brace at the last character.
		for(int pos = 0; pos >= 0 && pos < stringMask.Length; ) {
			var prevPos = pos;
			pos = stringMask.IndexOf('{', prevPos);
			if(pos < 0) {
				str += stringMask.Substring(prevPos);
				break;
			}
			// append last static part of string
			if(pos != prevPos) {
				str += stringMask.Substring(prevPos, pos - prevPos);
			}
			// we found param mask, so let's read nemae of param
			int bracketPos = pos + 1;
			// The search for the closing brace starts after the opening one, so "{}" gives pos ==
			// bracketPos and is reported as a missing name.
			pos = stringMask.IndexOf('}', bracketPos);
			if(pos < 0) {
				Debug.LogError("missed '}' in description string: '" + stringMask + "' at #" + bracketPos);
				return "<ERROR>";
			}
			if(pos == bracketPos) {
				Debug.LogError("missed param name in description string: '" + stringMask + "' at #" + bracketPos);
				return "<ERROR>";
			}
			var prameterName = stringMask.Substring(bracketPos, pos - bracketPos);
			// Steps past the closing brace so the next scan resumes with the text after the
			// placeholder.
			pos++;
			// Some hardcore - use reflection to get parameter value!
			var heroType = this.GetType();
			// Looks the property up on the runtime type, so properties declared in hero subclasses
			// are found too. The property must have a public getter and return a non-null value,
			// because the value is converted with ToString.
			var property = heroType.GetProperty(prameterName);
			if(property == null) {
				Debug.LogWarning("Property '" + prameterName + "' not found in hero stats class '" + HeroId + "'");
				str += "{" + prameterName + "}";
				continue;
			}
			var getter = property.GetGetMethod();
			var getterValue = getter.Invoke(this, null);
			var valueStr = getterValue.ToString();
			str += valueStr;
		}
		return str;
	}

	public string IconId {
		get;
		private set;
	}

	public PlayerInfo.HeroId HeroId {
		get;
		private set;
	}

	public int Experience {
		get;
		private set;
	}

	#region energy
	
	/// <summary>
	/// Grows linearly with Level; for example, a start of 50 and 2 per level give 60 at level 5.
	/// </summary>
	public int MaxEnergyPoints {
		get {
			return StatsDB.MaxEnergyStart + Level * StatsDB.MaxEnergyPerLevel;
		}
	}

	/// <summary>
	/// Reading this property also advances the cached energy and its timestamp.
	/// </summary>
	public int EnergyPoints {
		get {
			UpdateCachedEnergy();
			return CachedEnergyPoints;
		}
	}

	public int MaxFriends {
		get {
			return StatsDB.MaxFriendsStart + Level * StatsDB.MaxFriendsPerLevel;
		}
	}
	
	/// <summary>
	/// Time the next point is due: the cached timestamp plus one interval. When energy is full the
	/// timestamp is the current time, so this is the current time plus one interval.
	/// </summary>
	public DateTime EnergyRefreshTime {
		get {
			UpdateCachedEnergy();
			return CachedEnergyRefreshTime.AddSeconds(StatsDB.EnergyRefreshTime);
		}
	}
	
	/// <summary>
	/// Seconds until energy is full. Example: with max 10, cached 7 and a 300 s interval, and the
	/// refresh time 100 s in the past, three points finish at refresh+900 s, which is 800 s from
	/// now. At or above max the result is 0.
	/// </summary>
	public int FullEnergySeconds {
		get {
			UpdateCachedEnergy();
			int energyToRestore = MaxEnergyPoints - CachedEnergyPoints;
			if(energyToRestore > 0) {
				return (int)(CachedEnergyRefreshTime.AddSeconds(StatsDB.EnergyRefreshTime * energyToRestore) - DateTime.Now).TotalSeconds;
			}
			return 0;
		}
	}

	/// <summary>
	/// Converts elapsed time into whole energy points, capped at the maximum. Below the cap, the
	/// timestamp moves forward by exactly the intervals consumed, so partial progress carries over.
	/// Example: a 300 s interval with 700 s elapsed gives 2 points and moves the timestamp 600 s,
	/// keeping 100 s toward the next point. At or above the cap the timestamp is pinned to now, and
	/// a count above the maximum is left as it is.
	/// </summary>
	void UpdateCachedEnergy() {
		int maxEnergy = MaxEnergyPoints;
		if(CachedEnergyPoints < maxEnergy) {
			// The cast binds to TotalSeconds, so this is integer division and drops the unfinished
			// interval.
			int restoredEnergy = (int)(DateTime.Now - CachedEnergyRefreshTime).TotalSeconds / StatsDB.EnergyRefreshTime;
			if(restoredEnergy > 0) {			
				CachedEnergyPoints = Mathf.Min(CachedEnergyPoints + restoredEnergy, maxEnergy);
				if(CachedEnergyPoints < maxEnergy) {
					CachedEnergyRefreshTime = CachedEnergyRefreshTime.AddSeconds(restoredEnergy * StatsDB.EnergyRefreshTime);
				} else {
					// refresh time include FULL energy time, so use DateTime.Now as new refresh time value
					CachedEnergyRefreshTime = DateTime.Now;
				}
			}
		} else {
			// refresh time include FULL energy time, so use DateTime.Now as new refresh time value
			CachedEnergyRefreshTime = DateTime.Now;
		}
	}
	
	#endregion // energy

	#region Survival
	
	/// <summary>
	/// Fixed cap, independent of level.
	/// </summary>
	public int MaxSurvivalTokens {
		get {
			return 10;
		}
	}

	public int SurvivalTokens {
		get;
		private set;
	}
	
	/// <summary>
	/// Indexes by the enum value, so ScrollTypeNone would fall outside the array.
	/// </summary>
	public int ScrollsCount(ScrollType scrollType) {
		return scrolls[(int)scrollType];
	}
	
	public int SurvivalPoints {
		get;
		private set;
	}
	#endregion // Survival
	
	public HeroCampaignInfo CampaignInfo {
		get;
		private set;
	}

	public ItemsShop Shop {
		get;
		private set;
	}

	public Dictionary<string, Quest> Quests {
		get;
		private set;
	}
	
	public TalantId UpgradingTalantId {
		get;
		private set;
	}
	#endregion // properties


	#region public methods
	/// <summary>
	/// True when any friend entry is in the incoming state; Friends must already be loaded.
	/// </summary>
	public bool HasFriendInvitions() {
		return Friends.ContainsValue(FriendState.incoming);
	}
	
	public bool IsUpgradingTalent() {
		return UpgradingTalantId != TalantIdNone;
	}
	
	/// <summary>
	/// True if some talent could start an upgrade, not counting the one that is already upgrading.
	/// </summary>
	public bool HasTalentsToUpgrade() {
		foreach(TalantId talantId in Enum.GetValues(typeof(TalantId))) {
			if(CanUpgradeTalant(talantId) && UpgradingTalantId != talantId) {
				return true;
			}
		}
		return false;
	}
	
	/*
	 * 
	 * BELOW ARE METHODS TO WORK WITH HEROSTATS
	 * BEFORE PUTTING THEM TO SERVER MANAGERS 
	 * EXPLICITLY IMPLEMENTING THEM
	 * 
	 * */

	public int TalantLevel(TalantId talantId) {
		// Talants has one entry per TalantId in declaration order, so the enum value is the index.
		return Talants[(int)talantId];
	}
	
	/// <summary>
	/// Experience still missing for Level+1, or 0 if already reached. For example, 450 of the 500
	/// needed gives 50.
	/// </summary>
	public int ExpToLevelUp() {
		var expNextLevel = StatsDB.GetExpForLevel(Level + 1);
		return expNextLevel > Experience ? expNextLevel - Experience : 0;
	}

	#region Items
	#region equipped
	// is item equipped
	public bool IsItemEquipped(InventoryItem item) {
		// Item types are bit flags. Upgradeable items are matched by reference against the
		// equipment slots, potions by item id through the potion slots, and any other type counts
		// as not equipped.
		if((item.Data.ItemType & InventoryItem.Type.Upgradeable) != 0) {
			var equipItem = item as EquipmentItem;
			foreach(EquipmentSlot slot in equipment.Slots) {
				if(equipItem == slot.Item) {
					return true;
				}
			}
		} else if((item.Data.ItemType & InventoryItem.Type.Potions) != 0) {
			return GetPotionEquippedSlot(item.Data.ItemId) != EquipmentSlot.PotionSlotType.None;
		}
		return false;
	}

	public EquipmentItem EquippedItem(EquipmentSlot.SlotType slot) {
		return equipment[slot];
	}

	// potions!
	public string EquippedPotionId(EquipmentSlot.PotionSlotType slot) {
		return equipment[slot];
	}

	/// <summary>
	/// Returns the first real potion slot, in enum order, that holds this id; None is skipped
	/// because it is not an actual slot.
	/// </summary>
	public EquipmentSlot.PotionSlotType GetPotionEquippedSlot(string potionItemId) {
		foreach(EquipmentSlot.PotionSlotType slot in Enum.GetValues(typeof(EquipmentSlot.PotionSlotType))) {
			if(slot != EquipmentSlot.PotionSlotType.None && EquippedPotionId(slot) == potionItemId) {
				return slot;
			}
		}
		return EquipmentSlot.PotionSlotType.None;
	}
	#endregion // equipped

	/// <summary>
	/// Null data and types other than upgradeable, potion or chest also return true. SuitableHeroes
	/// is a bitmask tested against HeroId, so hero ids act as flags here.
	/// </summary>
	public bool IsSuitableItem(InventoryItemData itemData) {
		if(itemData != null) {
			if((itemData.ItemType & InventoryItem.Type.Upgradeable) != 0) {
				var equipItemData = itemData as EquipmentItemData;
				return Level >= equipItemData.MinLevel && (equipItemData.SuitableHeroes & HeroId) != 0;
			} else if((itemData.ItemType & InventoryItem.Type.Potions) != 0) {
				var potionItemData = itemData as PotionItemData;
				return Level >= potionItemData.MinLevel;
			} else if((itemData.ItemType & InventoryItem.Type.Chest) != 0) {
				return true;
			}
		}
		return true;
	}

	/// <summary>
	/// A null item means clearing the slot and is always allowed; a slot of None skips the
	/// slot-type check, leaving only the level and hero checks.
	/// </summary>
	public bool CanEquipItem(EquipmentItem equipItem, EquipmentSlot.SlotType slot) {
		if(equipItem == null) {
			return true;
		}
		// some restricrions
		return Level >= equipItem.EquipmentData.MinLevel && 
			(slot == EquipmentSlot.SlotType.None || EquipmentSlot.CheckItemType(slot, equipItem.Data.ItemType)) && 
			(equipItem.EquipmentData.SuitableHeroes & HeroId) != 0;
	}
	
	/// <summary>
	/// A null or empty id means emptying the potion slot and is allowed; an id that is not a known
	/// potion is refused.
	/// </summary>
	public bool CanEquipPotion(string potionItemId) {
		if(string.IsNullOrEmpty(potionItemId)) {
			return true;
		}
		var itemData = ItemsDB.GetItemData(potionItemId) as PotionItemData;
		return itemData != null && Level >= itemData.MinLevel;
	}
	#endregion // Items

	#region Potions
	
	// Equipped potion get
	public EquippedPotionInfo GetEquippedPotionInfo(EquipmentSlot.PotionSlotType slot) {
		// Returns null for an empty slot or a non-potion id. Otherwise it counts the matching
		// inventory entries that are available. A potion with charges reports its ChargesCount
		// from the first matching entry, ignoring stack sizes. Other potions sum their stack
		// counts, so stacks of 3 and 2 give 5. No matches still return an info object, with count
		// 0.
		var potionItemId = equipment[slot];
		if(string.IsNullOrEmpty(potionItemId)) {
			return null;
		}

		var potionItemData = ItemsDB.GetItemData(potionItemId) as PotionItemData;
		if(potionItemData == null) {
			Debug.LogError("Equipped item with id '" + potionItemId + "' in slot '" + slot + "' is not a potion!");
			return null;
		}
		
		int count = 0;
		// Only the first AvailableItemsCount inventory positions are scanned, and null entries are
		// skipped.
		for(int i = 0, n = PlayerInfo.Inventory.AvailableItemsCount; i < n; i++) {
			var invItem = PlayerInfo.Inventory[i];
			if(invItem != null) {
				if(invItem.Data.ItemId == potionItemId && PlayerInfo.Inventory.CheckAvailableStatus(invItem)) {
					if(potionItemData.ChargesCount > 0) {
						// charged potion - return full charges count (for the first item and exit loop)
						count = potionItemData.ChargesCount;
						break;
					} else {
						// Just add count
						count += invItem.Count;
					}
				}
			}
		}
		
		var info = new EquippedPotionInfo(potionItemId, count);
		return info;
	}
	
	// available potions
	public List<EquippedPotionInfo> GetEquippedPotions() {
		// Slots are visited in enum order and empty ones are left out, so a list index does not
		// identify a slot.
		var list = new List<EquippedPotionInfo>();
		foreach(EquipmentSlot.PotionSlotType slot in Enum.GetValues(typeof(EquipmentSlot.PotionSlotType))) {
			if(slot != EquipmentSlot.PotionSlotType.None) {
				var info = GetEquippedPotionInfo(slot);
				if(info != null) {
					list.Add(info);
				}
			}
		}
		return list;
	}

	#endregion // Potions

	/// <summary>
	/// Combines the hero's current stat values into one integer rating: a health part scaled by
	/// defence factors, block, dodge, attack and pierce parts, then per-talent extras from StatsDB
	/// and the specials of equipped items. The result is floored.
	/// </summary>
	public int CombatPoints {
		get {
			// Health as CP - add 100% health factor multiplier
			var hp = StatValue(StatsDB.StatId.Health);
			// Def and magic def factors should be applyed to HP
			// as combat factor - add 100% to each (magic and physical)
			var defFactor = StatFactor(StatsDB.StatId.Defence);
			var magicDefFactor = StatFactor(StatsDB.StatId.MagicDefence);
			// Each defence factor f adds f/(1-f) of health. Example: hp 1000, defence 0.5 and
			// magic defence 0.2 give 1000 × (1 + 1 + 0.25) = 2250. The factors must stay below 1.
			var healthCp = hp * (1f + defFactor / (1f - defFactor) + magicDefFactor / (1f - magicDefFactor));

			// block - multiply by 0.8 and add
			var blockCp = (1f - StatValue(StatsDB.StatId.BlockChance)) * StatValue(StatsDB.StatId.BlockAmount) * 
				BlockToCpKoef;

			// dodge - multiply by 1.0 and add
			var dodgeCp = healthCp * (1 - StatValue(StatsDB.StatId.DodgeChance));
			
			// The most funny thing about CP - both AS and Pierce must be combined with each
			// other by multiplication (not adding as for dodge)! That's mean that one hero
			// may be used (is restricted) to find only one hero with equal AS/Pierce combination
			// This restriction should not add to any percent parameters!
			var attackPowerCp = (StatValue(StatsDB.StatId.AttackPower) + StatValue(StatsDB.StatId.AttackBonus) / 2)
				* (1f + StatValue(StatsDB.StatId.CritRate) * (1f - StatValue(StatsDB.StatId.CritChance)))
				* StatValue(StatsDB.StatId.AttackSpeed);
			// The pierce term reuses the attack term, scaled by 0.8 and by one minus the pierce
			// value.
			var defPierceCp = DefPierceToCpKoef * attackPowerCp * (1f - StatValue(StatsDB.StatId.DefencePierce));

			// Movement speed currently adds nothing to the rating.
			var moveSpeedCp = 0f;
			
			// Total CP with percent parameters
			var totalCp = healthCp + blockCp + dodgeCp + attackPowerCp + defPierceCp + moveSpeedCp;
			
			// other (special) params
			// Talants of player hero
			foreach(TalantId talantId in Enum.GetValues(typeof(TalantId))) {
				// Each talent adds a StatsDB-defined amount that depends on the hero, the talent
				// level and the health and attack parts computed above.
				totalCp += StatsDB.GetSpecialCp(HeroId, talantId, Talants[(int)talantId], healthCp, attackPowerCp);
			}
			// Equipped items specials
			foreach(var slot in equipment.Slots) {
				if(slot.Item != null) {
					foreach(var special in slot.Item.Specials) {
						// Each special adds an amount interpolated between its CP bounds by its
						// value, which Lerp clamps to 0–1. For example, bounds 10 and 30 at value
						// 0.25 add 15.
						totalCp += Mathf.Lerp(special.Data.CpAbsMin, special.Data.CpAbsMax, special.Value);
					}
				}
			}
			// Rounds down, so 2250.9 becomes 2250.
			return Mathf.FloorToInt(totalCp);
		}
	}
	
	/// <summary>
	/// Same expression as the first factor of the attack term in CombatPoints: attack power plus
	/// half the attack bonus.
	/// </summary>
	public float AttackPoints {
		get {
			return StatValue(StatsDB.StatId.AttackPower) + StatValue(StatsDB.StatId.AttackBonus) / 2;
		}
	}

	/*
	 * 
	 * HACK METHODS TO KEEP TRACK OF PLAYER HEROES!
	 * 
	 * */

	// icons
	public static void LoadIcon(PlayerInfo.HeroId heroId, string iconId, UI2DSprite iconContainer) {
		// Builds a Resources path such as "Units/Heroes/Viking/icon2" for hero Viking and icon
		// "2". A failed load gives a null Unity object, which tests false, and the shared common
		// icon is used instead.
		var path = "Units/Heroes/" + heroId + "/icon" + iconId;
		var sprite = Resources.Load<Sprite>(path);
		if(!sprite) { // try to load default
			sprite = Resources.Load<Sprite>("Units/Heroes/Common/icon");
		}
		iconContainer.sprite2D = sprite;
	}
	/// <summary>
	/// Texture counterpart of the sprite overload above, with the same path and fallback.
	/// </summary>
	public static void LoadIcon(PlayerInfo.HeroId heroId, string iconId, UITexture iconContainer) {
		var path = "Units/Heroes/" + heroId + "/icon" + iconId;
		var tex = Resources.Load<Texture>(path);
		if(!tex) { // try to load default
			tex = Resources.Load<Texture>("Units/Heroes/Common/icon");
		}
		iconContainer.mainTexture = tex;
	}

	// Campaign && tutorial info stats
	public bool CanUseBoosts() {
		// Boosts unlock once the campaign mission named in StatsDB is completed.
		return CampaignInfo.IsMissionAccomplished(StatsDB.UnlockBoostsMissionId);
	}

	public bool CanUseHenchmen() {
		return Level >= StatsDB.UnlockHenchmanMinLevel;
	}

	/// <summary>
	/// True when at least one mutual friend was last used at least the henchman cooldown ago,
	/// measured against server time. A friend with no MatesUsed entry counts as a full cooldown ago
	/// and is therefore available.
	/// </summary>
	public bool HenchmenAvailable() {
		DateTime now = ConnectionManager.Instance.GetServerTime();
		foreach(KeyValuePair<long, FriendState> entry in Friends) {
			if(entry.Value == FriendState.mutual) {
				TimeSpan sinceUsed = MatesUsed.ContainsKey(entry.Key) ?
					now - PlayerInfo.ActiveHero.MatesUsed[entry.Key] :
					StatsDB.HenchmanCooldown;
				if(StatsDB.HenchmanCooldown <= sinceUsed) {
					return true;
				}
			}
		}
		return false;
	}

	public bool CanUseBlacksmith() {
		return CampaignInfo.IsMissionAccomplished(StatsDB.UnlockBlacksmithMissionId);
	}

	public void HACK_SetHeroName(string newName) {
		HeroName = newName;
	}

	// HACK - KEEP TRACK OF HERO ENERGY LOKALY
	public void HACK_AddEnergy(int energyValue) {
		// The first update applies the regeneration earned at the old count so it is not lost. The
		// second one repins the timestamp if the new count reaches the maximum. A negative value
		// spends energy, and 0 only normalizes the cache.
		UpdateCachedEnergy();
		CachedEnergyPoints += energyValue;
		UpdateCachedEnergy();	
	}

	public void HACK_RefreshEnergy() {
		// Reading EnergyPoints updates the cache first; Max keeps any stored energy above the
		// maximum rather than lowering it.
		CachedEnergyPoints = Mathf.Max(EnergyPoints, MaxEnergyPoints);
		// Restarts the regeneration clock at the current time.
		CachedEnergyRefreshTime = DateTime.Now;
	}

	public void HACK_AddSurvivalTokens(int tokens) {
		if(tokens < MaxSurvivalTokens) {
			// Amounts below the cap are clamped into 0..MaxSurvivalTokens, while an amount of the
			// cap or more is added unclamped. With 8 tokens held, +5 gives 10, but +10 gives 18.
			SurvivalTokens = Mathf.Clamp(SurvivalTokens + tokens, 0, MaxSurvivalTokens);
		} else {
			SurvivalTokens += tokens;
		}
	}

	// HACK - Keep track of HERO items locally
	public void HACK_UnequipItem(EquipmentSlot.SlotType slotType) {
		// The item goes back to the inventory before the slot is cleared, then stats are
		// recomputed; an empty slot changes nothing.
		var slot = equipment.GetSlot(slotType);
		if(slot.Item != null) {
			PlayerInfo.Inventory.HACK_AddItem(slot.Item);
			slot.Item = null;
			UpdateStats();
		}
	}

	public void HACK_EquipItem(EquipmentItem itemToEquip, EquipmentSlot.SlotType slotType) {
		// Assigns directly with no CanEquipItem check, so callers validate beforehand.
		equipment.GetSlot(slotType).Item = itemToEquip;
		UpdateStats();
	}

	/// <summary>
	/// If the potion already sits in another slot, that slot receives the target slot's previous
	/// id, which swaps the two. Example: slot A holds X and slot B holds Y; equipping Y into A
	/// leaves A = Y and B = X. A null or empty id just empties the target slot.
	/// </summary>
	public void HACK_EquipPotion(string potionItemId, EquipmentSlot.PotionSlotType targetSlot) {
		// Find EquipmentSlot equipped with given potion id
		var potionSlot = EquipmentSlot.PotionSlotType.None;
		if(!string.IsNullOrEmpty(potionItemId)) {
			foreach(EquipmentSlot.PotionSlotType slot in Enum.GetValues(typeof(EquipmentSlot.PotionSlotType))) {
				if(slot != EquipmentSlot.PotionSlotType.None && equipment[slot] == potionItemId) {
					potionSlot = slot;
					break;
				}
			}
		}
		var oldItemId = equipment[targetSlot];
		equipment[targetSlot] = potionItemId;
		if(potionSlot != EquipmentSlot.PotionSlotType.None) {
			equipment[potionSlot] = oldItemId;
		}
	}

	public void HACK_RemovePotion(string potionItemId, int count) {
		for(int i = 0; i < PlayerInfo.Inventory.OccupiedSlotsCount; i++) {
			InventoryItem item = PlayerInfo.Inventory[i];
			// Only the first inventory entry with this id is reduced, by at most its own count,
			// and it is removed from the inventory when it reaches zero.
			if(item.Data.ItemId == potionItemId) {
				var charges = Mathf.Min(count, item.Count);
				item.Count -= charges;
				count -= charges;
				if(item.Count == 0) {
					PlayerInfo.Inventory.HACK_RemoveItem(item);
					i--;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// The level is compared across UpdateStats, which recomputes it from experience. A jump of
	/// several levels fires OnLevelUp once and refills energy once.
	/// </summary>
	public void HACK_AddExperience(int value) {
		int oldLevel = Level;
		Experience += value;
		UpdateStats();
		if(oldLevel != Level) {
			GameEvents.OnLevelUp();
			HACK_RefreshEnergy();
		}
	}

	/// <summary>
	/// A zero upgrade time, which also covers a talent already at its last step, completes at once;
	/// otherwise the finish time is set on the local clock.
	/// </summary>
	public void HACK_StartUpgradingTalant(TalantId talantId) {
		var talantUpgradeTime = UpgradeTalantTime(talantId);
		if(talantUpgradeTime > 0) {
			UpgradingTalantId = talantId;
			UpgradingTalantFinishTime = DateTime.Now + TimeSpan.FromSeconds(talantUpgradeTime);
		} else {
			HACK_FinishUpgradingTalant(talantId);
		}
	}

	public void HACK_FinishUpgradingTalant(TalantId talantId) {
		// The level rises only here, so the cost, time and progress lookups keep using the
		// pre-upgrade level while the timer runs.
		Talants[(int)talantId] ++;
		UpgradingTalantId = TalantIdNone;
		UpdateStats();
	}

	public void HACK_AddBoostScrolls(ScrollType scrollType, int count) {
		// A negative count spends scrolls.
		scrolls[(int)scrollType] += count;
	}
	#region Dummy base methods
	public void Dummy_EquipItem(EquipmentItem itemToEquip, EquipmentSlot.SlotType slotType) {
		equipment.GetSlot(slotType).Item = itemToEquip;
		UpdateStats();
	}

	/// <summary>
	/// The maximum level equals the number of upgrade steps listed for the talent in StatsDB, and
	/// upgrades stop there.
	/// </summary>
	public void Dummy_UpgradeTalant(TalantId talantId) {
		var maxLevel = StatsDB.UpgradeTalantsInfo[(int)talantId].Length;
		if(Talants[(int)talantId] < maxLevel) {
			Talants[(int)talantId] ++;
			UpdateStats();
		}
	}
	#endregion // Dummy base methods

	#region Hero Talants
	/// <summary>
	/// The integer values index Talants and StatsDB.UpgradeTalantsInfo, and they fix the order of
	/// the talantLevel_{i} keys and of the talantLevels array. Reordering the members would remap
	/// saved levels.
	/// </summary>
	public enum TalantId {
		Special1,
		Special2,
		Special3,
		Passive1,
		Passive2,
		Passive3,
		Passive4,
		SpecialEx,
		Passive6,
		Passive7,
	}

	#region Talant X
	public int Passive1Health {
		get {
			// Talent level n reads entry n-1 of the named StatsRaw table, so level 3 uses index 2,
			// while level 0 gives 0. The value is truncated to an int.
			return (int)(TalantLevel(TalantId.Passive1) > 0 ? StatsRaw.GetValue("Passive1Health", TalantLevel(TalantId.Passive1) - 1) : 0);
		}
	}
	#endregion // TalantId.Passive1
	#region Talant X
	public int Passive2AttackPower {
		get {
			return (int)(TalantLevel(TalantId.Passive2) > 0 ? StatsRaw.GetValue("Passive2AttackPower", TalantLevel(TalantId.Passive2) - 1) : 0);
		}
	}
	
	public int Passive2AttackBonus {
		get {
			return (int)(TalantLevel(TalantId.Passive2) > 0 ? StatsRaw.GetValue("Passive2AttackBonus", TalantLevel(TalantId.Passive2) - 1) : 0);
		}
	}
	#endregion // TalantId.Passive2
	#region Talant X
	public float Passive3MoveSpeed {
		get {
			// A multiplier rather than a flat bonus, so level 0 returns 1 and leaves move speed
			// unchanged.
			return TalantLevel(TalantId.Passive3) > 0 ? StatsRaw.GetValue("Passive3MoveSpeed", TalantLevel(TalantId.Passive3) - 1) : 1f;
		}
	}
	#endregion // TalantId.Passive3
	#region Talant X
	public int Passive4Defence {
		get {
			return (int)(TalantLevel(TalantId.Passive4) > 0 ? StatsRaw.GetValue("Passive4Defence", TalantLevel(TalantId.Passive4) - 1) : 0);
		}
	}
	#endregion // TalantId.Passive4

	
	#region Talant X
	
	/// <summary>
	/// Public properties like this one can be named as placeholders in a stats template.
	/// </summary>
	public int Passive2AttackPowerMin {
		get {
			return Passive2AttackPower;
		}
	}
	
	public int Passive2AttackPowerMax {
		get {
			// Upper end of the talent's attack range: power plus bonus, for example 40 + 15 = 55.
			return Passive2AttackPower + Passive2AttackBonus;
		}
	}
	#endregion // TalantId.Passive2
	#region Talant X
	
	public bool IsSpecialExEnabled {
		get {
			// Enabled by any nonzero level of this talent.
			return TalantLevel(TalantId.SpecialEx) > 0;
		}
	}
	#endregion // TalantId.SpecialEx

	#endregion // Hero Talants
	
	/// <summary>
	/// The order matters. Level is computed first so the base class fills statsValuesBase for the
	/// new level. Talent bonuses are added next, and equipment is applied last, so equipment
	/// multipliers also scale the talent bonuses.
	/// </summary>
	override protected void updateStatsInternal() {
		calculateLevel();
		
		base.updateStatsInternal();
		
		// Talents
		statsValuesBase[(int)StatsDB.StatId.Health] += Passive1Health;
		statsValuesBase[(int)StatsDB.StatId.AttackPower] += Passive2AttackPower;
		statsValuesBase[(int)StatsDB.StatId.AttackBonus] += Passive2AttackBonus;
		// Move speed - use multiplier because different heroes have different flat move speed value
		statsValuesBase[(int)StatsDB.StatId.MoveSpeed] *= Passive3MoveSpeed;
		statsValuesBase[(int)StatsDB.StatId.Defence] += Passive4Defence;
		
		updateEquipmentInternal();
	}

	/// <summary>
	/// Specials from all equipped items are merged into one modifier per stat, and each stat then
	/// gets its add followed by its mul. For example, base 100 with add 20 and mul 1.1 becomes 132.
	/// </summary>
	void updateEquipmentInternal() {
		// and equipment modifs
		var modifiers = new Dictionary<StatsDB.StatId, StatsDB.StatModifier>();
		foreach(EquipmentSlot slot in equipment.Slots) {
			if(slot.Item != null) {
				slot.Item.ApplyStatsModifiers(ref modifiers);
			}
		}
		foreach(var modif in modifiers) {
			statsValuesBase[(int)modif.Key] += modif.Value.add;
			statsValuesBase[(int)modif.Key] *= modif.Value.mul;
		}
	}

	// Need all functions for level
	void calculateLevel() {
		Level = StatsDB.GetLevelForExperience(Experience);
	}

	public bool CanUpgradeTalant(TalantId talantId) {
		var currentTalantLevel = TalantLevel(talantId);
		var maxTalentLevel = StatsDB.UpgradeTalantsInfo[(int)talantId].Length;
		// An upgrade is possible while steps remain and the next step's MinLevel is at most
		// Level+1, so a level-5 hero may take a step that requires level 6.
		return currentTalantLevel < maxTalentLevel && 
			Level + 1 >= StatsDB.UpgradeTalantsInfo[(int)talantId][currentTalantLevel].MinLevel;
	}

	/// <summary>
	/// Cost of the next step, or 0 once every step has been taken.
	/// </summary>
	public int UpgradeTalantCost(TalantId talantId) {
		var currentTalantLevel = Talants[(int)talantId];
		return currentTalantLevel < StatsDB.UpgradeTalantsInfo[(int)talantId].Length 
			? StatsDB.UpgradeTalantsInfo[(int)talantId][currentTalantLevel].Cost : 0;
	}
	
	/// <summary>
	/// Crystal cost of the next step, or 0 once the talent is at its last level.
	/// </summary>
	public int UpgradeTalantCristallsCost(TalantId talantId) {
		var currentTalantLevel = Talants[(int)talantId];
		return currentTalantLevel < StatsDB.UpgradeTalantsInfo[(int)talantId].Length 
			? StatsDB.UpgradeTalantsInfo[(int)talantId][currentTalantLevel].Cristalls : 0;
	}
	
	/// <summary>
	/// Duration in seconds of the next step, or 0 at the last level; a zero time makes
	/// HACK_StartUpgradingTalant finish immediately.
	/// </summary>
	public int UpgradeTalantTime(TalantId talantId) {
		var currentTalantLevel = Talants[(int)talantId];
		return currentTalantLevel < StatsDB.UpgradeTalantsInfo[(int)talantId].Length 
			? StatsDB.UpgradeTalantsInfo[(int)talantId][currentTalantLevel].Time : 0;
	}
	
	/// <summary>
	/// Rounds up when a millisecond part remains, so 4.3 s left reports 5; a finish time already
	/// passed reports 0.
	/// </summary>
	public int UpgradingTalantRemainingTime() {
		DateTime finishTime = UpgradingTalantFinishTime;
		if(UpgradingTalantFinishTime <= DateTime.Now) {
			return 0;
		}

		TimeSpan span = (finishTime - DateTime.Now); 
		int totalSeconds = (int)span.TotalSeconds;
		if(span.Milliseconds > 0) {
			// Add one for (hypotetically) unfinished second!
			totalSeconds ++;
		}
		return totalSeconds;
	}
	
	/// <summary>
	/// Example: a 600 s step with 150 s remaining gives 0.75. The total comes from the current
	/// level's step, which is still the step in progress.
	/// </summary>
	public float UpgradingTalantProgress() {
		if(UpgradingTalantId == TalantIdNone) {
			return 0f;
		}
		
		float totalValue = UpgradeTalantTime(UpgradingTalantId);
		float currentValue = UpgradingTalantRemainingTime();
		return Mathf.Clamp(1f - (currentValue / totalValue), 0f, 1f);
	}
	
	/// <summary>
	/// Crystals to finish now, rounded up: progress 0.75 with a full price of 40 costs 10, and 0.74
	/// costs 10.4, which rounds up to 11.
	/// </summary>
	public int UpgradingTalantFinishCost() {
		if(UpgradingTalantId == TalantIdNone) {
			return 0;
		}
		var talantLevel = Talants[(int)UpgradingTalantId];
		float costByTime = StatsDB.UpgradeTalantsInfo[(int)UpgradingTalantId][talantLevel].CristallsForTime;
		return Mathf.CeilToInt((1f - UpgradingTalantProgress()) * costByTime);
	}
	#endregion // public methods
	
	#region serialization
	/// <summary>
	/// Produces the flat dictionary that Deserialize reads back. Times are written with
	/// DateTime.ToString on the local clock, and equipment and campaign data are nested
	/// dictionaries. Talent levels are keyed by index and scrolls by name. Mail, friends, quests
	/// and the icon are not written.
	/// </summary>
	public Dictionary<string, object> Serialize() {
		var serializedObject = new Dictionary<string, object>() {
			{ jsonExperienceValueString, Experience },
			{ jsonSurvivalTokensValueString, SurvivalTokens },
			{ jsonUpgradingTalantIdValueString, (int)UpgradingTalantId },
			{ jsonUpgradingTalantFinishTimeValueString, UpgradingTalantFinishTime.ToString() },
			{ jsonHeroNameValueString, HeroName },
			{ jsonHeroGuidValueString, HeroGuid },
			{ jsonEquipmentDataString, equipment.Serialize() },
			{ jsonCampaignProgressDataString, CampaignInfo.Serialize() },
			{ jsonEnergyString, CachedEnergyPoints },
			{ jsonEnergyRefreshTimeString, CachedEnergyRefreshTime.ToString() },
			{ jsonFreeBoostsStr, (int)FreeBoost },
			{ jsonSurvivalPointsStr, SurvivalPoints },
		};
		
		for(int i = 0; i < Enum.GetValues(typeof(TalantId)).Length; i++) {
			serializedObject.Add(string.Format(jsonTalantLevelMaskString, i), Talants[i]);
		}
		foreach(ScrollType scrollType in Enum.GetValues(typeof(ScrollType))) {
			serializedObject.Add(string.Format(jsonScrollCountMaskString, scrollType.ToString()), scrolls[(int)scrollType]);
		}
		
		return serializedObject;
	}

	/// <summary>
	/// Reads only identity, experience, icon, talent levels and equipment, then recomputes stats;
	/// energy, scrolls, campaign and friend data stay at their defaults. The hero_id value must
	/// name a hero that CreateEmptyHero knows.
	/// </summary>
	public static HeroStats DeserializeHeroShort(JToken heroData) {
		var heroId = Utility.EnumFromString<PlayerInfo.HeroId>((string)heroData[jsonHeroIdString], PlayerInfo.HeroId.None);
		var newHero = CreateEmptyHero(heroId);

		newHero.HeroName = (string)heroData[jsonHeroNameValueString];
		newHero.HeroGuid = (int)heroData[jsonHeroGuidValueString];
		
		newHero.Experience = (int)heroData[jsonExperienceValueString];
		
		newHero.IconId = (string)heroData[jsonIconString];

		var talants = heroData["talantLevels"] as JArray;
		for(int i = 0, n = Enum.GetValues(typeof(TalantId)).Length; i < n; i++) {
			newHero.Talants[i] = (int)talants[i];
		}

		// The equipment token is turned back into JSON text and parsed with Json.Deserialize,
		// because HeroEquipment.Deserialize takes a dictionary rather than a JToken.
		var equipmentData = Json.Deserialize(new System.IO.StringReader(heroData[jsonEquipmentDataString].ToString())) as Dictionary<string, object>;
		newHero.equipment.Deserialize(equipmentData);
		newHero.UpdateStats();
		
		return newHero;
	}
	
	public static HeroStats DeserializeHero(JToken heroData) {
		// get server time delta
		TimeSpan serverTimeDelta = ConnectionManager.Instance.GetServerTime() - DateTime.Now;

		var heroId = Utility.EnumFromString<PlayerInfo.HeroId>((string)heroData[jsonHeroIdString], PlayerInfo.HeroId.None);
		var newHero = CreateEmptyHero(heroId);

		newHero.Experience = (int)heroData[jsonExperienceValueString];
		newHero.SurvivalTokens = (int)heroData[jsonSurvivalTokensValueString];
		newHero.UpgradingTalantId = (TalantId)((int)heroData[jsonUpgradingTalantIdValueString]);
		// Read as an enum name, falling back to ScrollTypeNone.
		newHero.FreeBoost = Utility.EnumFromString<ScrollType>((string)heroData[jsonFreeBoostsStr], ScrollTypeNone);
		newHero.SurvivalPoints = (int)heroData[jsonSurvivalPointsStr];
		// The finish time is parsed only while an upgrade is in progress; otherwise it is set to
		// the current time, matching the constructor.
		if(newHero.UpgradingTalantId != TalantIdNone) {
			var upgradingTalantFinishTime = (string)heroData[jsonUpgradingTalantFinishTimeValueString];
			newHero.UpgradingTalantFinishTime = DateTime.Parse(upgradingTalantFinishTime) - serverTimeDelta;
		} else {
			newHero.UpgradingTalantFinishTime = DateTime.Now;
		}
		newHero.CachedEnergyPoints = (int)heroData[jsonEnergyString];
		newHero.CachedEnergyRefreshTime = DateTime.Parse((string)heroData[jsonEnergyRefreshTimeString]) - serverTimeDelta;
		
		newHero.HeroName = (string)heroData[jsonHeroNameValueString];
		newHero.HeroGuid = (int)heroData[jsonHeroGuidValueString];
		
		newHero.IconId = (string)heroData[jsonIconString];
		
		var talants = heroData["talantLevels"] as JArray;
		for(int i = 0, n = Enum.GetValues(typeof(TalantId)).Length; i < n; i++) {
			newHero.Talants[i] = (int)talants[i];
		}

		foreach(ScrollType scrollType in Enum.GetValues(typeof(ScrollType))) {
			var maskName = string.Format(jsonScrollCountMaskString, scrollType.ToString());
			// A scroll type with no key loads as 0.
			if(heroData[maskName] == null) {
				newHero.scrolls[(int)scrollType] = 0;
			} else {
				newHero.scrolls[(int)scrollType] = (int)heroData[maskName];
			}
		}
		
		var equipmentData = Json.Deserialize(new System.IO.StringReader(heroData[jsonEquipmentDataString].ToString())) as Dictionary<string, object>;
		newHero.equipment.Deserialize(equipmentData);
		
		var campaignData = Json.Deserialize(new System.IO.StringReader(heroData[jsonCampaignProgressDataString].ToString())) as Dictionary<string, object>;
		newHero.CampaignInfo.Deserialize(campaignData);
		
		// quests
		newHero.Quests = new Dictionary<string, Quest>();
		// Each quest entry is rebuilt from its own JSON token and keyed by its name.
		foreach(KeyValuePair<string, JToken> pair in (heroData[jsonQuestsStr] as JObject)) {
			newHero.Quests[pair.Key] = new Quest(pair.Value);
		}

		// mail
		newHero.Mail = new Dictionary<long, MailData>();
		foreach(KeyValuePair<string, JToken> pair in heroData[jsonMailString] as JObject) {
			// Mail keys arrive as numeric strings and are converted to long ids.
			newHero.Mail[Convert.ToInt64(pair.Key)] = new MailData(pair.Value);
		}
		
		// Friends
		newHero.Friends = new Dictionary<long, FriendState>();
		foreach(KeyValuePair<string, JToken> part in heroData[jsonFriendsString] as JObject) {
			foreach(KeyValuePair<string, JToken> friend in part.Value as JObject) {
				// Friends are nested two levels deep, and Utility.MakeId combines the outer and
				// inner integer keys into one long key. An unrecognised state string becomes
				// FriendState.unknown.
				newHero.Friends[Utility.MakeId(Convert.ToInt32(part.Key), Convert.ToInt32(friend.Key))] = 
					Utility.EnumFromString<FriendState>((string)friend.Value, FriendState.unknown);
			}
		}

		// MatesUsed
		newHero.MatesUsed = new Dictionary<long, DateTime>();
		foreach(KeyValuePair<string, JToken> part in heroData[jsonMatesUsedString] as JObject) {
			foreach(KeyValuePair<string, JToken> friend in part.Value as JObject) {
				// These timestamps are stored as parsed, without the server offset, and
				// HenchmenAvailable compares them against server time.
				newHero.MatesUsed[Utility.MakeId(Convert.ToInt32(part.Key), Convert.ToInt32(friend.Key))] = DateTime.Parse((string)friend.Value);
			}
		}
		
		newHero.UpdateStats();
		
		return newHero;
	}
	
	/// <summary>
	/// Reads the dictionary written by Serialize and returns false if the equipment or campaign
	/// data is missing or rejected. Fields assigned before that point keep their new values.
	/// Integer keys fall back to defaults, but the two time keys must be present.
	/// </summary>
	public bool Deserialize(Dictionary<string, object> serializedObject) {
		// get server time delta
		TimeSpan serverTimeDelta = ConnectionManager.Instance.GetServerTime() - DateTime.UtcNow;
		
		Experience = Utility.jsonReadInt(serializedObject, jsonExperienceValueString, 0);
		SurvivalTokens = Utility.jsonReadInt(serializedObject, jsonSurvivalTokensValueString, 0);
		UpgradingTalantId = (TalantId)Utility.jsonReadInt(serializedObject, jsonUpgradingTalantIdValueString, (int)TalantIdNone);
		FreeBoost = (ScrollType)Utility.jsonReadInt(serializedObject, jsonFreeBoostsStr, 0);
		SurvivalPoints = Utility.jsonReadInt(serializedObject, jsonSurvivalPointsStr, 0);
		if(UpgradingTalantId != TalantIdNone) {
			var upgradingTalantFinishTime = serializedObject[jsonUpgradingTalantFinishTimeValueString] as string;
			UpgradingTalantFinishTime = DateTime.Parse(upgradingTalantFinishTime) - serverTimeDelta;
		} else {
			UpgradingTalantFinishTime = DateTime.Now;
		}
		CachedEnergyPoints = Utility.jsonReadInt(serializedObject, jsonEnergyString, 0);
		// Energy is then normalized through HACK_AddEnergy(0), which applies the regeneration owed
		// since the stored time.
		CachedEnergyRefreshTime = DateTime.Parse(serializedObject[jsonEnergyRefreshTimeString] as string) - serverTimeDelta;
		// Try to fix energy refresh time due fast time changing error
		HACK_AddEnergy(0);

		HeroName = serializedObject[jsonHeroNameValueString] as string;
		HeroGuid = Utility.jsonReadInt(serializedObject, jsonHeroGuidValueString, 0);
		
		// A talent with no key logs a warning and loads as 0.
		for(int i = 0; i < Enum.GetValues(typeof(TalantId)).Length; i++) {
			var maskName = string.Format(jsonTalantLevelMaskString, i);
			if(!serializedObject.ContainsKey(maskName)) {
				Debug.LogWarning("Load hero '" + HeroName + "' warning: missed talant level for talant #" + i + " (set to 0)");
				Talants[i] = 0;
			} else {
				Talants[i] = Utility.jsonReadInt(serializedObject, maskName, 0);
			}
		}
		
		foreach(ScrollType scrollType in Enum.GetValues(typeof(ScrollType))) {
			var maskName = string.Format(jsonScrollCountMaskString, scrollType.ToString());
			if(!serializedObject.ContainsKey(maskName)) {
				Debug.LogWarning("Load hero '" + HeroName + "' warning: missed boost count for #" + scrollType.ToString() + " (set to 0)");
				scrolls[(int)scrollType] = 0;
			} else {
				scrolls[(int)scrollType] = Utility.jsonReadInt(serializedObject, maskName, 0);
			}
		}
		
		var equipmentData = serializedObject[jsonEquipmentDataString] as Dictionary<string, object>;
		if(equipmentData == null || !equipment.Deserialize(equipmentData)) {
			Debug.LogError("Failed to load hero '" + HeroName + "': equipment data is broken!");
			return false;
		}
		
		var campaignData = serializedObject[jsonCampaignProgressDataString] as Dictionary<string, object>;
		if(campaignData == null || !CampaignInfo.Deserialize(campaignData)) {
			Debug.LogError("Failed to load hero '" + HeroName + "': campaign data is broken!");
			return false;
		}

		// Quests are reset to empty; mail, friends and MatesUsed are left as they were.
		Quests = new Dictionary<string, Quest>();
		UpdateStats();
		return true;
	}
	
	/// <summary>
	/// Logs an error and returns false when the named key is absent.
	/// </summary>
	bool checkSerializedValue(Dictionary<string, object> serializedObject, string valueName) {
		if(!serializedObject.ContainsKey(valueName)) {
			Debug.LogError("Failed to load hero: missed '" + valueName + "' value!");
			return false;
		}
		return true;
	}
	#endregion // serialization

	/// <summary>
	/// Forwards a damage event to every special of every equipped item, skipping empty slots.
	/// </summary>
	public void OnDamageDealed(BaseUnitController owner, BaseUnitController receiver, BaseUnitController.DamageAttackType attackType) {
		foreach(var slot in equipment.Slots) {
			if(slot != null && slot.Item != null) {
				foreach(var special in slot.Item.Specials) {
					special.OnDamageDealed(owner, receiver, attackType);
				}
			}
		}
	}
	
	/// <summary>
	/// Same forwarding as OnDamageDealed, for attack hits.
	/// </summary>
	public void OnAttackHit(BaseUnitController owner) {
		foreach(var slot in equipment.Slots) {
			if(slot != null && slot.Item != null) {
				foreach(var special in slot.Item.Specials) {
					special.OnAttackHit(owner);
				}
			}
		}
	}

	#region Helper Classes
	/// <summary>
	/// Pairs potion data, looked up once at construction, with a count; PotionData is null if the
	/// id is not a potion.
	/// </summary>
	public class EquippedPotionInfo {
		public readonly PotionItemData PotionData;
		public int Count;

		public EquippedPotionInfo(string potionId, int count) {
			PotionData = ItemsDB.GetItemData(potionId) as PotionItemData;
			Count = count;
		}
	}

	/// <summary>
	/// Values index the scrolls array, whose size comes from this enum's member count, and names
	/// form the scroll_{name} save keys. Renaming a member changes its save key.
	/// </summary>
	[Serializable]
	public enum ScrollType {
		PveHealth,
		PveAttack,
		PveDefence,
		PveCrit,
		PvpAttack,
		PvpDefence,
		PvpThorns,
		PvpDoubleRating,
		UpgradeItemChance,
		UpgradeItemChanceBig,
	}
	#endregion // Helper Classes
}
