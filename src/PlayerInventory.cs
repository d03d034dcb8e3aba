/*
 * Holds the player's items in an ordered list where only the first AvailableSlotsCount entries
 * count as usable slots. HACK_AddItem applies currency and stat rewards to PlayerInfo and merges
 * other items into stacks, HACK_RemoveItem drops an entry, and Serialize and Deserialize save and
 * restore the list, the slot count and HACK_LastItemGuid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory { 
	const int DefaultSlotsCount = 8;
	const string jsonSlotsCountValueString		= "SlotsCount";
	const string jsonItemsArrayValueString		= "Items";

	const string jsonLastItemGuidString			= "LastItemGuid";

	public int HACK_LastItemGuid;
	
	readonly List<InventoryItem> items = new List<InventoryItem>();
	
	
	public PlayerInventory () {
		AvailableSlotsCount = DefaultSlotsCount;
	}

	public IEnumerable<InventoryItem> Items {
		get { return items; }
	}

	public int AvailableSlotsCount { get; private set; }

	public int OccupiedSlotsCount { get { return items.Count; } }

	public bool IsInventoryFull { get { return OccupiedSlotsCount >= AvailableSlotsCount; } }

	/// <summary>
	/// Items can outnumber slots, so this caps the usable count; with 8 slots and 10 items it is 8.
	/// </summary>
	public int AvailableItemsCount { get { return Math.Min (AvailableSlotsCount, OccupiedSlotsCount); } }

	public int AdditionalSlotsPrice { get { return StatsDB.BuyInventorySlotsCost; } }

	public InventoryItem this[int index] { get { return items[index]; } }

	/// <summary>
	/// Finds the item by list position; with 8 slots an item at index 9 returns false, as does an
	/// item not in the list (index -1).
	/// </summary>
	public bool CheckAvailableStatus (InventoryItem inventoryItem) {
		int inventoryItemIndex = items.FindIndex (x => x == inventoryItem);
		return inventoryItemIndex >= 0 && inventoryItemIndex < AvailableSlotsCount;
	}

	public bool CheckAvailableStatusOnIndex (int index) { 
		return index >= 0 && index < AvailableSlotsCount;
	}

	/// <summary>
	/// Sums Count over matching resource items in the available slots only, so resources stored
	/// past the slot limit are not counted.
	/// </summary>
	public int GetAvailableResourceCount (ItemsDB.Rarity rarity) { 
		string resourceItemId = ItemsDB.GetResourceItemData (rarity).ItemId;
		int result = 0;
		for (int i = 0, endI = AvailableItemsCount; i < endI; ++i) { 
			InventoryItem inventoryItem = this[i];
			if (inventoryItem != null && inventoryItem.Data.ItemId == resourceItemId) { 
				result += inventoryItem.Count;
			}
		}
		return result;
	}

	public bool HasItemWithId(string itemId) { 
		foreach (InventoryItem item in this.items) { 
			if (item.Data.ItemId == itemId) { 
				return true;
			}
		}
		return false;
	}
	
	
	public void HACK_SetAvailableSlotsCount (int value) {
		AvailableSlotsCount = value;
	}

	/// <summary>
	/// Returns false for null input or an unresolvable reward; the slot limit is not checked, so
	/// added items may land past AvailableSlotsCount.
	/// </summary>
	public bool HACK_AddItem (InventoryItem newItem) {
		if (newItem == null) { 
			return false;
		}

		// Most reward items are not stored as such: gold, crystals, experience, tokens, energy and
		// scrolls are applied to PlayerInfo or the active hero and return true at once.
		if ((newItem.Data.ItemType & InventoryItem.Type.RewardItem) != 0) { 
			RewardItem rewardItem = newItem as RewardItem;
			if (rewardItem == null) { 
				Debug.LogError ("Failed to add Reward Item to the inventory - item is not a RewardItem! (itemId = '" + newItem.Data.ItemId + "')!");
				return false;
			}

			if (rewardItem.RewardData.RewardItemId == ItemsDB.GoldRewardItemId) { 
				PlayerInfo.Instance.HACK_AddGold (rewardItem.Count);
				return true;
			}
			else if (rewardItem.RewardData.RewardItemId == ItemsDB.CrystalsRewardItemId) { 
				PlayerInfo.Instance.HACK_AddCrystals (rewardItem.Count);
				return true;
			}
			else if (rewardItem.RewardData.RewardItemId == ItemsDB.ExperienceRewardItemId) { 
				PlayerInfo.ActiveHero.HACK_AddExperience (rewardItem.Count);
				return true;
			}
			else if (rewardItem.RewardData.RewardItemId == ItemsDB.SurvivalTokenItemId) { 
				PlayerInfo.ActiveHero.HACK_AddSurvivalTokens (rewardItem.Count);
				return true;
			}
			else if (rewardItem.RewardData.RewardItemId == ItemsDB.EnergyRewardItemId) { 
				PlayerInfo.ActiveHero.HACK_AddEnergy (rewardItem.Count);
				return true;
			}
			else if (rewardItem.RewardData.RewardItemId == ItemsDB.EnergyRewardFullItemId) { 
				PlayerInfo.ActiveHero.HACK_RefreshEnergy ();
				return true;
			}
			else if (ItemsDB.IsScrollItemId(rewardItem.RewardData.RewardItemId)) { 
				// The reward id is parsed as a ScrollType name, so scroll ids must match enum
				// member names.
				PlayerInfo.ActiveHero.HACK_AddBoostScrolls ((HeroStats.ScrollType)Enum.Parse(typeof(HeroStats.ScrollType), rewardItem.RewardData.RewardItemId), rewardItem.Count);
				return true;
			}
			else { 
				InventoryItemData itemData = ItemsDB.GetItemData (rewardItem.RewardData.RewardItemId);
				if (itemData == null) { 
					Debug.LogError ("Failed to add Reward Item to the inventory - reward item with id '" + rewardItem.RewardData.RewardItemId + "' not found!");
					return false;
				}

				// Other rewards become a real item of the referenced data, carrying the reward's
				// count into the stacking code below.
				newItem = InventoryItem.FromItemData (itemData);
				newItem.Count = rewardItem.Count;
			}
		}
		// First tops up existing stacks of the same id that have room; for example with
		// MaxStackCount 5, an existing stack of 3 and 9 incoming, 2 move over and 7 remain.
		if (newItem.Data.MaxStackCount > 1) {
			foreach (InventoryItem item in this.items) {
				if (item.Data.ItemId == newItem.Data.ItemId && item.Data.MaxStackCount > item.Count) {
					int countToAdd = Math.Min (newItem.Count, item.Data.MaxStackCount - item.Count);
					newItem.Count -= countToAdd;
					item.Count += countToAdd;
					if (newItem.Count == 0) { 
						return true;
					}
				}
			}
		}
		// Leftover that fits one stack is added as newItem itself with a fresh guid; otherwise a
		// new item is made per stack, so the 7 left above become stacks of 5 and 2 and newItem
		// itself is not stored.
		if (newItem.Count <= newItem.Data.MaxStackCount) { 
			newItem.HACK_SetGuid ();
			items.Add (newItem);
		} else {
			while (newItem.Count > 0) { 
				InventoryItem item = InventoryItem.FromItemData (newItem.Data);
				item.Count = Math.Min (newItem.Count, newItem.Data.MaxStackCount);
				newItem.Count -= item.Count;
				item.HACK_SetGuid ();
				items.Add (item);
			}
		}

		return true;
	}
	
	public bool HACK_RemoveItem (InventoryItem itemToRemove) {
		if (itemToRemove == null) { 
			return false;
		}

		bool ok = items.Contains (itemToRemove);
		if (ok) { 
			items.Remove (itemToRemove);
		}
		return ok;
	}

	
	public Dictionary<string, object> Serialize () {
		List<Dictionary<string, object>> serializedItemList = new List<Dictionary<string, object>> ();
		foreach (InventoryItem item in this.items) { 
			serializedItemList.Add (item.Serialize ());
		}

		return new Dictionary<string, object> () { 
			{ jsonItemsArrayValueString , serializedItemList },
			{ jsonSlotsCountValueString, AvailableSlotsCount },
			{ jsonLastItemGuidString, HACK_LastItemGuid }
		};
	}

	public void Deserialize (Dictionary<string, object> serializedObject) { 
		// Clears previous state before reading; the slot count read below replaces this default,
		// with 0 passed as the fallback.
		AvailableSlotsCount = DefaultSlotsCount;
		items.Clear ();

		AvailableSlotsCount = Utility.jsonReadInt (serializedObject, jsonSlotsCountValueString, 0);
		HACK_LastItemGuid = Utility.jsonReadInt (serializedObject, jsonLastItemGuidString, 0);

		// The items key is read with the dictionary indexer, which throws KeyNotFoundException if
		// it is absent; entries that deserialize to null are skipped.
		List<object> serializedItemList = serializedObject [jsonItemsArrayValueString] as List<object>;
		if (serializedItemList != null) {
			foreach (Dictionary<string, object> serializedItem in serializedItemList) {
				InventoryItem item = InventoryItem.DeserializeItem (serializedItem);
				if (item != null) {
					items.Add (item);
				}
			}
		}
	}
}
