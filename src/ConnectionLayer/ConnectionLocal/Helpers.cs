/*
 * Helpers for the local connection that validate hero names, find items for item operations by
 * ItemGuid, and run the mission reward pipeline. StartDungeonRoom rolls enemy packs first and then
 * pre-rolls reward items, each tagged with a random enemy ordinal, into StartMissionData. At claim
 * time, CalculateMissionRewards keeps the entries that dropped, and AddRewards instantiates them
 * through CreateRewardItem(RewardItemInfo). Upgradeable items get random specials through
 * RollItemSpecials and selectSpecialsForItem. The methods read and change global PlayerInfo state,
 * and the item lookups report failure through context.ErrorCode.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace ConnectionLayer.ConnectionLocal
{
	static class Helpers
	{


		/// <summary>
		/// Returns HeroNameTooShort under 3 characters and HeroNameBusy when any existing hero has
		/// exactly this name (case-sensitive); otherwise it returns NoError. heroName must not be
		/// null.
		/// </summary>
		public static Connection.ErrorCode CheckHeroName(string heroName) {
			if (heroName.Length < 3) {
				return Connection.ErrorCode.HeroNameTooShort;
			}
			foreach (var hero in PlayerInfo.Instance.Heroes) {
				if (hero.HeroName == heroName) {
					return Connection.ErrorCode.HeroNameBusy;
				}
			}
			return Connection.ErrorCode.NoError;
		}

		/// <summary>
		/// Returns the first slot whose equipped item matches ItemGuid. It sets ErrorCode only on a
		/// miss (UnknownId), so callers must reset it beforehand.
		/// </summary>
		public static EquipmentSlot.SlotType GetEquipmentSlotForOperation(Connection.ItemOperationContext context) {
			foreach (EquipmentSlot.SlotType slot in Enum.GetValues(typeof(EquipmentSlot.SlotType))) {
				var item = PlayerInfo.ActiveHero.EquippedItem(slot);
				if (item != null && item.ItemGuid == context.ItemGuid) {
					return slot;
				}
			}

			context.ErrorCode = Connection.ErrorCode.UnknownId;
			return EquipmentSlot.SlotType.None;
		}

		/// <summary>
		/// Equipment is searched before inventory, so an equipped match wins. An inventory match
		/// that is not an EquipmentItem counts as an unknown id.
		/// </summary>
		public static EquipmentItem GetEquipmentItemForOperation(Connection.ItemOperationContext context, bool lookInInventory = true, bool lookInEquipment = true) {
			context.ErrorCode = Connection.ErrorCode.NoError;

			if (lookInEquipment) {
				// A miss here leaves ErrorCode at UnknownId; a later inventory hit resets it to
				// NoError inside GetInventoryItemForOperation.
				var slot = GetEquipmentSlotForOperation(context);
				if (slot != EquipmentSlot.SlotType.None) {
					return PlayerInfo.ActiveHero.EquippedItem(slot);
				}
			}

			if (lookInInventory) {
				var item = GetInventoryItemForOperation(context);
				if (item != null) {
					var equipItem = item as EquipmentItem;
					if (equipItem == null) {
						context.ErrorCode = Connection.ErrorCode.UnknownId;
						return null;
					}
					return equipItem;
				}
			}

			// Reached when neither enabled search matched, including when both flags are false.
			context.ErrorCode = Connection.ErrorCode.UnknownId;
			return null;
		}

		public static InventoryItem GetInventoryItemForOperation(Connection.ItemOperationContext context) {
			
			
			// Linear scan over indices 0 to AvailableItemsCount-1, skipping empty slots; ErrorCode
			// is set on both outcomes.
			for (int i=0, iend=PlayerInfo.Inventory.AvailableItemsCount; i<iend; i++) {

				var invItm = PlayerInfo.Inventory[i];
				if (invItm != null && invItm.ItemGuid == context.ItemGuid) {
					context.ErrorCode = Connection.ErrorCode.NoError;
					return invItm;
				}
			}

			context.ErrorCode = Connection.ErrorCode.UnknownId;
			return null;
		}

		/// <summary>
		/// Gold and experience come from missionData whatever the result. Only pre-rolled items are
		/// filtered: on victory all are kept, otherwise only those whose enemy ordinal key is below
		/// killedEnemiesCount. For example, 5 kills keeps keys 1 to 4.
		/// </summary>
		public static GameLoader.MissionRewards CalculateMissionRewards(GameLoader.StartMissionData missionData, GameResult gameResult, int killedEnemiesCount) {
			var missionInfo = MissionsDB.Instance.GetMissionInfo(missionData.MissionId);

			List<ItemsDB.RewardItemInfo> rewardItems = new List<ItemsDB.RewardItemInfo>();
			foreach (var rewardItem in missionData.RewardItems) {
				// Choose only rewards that were dropped
				if (gameResult == GameResult.victory || rewardItem.Key < killedEnemiesCount) {
					rewardItems.Add(rewardItem.Value);
				}
			}
			int rewardGold = missionData.RewardGold;
			int rewardExperience = missionData.RewardExperience;

			// Check for reward related to victory/survival.
			if (missionInfo.GameType == MissionsDB.GameType.Campaign) {
				// Give reward items for defeating volo könig first time
				var accomplished = PlayerInfo.ActiveHero.CampaignInfo.IsMissionAccomplished(missionData.MissionId);
			    // Because the claim handler marks the mission only after this runs, hero rewards
			    // come only with the first campaign victory.
			    if (!accomplished && gameResult == GameResult.victory) {
			        rewardItems.AddRange(
			            MissionsDB.Instance.GetHeroRewards(PlayerInfo.ActiveHero.HeroId, missionData.MissionId));
			    }
			} else if (missionInfo.GameType == MissionsDB.GameType.Survival) {
				// Survival adds gold per kill, e.g. 10 per kill with 12 kills adds 120 on top of
				// RewardGold.
				rewardGold += missionInfo.RegularKillGoldReward*killedEnemiesCount;
			}
			
			var result = new GameLoader.MissionRewards(rewardExperience, rewardGold, 0, rewardItems);

			return result;
		}

		/// <summary>
		/// Items that fail to instantiate are skipped. Experience is applied when non-zero, gold
		/// only when positive.
		/// </summary>
		public static void AddRewards(GameLoader.MissionRewards rewards) {
			foreach (var rewardItem in rewards.Items) {
				var invItem = CreateRewardItem(rewardItem);
				if (invItem != null) {
					PlayerInfo.Inventory.HACK_AddItem(invItem);
				}
			}

			if (rewards.Experience != 0) {
				PlayerInfo.ActiveHero.HACK_AddExperience(rewards.Experience);
			}
			if (rewards.Gold > 0) {
				PlayerInfo.Instance.HACK_AddGold(rewards.Gold);
			}
		}

		/// <summary>
		/// Builds a fresh mission with a new GUID; its MissionId is the dungeon id. The reward
		/// table is indexed by dungeon level plus room difficulty, e.g. level 2 and difficulty 1
		/// use Rewards[3].
		/// </summary>
		public static GameLoader.StartMissionData StartDungeonRoom(DungeonInstance dungeon, DungeonInstance.Room room) {
			var result = new GameLoader.StartMissionData {GameGuid = Guid.NewGuid().ToString(), MissionId = dungeon.DungeonInfo.DungeonId, Boosts = new Dictionary<HeroStats.ScrollType, int>(), DifficultyLevel = room.RoomInfo.Difficulty};
			// Calculate enemies count
			var curLevelInfo = dungeon.DungeonInfo.Rooms[room.RoomInfo.RoomId];
			// Packs are rolled before rewards because the enemy total bounds the drop ordinals.
			var totalEnemies = RollPacksForMission(result, curLevelInfo.StartWaveOffset, curLevelInfo.WavesCount);

			// Calculate rewards
			var rewardsDifficulty = dungeon.Level + curLevelInfo.Difficulty;
			RollRewardsForMission(result, totalEnemies, dungeon.DungeonInfo.Rewards[rewardsDifficulty]);
			return result;
		}

		/// <summary>
		/// Each wave gets one pack id chosen uniformly at random, and the pack's member list is
		/// copied so the mission does not share the database list. Returns the summed member count,
		/// or 0 with EnemiesPacks untouched when loading fails.
		/// </summary>
		public static int RollPacksForMission(GameLoader.StartMissionData result, int startWaveIndex, int wavesCount) {
			int totalEnemiesToSpawn = 0;

			var packs = MissionsDB.LoadPacksForMisssion (result.MissionId);
			var waves = MissionsDB.LoadWavesForMission (result.MissionId, startWaveIndex, wavesCount, packs);

			if (packs == null || waves == null) {
				Debug.LogError ("Failed to load enemies spawn info for ");
				return 0;
			}

			result.EnemiesPacks = new List<EnemySpawnController.PackInfo>(waves.Count);
			foreach (var wave in waves) {
				string packId = wave.PacksIds.Length > 0 ? wave.PacksIds [UnityEngine.Random.Range (0, wave.PacksIds.Length)] :  wave.PacksIds [0];
				var members = new List<MissionsDB.PackMember>(packs[packId]);
				result.EnemiesPacks.Add(new EnemySpawnController.PackInfo{MaxTime = wave.MaxTime, MinEnemies = wave.MinEnemies, Members = members, Room = wave.Room});
				totalEnemiesToSpawn += members.Count;
			}
			return totalEnemiesToSpawn;
		}

		/// <summary>
		/// Draws a count uniformly in MinItems..MaxItems (integer Range excludes its max, hence
		/// +1), then picks weighted entries without replacement. For example, weights 1 and 3 with
		/// roll 2.5 become 1.5, then -1.5, which picks the second. Each kept roll is paired with an
		/// enemy ordinal in 1..totalEnemiesToSpawn. Always returns true.
		/// </summary>
		public static bool RollRewardsForMission(GameLoader.StartMissionData result, int totalEnemiesToSpawn, MissionsDB.MissionRewardsData rewardsData) {
			int rewardItemsCount = Mathf.Max(0, UnityEngine.Random.Range(rewardsData.MinItems, rewardsData.MaxItems+1));
			result.RewardItems = new List<KeyValuePair<int, ItemsDB.RewardItemInfo>>(rewardItemsCount);

			var possibleItems = new List<MissionsDB.MissionRewardsData.DropItemInfo>(rewardsData.PossibleItems);

			while (rewardItemsCount > 0 && possibleItems.Count > 0) {
				--rewardItemsCount;

				// Calculate the drop weight
				float totalWeight = 0f;
				foreach (var itemRoll in possibleItems) {
					totalWeight += itemRoll.DropWeight;
				}
				
				// Roll the weight!
				float weight = totalWeight > 0f ? UnityEngine.Random.Range(0f, totalWeight) : 0f;
				int i = -1;
				for (int j = 0, jend = possibleItems.Count; j<jend; j++) {
					weight -= possibleItems[j].DropWeight;
					if (weight < 0) {
						i = j;
						break;
					}
				}
				// Covers that exact-maximum roll and all-zero weights.
				if (i < 0) {
					// Freak situation: pick the first one
					i = 0;
				}
				// A failed roll still uses up one item of the count and removes the candidate
				// below.
				var rewardItemInfo = RollRewardItem(possibleItems[i]);
				if (rewardItemInfo != null) {
					result.RewardItems.Add(new KeyValuePair<int, ItemsDB.RewardItemInfo>(UnityEngine.Random.Range(1, totalEnemiesToSpawn+1), rewardItemInfo));
				}
				possibleItems.RemoveAt(i);
			}

			result.RewardExperience = rewardsData.Experience;
			result.RewardGold = rewardsData.Gold;

			return true;
		}

		/// <summary>
		/// Instantiates a drop entry directly, testing type flags in this order: stackable,
		/// upgradeable, reward item, chest. MinValue and MaxValue are a count range for stackables,
		/// a rarity range for upgradeables, and multipliers on MinCount and MaxCount for reward
		/// items.
		/// </summary>
		public static InventoryItem CreateRewardItem(MissionsDB.MissionRewardsData.DropItemInfo rewardItemInfo) {
			var itemData = ItemsDB.GetItemData(rewardItemInfo.ItemId);
			if (itemData == null) {
				Debug.LogError("Reward Item not found by id (ItemId='" + rewardItemInfo.ItemId + "')");
				return null;
			}
			
			if ((itemData.ItemType & InventoryItem.Type.StackableItems) != 0) {
				int count = UnityEngine.Random.Range((int)rewardItemInfo.MinValue, (int)rewardItemInfo.MaxValue+1);
				var invItem = InventoryItem.FromItemData(itemData);
				invItem.Count = count;
				return invItem;
				
			} else if ((itemData.ItemType & InventoryItem.Type.Upgradeable) != 0) {
				// We just roll a random rarity between given
				int roll = ((int)rewardItemInfo.MaxValue) > ((int)rewardItemInfo.MinValue)
					? UnityEngine.Random.Range((int)rewardItemInfo.MinValue, (int)rewardItemInfo.MaxValue+1)
					: (int)rewardItemInfo.MaxValue;
				var invItem = InventoryItem.FromItemData(itemData);
				RollItemSpecials(invItem as EquipmentItem, (ItemsDB.Rarity)roll);
				return invItem;

			} else if ((itemData.ItemType & InventoryItem.Type.RewardItem) != 0) {
				// RewardItems
				var rewardItemData = itemData as RewardItemData;
				if (rewardItemData == null) {
					Debug.LogError("Wrong DropItem item data type (ItemId='" + itemData.ItemId + "')!");
					return null;
				}
				
				// For example, MinCount 10 × 0.5 gives 5 and MaxCount 20 × 1.5 gives 30, so the
				// count is rolled in 5..30. It is never below 1.
				int minDropCount = Mathf.FloorToInt(rewardItemData.MinCount*rewardItemInfo.MinValue);
				int maxDropCount = Mathf.FloorToInt(rewardItemData.MaxCount*rewardItemInfo.MaxValue);
				int count = Mathf.Max(1, maxDropCount > minDropCount
				                      ? UnityEngine.Random.Range(minDropCount, maxDropCount+1)
				                      : maxDropCount);
				var rewardItem = InventoryItem.FromItemData(rewardItemData);
				rewardItem.Count = count;
				return rewardItem;
			} else if ((itemData.ItemType & InventoryItem.Type.Chest) != 0) {
				var invItm = InventoryItem.FromItemData(itemData);
				if (invItm == null) {
					Debug.LogError("Failed to create item with data (ItemId='" + rewardItemInfo.ItemId + "')!");
				}
				return invItm;
			} else {
				Debug.LogError("AddReward failed: unknown item type (SuitableSlots=" + itemData.ItemType + ", itemId='" + itemData.ItemId + "')!");
			}
			return null;
		}

		/// <summary>
		/// Works like CreateRewardItem(DropItemInfo) but records only id, count and rarity, so the
		/// roll can be stored in StartMissionData and instantiated at claim time. Reward items are
		/// tested before upgradeables here, and any other type gets count 1.
		/// </summary>
		public static ItemsDB.RewardItemInfo RollRewardItem(MissionsDB.MissionRewardsData.DropItemInfo rewardItemInfo) {
			var result = new ItemsDB.RewardItemInfo();
			result.ItemId = rewardItemInfo.ItemId;

			var itemData = ItemsDB.GetItemData(rewardItemInfo.ItemId);
			if (itemData == null) {
				Debug.LogError("Reward Item not found by id (ItemId='" + rewardItemInfo.ItemId + "')");
				return null;
			}

			if ((itemData.ItemType & InventoryItem.Type.StackableItems) != 0) {
				// Stackable
				result.Count = UnityEngine.Random.Range((int)rewardItemInfo.MinValue, (int)rewardItemInfo.MaxValue+1);
				
			} else if ((itemData.ItemType & InventoryItem.Type.RewardItem) != 0) {
				// RewardItems
				var rewardItemData = itemData as RewardItemData;
				if (rewardItemData == null) {
					Debug.LogError("Wrong RewardItem item data type (ItemId='" + rewardItemInfo.ItemId + "')!");
					return null;
				}

				int minDropCount = Mathf.FloorToInt(rewardItemData.MinCount*rewardItemInfo.MinValue);
				int maxDropCount = Mathf.FloorToInt(rewardItemData.MaxCount*rewardItemInfo.MaxValue);
				result.Count = Mathf.Max(1, maxDropCount > minDropCount
				             ? UnityEngine.Random.Range(minDropCount, maxDropCount+1)
				             : maxDropCount);

				// Check if reward item is "meta-item" (i.e. gold, age, xp)
				if (!ItemsDB.IsRewardItemId(rewardItemData.RewardItemId)) {
					// When the id is not a reward-item id, the stored ItemId becomes that resource
					// item's id, so the claim creates the resource itself.
					var realData = ItemsDB.GetItemData(rewardItemData.RewardItemId) as ResourceItemData;
					if (realData == null) {
						Debug.LogError("Add DropItem reward failed: unknown dropItemId: (" + rewardItemData.RewardItemId + ")!");
						return null;
					}
					result.ItemId = realData.ItemId;
				}

			} else if ((itemData.ItemType & InventoryItem.Type.Upgradeable) != 0) {
				// We just roll a random rarity between given
				int roll = ((int)rewardItemInfo.MaxValue) > ((int)rewardItemInfo.MinValue)
					? UnityEngine.Random.Range((int)rewardItemInfo.MinValue, (int)rewardItemInfo.MaxValue+1)
					: (int)rewardItemInfo.MaxValue;
				result.Rarity = (ItemsDB.Rarity)roll;
				result.Count = 1;
			} else {
				result.Count = 1;
			}

			return result;

		}

		/// <summary>
		/// Unknown ids and failed creation return null with a warning, and AddRewards skips them.
		/// Upgradeables get specials for the stored rarity; other items take the stored Count.
		/// </summary>
		public static InventoryItem CreateRewardItem(ItemsDB.RewardItemInfo rewardInfo) {
			var itemData = ItemsDB.GetItemData(rewardInfo.ItemId);
			if (itemData == null) {
				Debug.LogWarning("Reward item with id '"+rewardInfo.ItemId+"' not found! (skipped)");
				// Silently ignore
				return null;
			}

			var invItem = InventoryItem.FromItemData(itemData);
			if (invItem == null) {
				Debug.LogWarning("Failed to create reward item with id '"+rewardInfo.ItemId+"'! (skipped)");
				// Silently ignore
				return null;
			}

			if ((itemData.ItemType & InventoryItem.Type.Upgradeable) != 0) {
				RollItemSpecials(invItem as EquipmentItem, rewardInfo.Rarity);
			} else {
				invItem.Count = rewardInfo.Count;
			}

			return invItem;
		}

		/// <summary>
		/// The count is uniform in MinItems..MaxItems when MaxItems is larger, otherwise MaxItems.
		/// Entries are picked weighted by Chance without replacement, each as Common. Because the
		/// test is &lt;= 0, a maximum roll still picks: chances 2 and 2 with roll 4 give 2, then 0,
		/// which selects the second.
		/// </summary>
		public static List<MissionsDB.MissionRewardsData.DropItemInfo> RollChestItems(ChestItemData chestData) {
			int totalItems = chestData.MaxItems > chestData.MinItems
				? UnityEngine.Random.Range(chestData.MinItems,  chestData.MaxItems+1)
				: chestData.MaxItems;
			var result = new List<MissionsDB.MissionRewardsData.DropItemInfo>(totalItems);
			var candidates = new List<ChestItemData.ItemDropRate>(chestData.PossibleItems);
			while (totalItems-- > 0 && candidates.Count > 0) {
				// Calculate total weight
				float totalWeight = 0f;
				for (int i=0, iend=candidates.Count; i<iend; i++) {
					totalWeight += candidates[i].Chance;
				}
				float random = UnityEngine.Random.Range(0f, totalWeight);
				for (int i=0, iend=candidates.Count; i<iend; i++) {
					random -= candidates[i].Chance;
					if (random <= 0f) {
						result.Add(new MissionsDB.MissionRewardsData.DropItemInfo(candidates[i].DropItemId, candidates[i].MinValue, candidates[i].MaxValue, candidates[i].Chance, ItemsDB.Rarity.Common));
						candidates.RemoveAt(i);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// value is a float in ValueMin..ValueMax. For res, the resource is one rarity below the
		/// item (same rarity for res +1), with count ceil(value × ResourcesCount[tier]), tripled
		/// for res x3. For example, 1.2 × 2 gives 2.4, which becomes 3. Orb ids return null without
		/// logging.
		/// </summary>
		public static ItemsDB.RewardItemInfo RollDisassembleRewardItem(string rewardInfoId, ItemsDB.DisassembleSettings.RewardInfo rewardInfo, ItemsDB.DisassembleSettings settings, EquipmentItem disassemblingItem) {
			float value =  UnityEngine.Random.Range(rewardInfo.ValueMin, rewardInfo.ValueMax);
			switch (rewardInfoId) {
			case "res":
			case "res x3":
			case "res +1":
				{
					ItemsDB.Rarity resourceRarity = disassemblingItem.Rarity-1;
					if (rewardInfoId == "res +1") {
						resourceRarity += 1;
					}
					var resourceItemData = ItemsDB.GetResourceItemData(resourceRarity);
					float tierMultiplier = settings.ResourcesCount[disassemblingItem.EquipmentData.Tier];
					float count = value*tierMultiplier;
					if (rewardInfoId == "res x3") {
						count *= 3f;
					}
					int newCount = Mathf.CeilToInt(count);
					// A non-positive count is dropped with a warning.
					if (newCount <= 0) {
						Debug.LogWarning("Something goes wrong: disassemble reward item count <= 0! (count="+newCount+")");
						return null;
					}
					return new ItemsDB.RewardItemInfo{ItemId = resourceItemData.ItemId, Count = newCount, Rarity = resourceRarity};
				}
			
			case "gold":
			case "gold x3":
			{
				// The multiplier is (rarity index + 1) × (tier + 1); for index 2 and tier 1 that
				// is 6, so value 1.5 gives 9 gold, or 27 for gold x3.
				float goldMod = (((int) disassemblingItem.Rarity) + 1)*(disassemblingItem.EquipmentData.Tier + 1);
				float modValue = value*goldMod;
				if (rewardInfoId == "gold x3") {
					modValue *= 3f;
				}
				int goldCount = Mathf.CeilToInt(modValue);
				return new ItemsDB.RewardItemInfo {ItemId = rewardInfoId == "gold" ? settings.GoldRewardItemId : settings.Gold3RewardItemId,
												   Count = goldCount, Rarity = ItemsDB.Rarity.Common };
			}
			case "crystals":
			{
				int crystalsCount = Mathf.CeilToInt(value);
				return new ItemsDB.RewardItemInfo {ItemId = settings.CrystalsRewardItemId,
					Count = crystalsCount, Rarity = ItemsDB.Rarity.Common };
			}
			case "orbs":
			case "orbs +1":
			case "orbs x3":
				return null;
			default:
				Debug.LogError("Unknown Reward Info Id '"+rewardInfoId+"'!");
				return null;


			}
		}

		/// <summary>
		/// Always replaces existing specials with a new list. Common or lower rarities get none,
		/// and stats are recomputed in every case.
		/// </summary>
		private static void RollItemSpecials(EquipmentItem item, ItemsDB.Rarity rarity) {
			item.Specials = new List<BaseEquipmentItemSpecial>();
			
			if (rarity > ItemsDB.Rarity.Common) {
				// Roll item's specials
				var rolledSpecs = selectSpecialsForItem(item.EquipmentData, (int)rarity);
				foreach (var pair in rolledSpecs) {
					item.Specials.Add(new EquipmentItemSpecialStatModifier(ItemsDB.GetSpecialData(pair.Key), pair.Value));
				}
			}
			
			item.HACK_UpdateItemStats ();
		}

		/// <summary>
		/// Treats rarity as a point budget. Each round picks an affordable special by weight, gives
		/// it a random value in 0..1, subtracts its points, and drops it plus any candidates now
		/// too costly. Values are finally scaled to sum to 1. For example, budget 3 might pick B (2
		/// points) then A (1 point), and values 0.3 and 0.6 become 1/3 and 2/3.
		/// </summary>
		private static Dictionary<string, float> selectSpecialsForItem(EquipmentItemData data, int rarity) {
			var result = new Dictionary<string, float>();
			
			// Build int-pointbased random distribution for available specs
			List<KeyValuePair<ItemsDB.EquipmentSpecialData, float>> specsAndMinChances = new List<KeyValuePair<ItemsDB.EquipmentSpecialData, float>>(data.AvailableSpecials.Count);
			foreach (var pair in data.AvailableSpecials) {
				var spec = ItemsDB.GetSpecialData(pair.Key);
				if (spec != null && spec.RarityPoints <= rarity) {
					specsAndMinChances.Add(new KeyValuePair<ItemsDB.EquipmentSpecialData, float>(spec, pair.Value));
				}
			}
			
			float totalMinChances = 0f;
			// The loop ends when the budget is spent or no candidates remain; zero-point specials
			// still leave because each chosen one is removed.
			while (rarity > 0 && specsAndMinChances.Count > 0) {
				// Select one of available specials...
				
				float totalRarityWeight = 0f;
				foreach (var specWeightPair in specsAndMinChances) {
					// Balance: out of the known specs, spawn ones with lower rarity cost!
					// Верное: оставили только спеки подешевле (т.е. остались спеки только той же или меньшей стоимости)
					if (specWeightPair.Key.RarityPoints <= rarity) {
						totalRarityWeight += specWeightPair.Value;
					}
				}
				
				float weightRandom = totalRarityWeight > 0f ? UnityEngine.Random.Range(0f, totalRarityWeight) : 0f;
				string selectedSpecialId = null;
				int specPoints = 0;
				foreach (var specWeightPair in specsAndMinChances) {
					// Верное: выбираем только спеки подешевле (т.е. среди спеков только той же или меньшей стоимости)
					if (specWeightPair.Key.RarityPoints <= rarity) {
						weightRandom -= specWeightPair.Value;
						if (weightRandom < 0f) {
							selectedSpecialId = specWeightPair.Key.SpecialId;
							specPoints = specWeightPair.Key.RarityPoints;
							break;
						}
					}
				}
				// Fallback when the roll never goes below zero, such as a roll equal to the total
				// weight; it takes the first candidate.
				if (selectedSpecialId == null) {
					Debug.LogError("WTF??!");
					selectedSpecialId = specsAndMinChances[0].Key.SpecialId;
					specPoints = specsAndMinChances[0].Key.RarityPoints;
				}
				// Now we know the special, lets make chance for it..
				float chance = UnityEngine.Random.value;
				totalMinChances += chance;
				result.Add(selectedSpecialId, chance);
				
				// Decrement the rarity by the special's rarity
				rarity -= specPoints;
				specsAndMinChances.RemoveAll(
					(specChance) => specChance.Key.SpecialId == selectedSpecialId ||
					specChance.Key.RarityPoints > rarity);
			}
			
			// Make sure that the total sum of chances is 1
			var keys = new List<string>(result.Keys);
			// Keys are copied first because assigning through the indexer while enumerating
			// result.Keys would invalidate that enumeration.
			foreach (var key in keys) {
				result[key] /= totalMinChances;
			}
			
			return result;
		}
	}
}
