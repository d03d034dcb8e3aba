/*
 * Keeps the current player profile (currencies, heroes, inventory, tutorials, discounts, mail and
 * achievements) behind a static instance. DeserializePlayer and HACK_CreateNewPlayer replace that
 * instance wholesale, while Deserialize refills it in place. Serialize writes a subset of it back
 * to a plain dictionary. The currency adders and both deserialize paths end in OnResourcesChanged,
 * which bumps a version counter, re-snapshots the active hero, notifies ResourcesChanged listeners
 * and reports achievements to Play Games. The static accessors read through the instance, so one
 * must be loaded first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Connection;
using System.IO;

public class PlayerInfo
{
	/// <summary>
	/// Values combine bitwise, e.g. Viking | Archer is 3, and All sets the low eight bits.
	/// </summary>
	[Serializable, Flags]
	public enum HeroId
	{
		None = 0,
		Viking = 1,
		Archer = 2,
		All = 0xFF
	}

	public const int JsonFormatVersion = 14;

	private const string jsonPlayerNameString = "name";
	private const string jsonGoldAmountString = "gold";
	private const string jsonCristallsAmountString = "cristalls";
	private const string jsonActiveHeroIdString = "activeHero";
	private const string jsonHeroesArrayString = "heroes";
	private const string jsonHeroIdString = "hero_id";
	private const string jsonHeroStatsString = "heroStats";
	private const string jsonInventoryInfoString = "inventory";
	private const string jsonPassedTutorialsListString = "tutorials";
	private const string jsonAvailableHeroesSlotsCountString = "heroes_slots";
	private const string jsonAvailableDiscountsString = "discounts";
	private const string jsonAvailableDiscountIdString = "DiscountId";
	private const string jsonAvailableDiscountExpiresString = "Expires";
	private const string jsonDailyRewardsProgressionString = "daily_rewards_progression";
	private const string jsonDailyRewardTimeString = "daily_reward_time";
	private const string jsonMailString = "mail";
	private const string jsonAchievementsString = "achievements";
	private const string jsonAdsDisabledString = "ads_disabled";

	private const string PrefsJsonVersionValueString = "JsonVersion";
	private const string PrefsSerializedPlayerInfoKey = "player";

	private List<string> passedTutorials = new List<string>();

	public bool IsTutorialPassed(string tutorialType)
	{
		return passedTutorials.Contains(tutorialType);
	}

	/// <summary>
	/// Appends without a duplicate check; IsTutorialPassed only tests membership, so repeated calls
	/// do not change its answer.
	/// </summary>
	public void SetTutorialPassed(string tutorialType)
	{
		passedTutorials.Add(tutorialType);
	}

	/// <summary>
	/// Null until HACK_CreateNewPlayer or DeserializePlayer runs, and again after HACK_Unload;
	/// Inventory and ActiveHero dereference it without checking.
	/// </summary>
	static PlayerInfo instance;

	public static PlayerInfo Instance
	{
		get
		{
			return instance;
		}
	}

	public string PlayerName
	{
		get;
		private set;
	}

	public static Action ResourcesChanged;

	public int Crystals
	{
		get;
		private set;
	}

	public int Gold
	{
		get;
		private set;
	}

	public Dictionary<string, DateTime> ActiveDiscounts
	{
		get;
		private set;
	}

	/// <summary>
	/// Needs ActiveDiscounts to be set, which both deserialize paths do. Expiries are compared with
	/// the local clock, matching the server-to-local shift DeserializePlayer applies to them.
	/// </summary>
	public string GetNearestActiveDiscount()
	{
		DateTime now = DateTime.Now;
		DateTime nearest = DateTime.MaxValue;
		string chosen = null;

		foreach (var pair in ActiveDiscounts)
		{
			// Only future expiries count, and of those the one expiring soonest wins. Returns null
			// when every discount has expired or the dictionary is empty.
			if (pair.Value < nearest && pair.Value > now)
			{
				nearest = pair.Value;
				chosen = pair.Key;
			}
		}

		return chosen;
	}

	PlayerInventory inventory = new PlayerInventory();

	public static PlayerInventory Inventory
	{
		get
		{
			return instance.inventory;
		}
	}

	/// <summary>
	/// Does nothing while no instance is loaded. The snapshot is refreshed before listeners run, so
	/// a listener calling GetDummyHeroInfo sees current data; with no active hero the cache becomes
	/// null.
	/// </summary>
	public static void OnResourcesChanged()
	{
		if (instance != null)
		{
			serializedHeroCacheVersion++;
			instance.serializedHeroCache = HasActiveHero ? ActiveHero.Serialize() : null;

			if (PlayerInfo.ResourcesChanged != null)
			{
				PlayerInfo.ResourcesChanged();
			}

			instance.UpdateAchievements();
		}
	}

	/// <summary>
	/// Achievements stays null for a player from HACK_CreateNewPlayer, hence the early return. Only
	/// the keys are used: each key mapped in StatsDB.AndroidAchievementIds whose Play Games
	/// achievement is still locked is reported at 100 percent, and the callback ignores the result.
	/// </summary>
	public void UpdateAchievements()
	{
		if (Achievements == null)
		{
			return;
		}

		if (GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
			foreach (string key in Achievements.Keys)
			{
				if (StatsDB.AndroidAchievementIds.ContainsKey(key))
				{
					string googleId = StatsDB.AndroidAchievementIds[key];

					GooglePlayGames.BasicApi.Achievement googleAchievement =
						GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(googleId);
					if (googleAchievement != null)
					{
						if (googleAchievement.IsUnlocked == false)
						{
							GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(googleId, 100.0,
								(bool success) => { });
						}
					}
				}
			}
		}
	}

	public int AvailableHeroesSlotsCount
	{
		get;
		private set;
	}

	public bool AdsDisabled
	{
		get;
		private set;
	}

	public int ActiveHeroIndex
	{
		get;
		private set;
	}

	public List<HeroStats> Heroes
	{
		get;
		private set;
	}

	public int DailyRewardsProgression
	{
		get;
		private set;
	}

	public DateTime LastDailyRewardTime
	{
		get;
		private set;
	}

	public Dictionary<long, MailData> Mail
	{
		get;
		private set;
	}

	public Dictionary<string, int> Achievements
	{
		get;
		private set;
	}

	/// <summary>
	/// E.g. an index of -1, or 0 with an empty list, gives false. Check this before reading
	/// ActiveHero, which indexes Heroes without a bounds check.
	/// </summary>
	public static bool HasActiveHero
	{
		get
		{
			return Instance != null &&
			Instance.ActiveHeroIndex >= 0 &&
			Instance.ActiveHeroIndex < Instance.Heroes.Count;
		}
	}

	public static HeroStats ActiveHero
	{
		get
		{
			return Instance.Heroes[Instance.ActiveHeroIndex];
		}
	}

	/// <summary>
	/// Static, so counting continues across instance replacements; it starts at -1 and the first
	/// OnResourcesChanged makes it 0. Comparing GetActiveHeroVersion results tells whether the
	/// snapshot was refreshed.
	/// </summary>
	static int serializedHeroCacheVersion = -1;

	public int GetActiveHeroVersion()
	{
		return serializedHeroCacheVersion;
	}

	Dictionary<string, object> serializedHeroCache;

	/// <summary>
	/// Builds a separate HeroStats from the snapshot rather than returning ActiveHero, so it shows
	/// the hero as of the last refresh. An active hero is required: its id is read here, and its
	/// data fills an empty cache.
	/// </summary>
	public HeroStats GetDummyHeroInfo()
	{
		if (serializedHeroCache == null)
		{
			serializedHeroCache = ActiveHero.Serialize();
		}

		HeroStats hero = HeroStats.CreateEmptyHero(ActiveHero.HeroId);
		hero.Deserialize(serializedHeroCache);

		return hero;
	}

	PlayerInfo()
	{
		initializeEmpty();
	}

	/// <summary>
	/// An index of -1 means no active hero. Mail and Achievements are not set here and stay null
	/// until DeserializePlayer fills them.
	/// </summary>
	void initializeEmpty()
	{
		this.Gold = 0;
		this.Crystals = 0;
		this.Heroes = new List<HeroStats>();
		this.ActiveHeroIndex = -1;
		this.inventory = new PlayerInventory();
	}

	/// <summary>
	/// Replaces any current instance with an empty player holding five hero slots; no
	/// OnResourcesChanged is raised.
	/// </summary>
	public static void HACK_CreateNewPlayer()
	{
		PlayerInfo.instance = new PlayerInfo();
		instance.initializeEmpty();
		instance.AvailableHeroesSlotsCount = 5;
	}

	public void HACK_SetPlayerName(string playerName)
	{
		this.PlayerName = playerName;
	}

	/// <summary>
	/// Rejects a negative index when heroes exist, and any index at or past the end, then falls
	/// back to 0. With 3 heroes, index 3 gives 0 and false. With no heroes, -1 is accepted; 0 is
	/// rejected, and HasActiveHero still sees no hero.
	/// </summary>
	public bool HACK_SetActiveHero(int index)
	{
		if ((index < 0 && Heroes.Count > 0) || index >= Heroes.Count)
		{
			UnityEngine.Debug.LogError("Wrong active hero index: " + index);
			ActiveHeroIndex = 0;
			return false;
		}
		else
		{
			this.ActiveHeroIndex = index;
			return true;
		}
	}

	public void HACK_AddGold(int value)
	{
		this.Gold += value;
		OnResourcesChanged();
	}

	public void HACK_AddCrystals(int value)
	{
		this.Crystals += value;
		OnResourcesChanged();
	}

	public void HACK_AddHeroSlot()
	{
		this.AvailableHeroesSlotsCount++;
	}

	public static void HACK_Unload()
	{
		instance = null;
	}

	/// <summary>
	/// Writes eight keys only; discounts, mail, achievements, daily rewards and the ads flag are
	/// left out. The activeHero entry holds the list index. Hero ids go out as enum values, and
	/// Deserialize reads them back through Enum.Parse, which takes a name or a numeric string.
	/// </summary>
	public Dictionary<string, object> Serialize()
	{
		List<Dictionary<string, object>> heroes = new List<Dictionary<string, object>>();
		foreach (HeroStats hero in this.Heroes)
		{
			heroes.Add(new Dictionary<string, object>
			{
				{PlayerInfo.jsonHeroIdString, hero.HeroId},
				{PlayerInfo.jsonHeroStatsString, hero.Serialize()}
			});
		}

		List<object> passedTutorialsArray = new List<object>();
		this.passedTutorials.ForEach(passedTutorialsArray.Add);

		var serializedObject = new Dictionary<string, object>
		{
			{PlayerInfo.jsonPlayerNameString, this.PlayerName},
			{PlayerInfo.jsonGoldAmountString, this.Gold},
			{PlayerInfo.jsonCristallsAmountString, this.Crystals},
			{PlayerInfo.jsonActiveHeroIdString, this.ActiveHeroIndex},
			{PlayerInfo.jsonHeroesArrayString, heroes},
			{PlayerInfo.jsonInventoryInfoString, this.inventory.Serialize()},
			{PlayerInfo.jsonPassedTutorialsListString, passedTutorialsArray},
			{PlayerInfo.jsonAvailableHeroesSlotsCountString, this.AvailableHeroesSlotsCount},
		};
		return serializedObject;
	}

	/// <summary>
	/// Publishes the new instance only at the end, so a cast or missing section that throws midway
	/// leaves the previous Instance in place. The mail, achievements, heroes and tutorials sections
	/// must be present; discounts are optional.
	/// </summary>
	public static void DeserializePlayer(JToken playerData)
	{
		PlayerInfo info = new PlayerInfo();

		// Server time minus local time. E.g. server 12:05 with local 12:00 gives +5 minutes, so a
		// discount expiring at 13:00 server time is stored as 12:55 local.
		TimeSpan serverTimeDiff = ConnectionManager.Instance.GetServerTime() - DateTime.Now;

		info.Gold = (int) playerData[PlayerInfo.jsonGoldAmountString];
		info.Crystals = (int) playerData[PlayerInfo.jsonCristallsAmountString];
		info.AvailableHeroesSlotsCount = (int) playerData[PlayerInfo.jsonAvailableHeroesSlotsCountString];
		info.DailyRewardsProgression = (int) playerData[PlayerInfo.jsonDailyRewardsProgressionString];
		info.LastDailyRewardTime = DateTime.Parse((string) playerData[PlayerInfo.jsonDailyRewardTimeString]);
		info.AdsDisabled = (int) playerData[PlayerInfo.jsonAdsDisabledString] != 0;

		info.Mail = new Dictionary<Int64, MailData>();
		foreach (var mailPair in playerData[PlayerInfo.jsonMailString] as JObject)
		{
			info.Mail[Convert.ToInt64(mailPair.Key)] = new MailData(mailPair.Value);
		}

		info.Achievements = new Dictionary<string, int>();
		foreach (var achievementPair in playerData[PlayerInfo.jsonAchievementsString] as JObject)
		{
			info.Achievements[achievementPair.Key] = (int) achievementPair.Value;
		}

		// Only the property values are used, in property order.
		JObject heroesData = playerData[PlayerInfo.jsonHeroesArrayString] as JObject;
		foreach (var pair in heroesData)
		{
			HeroStats hero = HeroStats.DeserializeHero(pair.Value);
			info.Heroes.Add(hero);
		}

		// Here activeHero holds a hero guid, not an index; GetHeroIndex gives -1 when no hero
		// matches, which HasActiveHero reads as no active hero.
		int activeHeroGuid = (int) playerData[PlayerInfo.jsonActiveHeroIdString];
		info.ActiveHeroIndex = info.GetHeroIndex(activeHeroGuid);

		// Re-parsed from text with Spine.Json so PlayerInventory.Deserialize receives the same
		// dictionary form that the local Deserialize path passes it.
		Dictionary<string, object> inventoryInfo = Spine.Json.Deserialize(new StringReader(playerData[PlayerInfo.jsonInventoryInfoString].ToString())) as Dictionary<string, object>;
		info.inventory.Deserialize(inventoryInfo);

		JArray passedTutorialsArray = playerData[PlayerInfo.jsonPassedTutorialsListString] as JArray;
		info.passedTutorials = new List<string>(passedTutorialsArray.Count);
		foreach (JToken tutorialType in passedTutorialsArray)
		{
			info.passedTutorials.Add((string) tutorialType);
		}

		JObject availableDiscounts = playerData[PlayerInfo.jsonAvailableDiscountsString] as JObject;
		if (availableDiscounts != null)
		{
			info.ActiveDiscounts = new Dictionary<string, DateTime>(availableDiscounts.Count);
			foreach (var discount in availableDiscounts)
			{
				string discountId = discount.Key;
				DateTime discountExpires = DateTime.Parse((string) discount.Value) - serverTimeDiff;

				info.ActiveDiscounts.Add(discountId, discountExpires);
			}
		}
		else
		{
			info.ActiveDiscounts = new Dictionary<string, DateTime>();
		}

		info.PlayerName = (string) playerData[PlayerInfo.jsonPlayerNameString];

		instance = info;

		OnResourcesChanged();
	}

	/// <summary>
	/// On a match the loop breaks with i at that position; otherwise i ends at Count and the range
	/// check turns it into -1. E.g. for guids [7, 9], 9 gives 1 and 4 gives -1.
	/// </summary>
	public int GetHeroIndex(int heroGuid)
	{
		int i;
		for (i = 0; i < this.Heroes.Count; i++)
		{
			if (this.Heroes[i].HeroGuid == heroGuid)
			{
				break;
			}
		}
		return ((i >= 0) && (i < this.Heroes.Count)) ? i : -1;
	}

	/// <summary>
	/// Scalars are read through Utility helpers with defaults, but heroes and inventory are read by
	/// indexer and must be present. Heroes are cleared first. Tutorials are replaced only when the
	/// key holds a list. Mail and Achievements are left untouched.
	/// </summary>
	public bool Deserialize(Dictionary<string, object> serializedObject)
	{
		this.PlayerName = Utility.jsonReadString(serializedObject, PlayerInfo.jsonPlayerNameString, "{undefined}");
		this.Gold = Utility.jsonReadInt(serializedObject, PlayerInfo.jsonGoldAmountString, 0);
		this.Crystals = Utility.jsonReadInt(serializedObject, PlayerInfo.jsonCristallsAmountString, 0);
		// No range check is made here; HasActiveHero decides whether the index points at a hero.
		this.ActiveHeroIndex = Utility.jsonReadInt(serializedObject, PlayerInfo.jsonActiveHeroIdString, 0);
		this.AvailableHeroesSlotsCount = Utility.jsonReadInt(serializedObject, PlayerInfo.jsonAvailableHeroesSlotsCountString, 5); // Default value = 5 for compatibility
		this.AdsDisabled = Utility.jsonReadInt(serializedObject, jsonAdsDisabledString, 0) != 0;

		this.Heroes.Clear();

		var herosData = serializedObject[PlayerInfo.jsonHeroesArrayString] as List<object>;
		if (herosData != null)
		{
			foreach (object heroObj in herosData)
			{
				var heroData = heroObj as Dictionary<string, object>;
				string heroIdString = heroData[jsonHeroIdString] as string;
				Dictionary<string, object> heroStatsData = heroData[jsonHeroStatsString] as Dictionary<string, object>;

				HeroId heroId = (HeroId) Enum.Parse(typeof(HeroId), heroIdString);

				HeroStats hero = HeroStats.CreateEmptyHero(heroId);
				hero.Deserialize(heroStatsData);

				this.Heroes.Add(hero);
			}
		}

		Dictionary<string, object> inventoryInfo = serializedObject[PlayerInfo.jsonInventoryInfoString] as Dictionary<string, object>;
		this.inventory.Deserialize(inventoryInfo);

		if (serializedObject.ContainsKey(PlayerInfo.jsonPassedTutorialsListString))
		{
			List<object> tutorialsInfo = serializedObject[PlayerInfo.jsonPassedTutorialsListString] as List<object>;
			if (tutorialsInfo != null)
			{
				this.passedTutorials = new List<string>();
				foreach (string tutorialType in tutorialsInfo)
				{
					this.passedTutorials.Add(tutorialType);
				}
			}
		}

		// Discounts are not part of this format, so any previously loaded ones are dropped.
		ActiveDiscounts = new Dictionary<string, DateTime>();

		OnResourcesChanged();

		return true;
	}
}
