/*
 * Loads the game's translated text from CSV resources into static lookup tables and serves it
 * through lookup methods, most of which return a marked placeholder instead of throwing when a key
 * is missing. The static constructor runs ReloadAll, which picks LOCALE first and then fills each
 * table. Every loader depends on that order, because it reads columns named by a base name plus
 * LOCALE, such as NameEN when LOCALE is EN. Each CSV arrives as a grid indexed [column, row], with
 * row 0 holding the headers that CsvReader.ReadHeaders maps to column indices. Per-hero story
 * files are read only on first request and then cached in AllHeroesStories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CymeVik
{
	public static class Localization
	{
		private const string LocFilePath_Settings      = "Localization/Localization";
		private const string LocFilePath_Strings       = "Localization/Strings";
		private const string LocFilePath_Items         = "Localization/Items";
		private const string LocFilePath_ShopItems     = "Localization/ShopItems";
		private const string LocFilePath_Specials      = "Localization/Specials";
		private const string LocFilePath_Missions      = "Localization/Missions";
		private const string LocFilePath_LoadingTips   = "Localization/LoadingTips";
		private const string LocFilePath_Enemies       = "Localization/Enemies";
		private const string LocFilePath_StoryCharacters = "Localization/StoryCharacters";
		/// <summary>
		/// The {0} receives the hero enum name, so Archer gives Localization/StoryArcher.
		/// </summary>
		private const string LocFilePath_Story         = "Localization/Story{0}";

		/// <summary>
		/// Single locale supported for thebattle
		/// </summary>
		public static string LOCALE { get; private set; }

		/// <summary>
		/// Public and preinitialized so it is not null before loading; LoadStrings assigns a new
		/// dictionary rather than clearing this one, so references taken earlier keep the old
		/// table.
		/// </summary>
		public static Dictionary<string, string> AllLocalizedStrings = new Dictionary<string, string>();
		private static Dictionary<string, ItemLocalization> Items;
		private static Dictionary<string, ItemLocalization> ShopItems;
		private static Dictionary<string, string> SpecialsNames;
		private static Dictionary<string, ItemLocalization> Missions;
		private static List<string> LoadingTips;
		private static Dictionary<string, ItemLocalization> Enemies;
		private static Dictionary<string, string> StoryCharacters;
		/// <summary>
		/// Keyed by hero enum name, then by StoryId; filled lazily by LoadStory and replaced with
		/// an empty map at the end of a successful ReloadAll, so stories are read again in the
		/// current locale on their next request.
		/// </summary>
		private static Dictionary<string, Dictionary<string, MissionStory>> AllHeroesStories;

		static Localization()
		{
			ReloadAll();
		}

		/// <summary>
		/// If any step throws, the error is logged, later loaders do not run, tables not yet
		/// reached keep their previous contents (null on the first run), the story cache is not
		/// reset, and false is returned.
		/// </summary>
		public static bool ReloadAll()
		{
			try
			{
				SelectLocale();
				LoadStrings();
				LoadItems();
				LoadShopItems();
				LoadSpecials();
				LoadMissions();
				LoadLoadingTips();
				LoadEnemies();
				LoadStoryCharacters();

				// Lazy loaded
				AllHeroesStories = new Dictionary<string, Dictionary<string, MissionStory>>();
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to load localizations: " + ex + "\nStackTrace: " + ex.StackTrace);
				return false;
			}
			return true;
		}

		/// <summary>
		/// A missing key is logged as an error and yields a visible marker, so key UI_OK gives
		/// MISSED#UI_OK# on screen instead of an exception.
		/// </summary>
		public static string LocalizedString(this string key)
		{
			if (AllLocalizedStrings.ContainsKey(key))
			{
				return AllLocalizedStrings[key];
			}
			Debug.LogError("Missed localization for key '" + key + "'");
			return "MISSED#" + key + "#";
		}

		public static string GetRandomLoadingTip()
		{
			// Unity's integer Random.Range excludes its upper bound, so any index from 0 to
			// Count-1 can be picked; with no tips loaded, index 0 is out of range and the indexer
			// throws.
			return LoadingTips[UnityEngine.Random.Range(0, LoadingTips.Count)];
		}

		public static string LocalizedItemRarity(this ItemsDB.Rarity r)
		{
			// The member name is upper-cased, so a member named Rare would look up
			// UI_ITEM_RARITY_RARE; a missing key falls through to the MISSED# marker.
			return LocalizedString("UI_ITEM_RARITY_" + r.ToString().ToUpper());
		}

		public static string LocalizedItemName(this string itemId)
		{
			// Missing ids log only a warning and return a bracketed placeholder such as
			// [sword#NAME], while LocalizedString logs an error.
			if (!Items.ContainsKey(itemId))
			{
				Debug.LogWarning("Missed localization for inventory item '" + itemId + "'!");
				return "[" + itemId + "#NAME]";
			}
			return Items[itemId].Name;
		}

		public static string LocalizedItemDescription(this string itemId)
		{
			if (!Items.ContainsKey(itemId))
			{
				Debug.LogWarning("Missed localization for inventory item '" + itemId + "'!");
				return "[" + itemId + "#DESCRIPTION]";
			}
			return Items[itemId].Description;
		}

		/// <summary>
		/// Missing ids return AFFIX# plus the id without logging; the mission lookups below follow
		/// the same silent pattern.
		/// </summary>
		public static string LocalizedAffixName(string specialId)
		{
			return SpecialsNames.ContainsKey(specialId) ? SpecialsNames[specialId] : "AFFIX#" + specialId;
		}

		public static string LocalizedShopItemName(string shopItemId)
		{
			if (!ShopItems.ContainsKey(shopItemId))
			{
				Debug.LogWarning("Missed localization for shop item '" + shopItemId + "'!");
				return "[" + shopItemId + "#NAME]";
			}
			return ShopItems[shopItemId].Name;
		}

		public static string LocalizedShopItemDescription(string shopItemId)
		{
			if (!ShopItems.ContainsKey(shopItemId))
			{
				Debug.LogWarning("Missed localization for shop item '" + shopItemId + "'!");
				return "[" + shopItemId + "#DESCRIPTION]";
			}
			return ShopItems[shopItemId].Description;
		}

		/// <summary>
		/// Only Viking and Archer are mapped, to the berserker and assassin class keys; any other
		/// hero id logs an error and returns a fixed placeholder.
		/// </summary>
		public static string GetHeroClassName(PlayerInfo.HeroId heroId)
		{
			switch (heroId)
			{
				case PlayerInfo.HeroId.Viking:
					return LocalizedString("UI_HERO_BERSERKER_CLASS");
				case PlayerInfo.HeroId.Archer:
					return LocalizedString("UI_HERO_ASSASSIN_CLASS");
				default:
					Debug.LogError("Unknown heroId: " + heroId);
					return "<UNKNOWN_CLASS>";
			}
		}

		public static string LocalizedMissionName(string missionId)
		{
			return Missions.ContainsKey(missionId) ? Missions[missionId].Name : "MISSION_NAME#" + missionId;
		}

		public static string LocalizedMissionDescription(string missionId)
		{
			return Missions.ContainsKey(missionId) ? Missions[missionId].Description : "MISSION_DESC#" + missionId;
		}

		public static string LocalizedEnemyName(string enemyId)
		{
			// Lowercased to match LoadEnemies, which stores its keys in lower case, so the id's
			// case does not matter.
			enemyId = enemyId.ToLower();
			if (!Enemies.ContainsKey(enemyId))
			{
				Debug.LogWarning("Missed localization for enemy  '" + enemyId + "'!");
				return "[" + enemyId + "#ENEMY]";
			}
			return Enemies[enemyId].Name;
		}

		public static MissionStory GetStoryMessages(PlayerInfo.HeroId heroId, string storyId)
		{
			// The && short-circuits, so LoadStory runs only on a cache miss; since a missing file
			// is cached as an empty table, such a hero is not reloaded and every storyId for it
			// returns null.
			var heroName = heroId.ToString();
			if (!AllHeroesStories.ContainsKey(heroName) && !LoadStory(heroName))
			{
				return null; // Error, failed to load
			}
			var allMessages = AllHeroesStories[heroName];
			// Null covers both an unknown storyId and a failed load, so callers must check the
			// result.
			return allMessages.ContainsKey(storyId) ? allMessages[storyId] : null;
		}

		public static string LocalizedStoryCharacterName(string characterId)
		{
			// Lowercased like the keys stored by LoadStoryCharacters; the placeholder upper-cases
			// the id, so guard becomes [GUARD#NAME].
			characterId = characterId.ToLower();
			if (!StoryCharacters.ContainsKey(characterId))
			{
				Debug.LogError("Missed localized name of character '" + characterId + "'!");
				return "[" + characterId.ToUpper() + "#NAME]";
			}
			return StoryCharacters[characterId];
		}

		/// <summary>
		/// Selects single supported locale by system's language.
		/// Sets it to LOCALE
		/// </summary>
		private static void SelectLocale()
		{
			// Read settings
			var sysLang = Application.systemLanguage;
			// Used when no row matches the system language and no row names
			// SystemLanguage.Unknown.
			var defaultLocale = "EN";
			var localeData = CsvReader.LoadFromResources(LocFilePath_Settings);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header

			// Find locale for current system language
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				// Rows are scanned from last to first, so when two rows name the same language the
				// lower one in the file wins, and among Unknown rows the one nearest the top is
				// assigned last and becomes the default.
				var settingSysLang = localeData[headers["Language"], i];
				if (string.IsNullOrEmpty(settingSysLang))
				{
					continue;
				}
				// Enum.Parse throws on a name that is not a SystemLanguage member, which makes
				// ReloadAll fail; empty cells are skipped before this point.
				var settingSystemLang = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), settingSysLang);
				if (settingSystemLang == sysLang)
				{
					LOCALE = localeData[headers["Locale"], i];
					return; // found
				}
				if (settingSystemLang == SystemLanguage.Unknown)
				{
					defaultLocale = localeData[headers["Locale"], i];
				}
			}

			// Not found, taking default. 
			LOCALE = defaultLocale;
		}

		/// <summary>
		/// Also turns the two-character sequence backslash-n in a cell into a real line break, so a
		/// cell Hello\nWorld displays on two lines.
		/// </summary>
		private static void LoadStrings()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_Strings);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header
			AllLocalizedStrings = new Dictionary<string, string>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var key = localeData[headers["Key"], i];
				var str = localeData[headers["String" + LOCALE], i];
				// Skip empty
				if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(str))
				{
					continue;
				}
				// Duplicakte
				if (AllLocalizedStrings.ContainsKey(key))
				{
					// Because rows are read bottom-up, the kept entry for a repeated key is the
					// one lowest in the file; the others are logged and dropped.
					Debug.LogError("Localizable string key is dublicated: '" + key + "' (skipped)");
					continue;
				}
				// Add to dictionary
				AllLocalizedStrings.Add(key, str.Replace("\\n", "\n"));
			}
		}

		private static void LoadItems()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_Items);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header

			Items = new Dictionary<string, ItemLocalization>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var itemId = localeData[headers["ItemId"], i];
				// Skip empty
				if (string.IsNullOrEmpty(itemId))
				{
					continue;
				}
				// Add to dictionary
				var name = localeData[headers["Name" + LOCALE], i];
				var desc = localeData[headers["Description" + LOCALE], i];
				// Dictionary.Add throws on a repeated ItemId, and that exception aborts ReloadAll;
				// the shop item, special, mission, enemy and story character loaders add their
				// rows the same way.
				Items.Add(itemId, new ItemLocalization { Name = name, Description = desc });
			}
		}

		private static void LoadShopItems()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_ShopItems);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header

			ShopItems = new Dictionary<string, ItemLocalization>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var itemId = localeData[headers["ShopItemId"], i];
				// Skip empty
				if (string.IsNullOrEmpty(itemId))
				{
					continue;
				}
				// Add to dictionary
				var name = localeData[headers["Name" + LOCALE], i];
				var desc = localeData[headers["Description" + LOCALE], i];
				ShopItems.Add(itemId, new ItemLocalization { Name = name, Description = desc });
			}
		}

		private static void LoadSpecials()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_Specials);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header

			SpecialsNames = new Dictionary<string, string>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var id = localeData[headers["SpecialId"], i];
				// Skip empty
				if (string.IsNullOrEmpty(id))
				{
					continue;
				}
				var name = localeData[headers["AffixName" + LOCALE], i];
				SpecialsNames.Add(id, name);
			}
		}

		private static void LoadMissions()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_Missions);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header

			Missions = new Dictionary<string, ItemLocalization>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var missionId = localeData[headers["MissionId"], i];
				// Skip empty
				if (string.IsNullOrEmpty(missionId))
				{
					continue;
				}
				// Add to dictionary
				var name = localeData[headers["Name" + LOCALE], i];
				var desc = localeData[headers["Description" + LOCALE], i];
				Missions.Add(missionId, new ItemLocalization { Name = name, Description = desc });
			}
		}

		private static void LoadLoadingTips()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_LoadingTips);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header
			// Tips have no id column; rows whose text cell for LOCALE is empty are dropped, and
			// the rest land in reverse file order.
			LoadingTips = new List<string>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var tipStr = localeData[headers["String" + LOCALE], i];
				// Skip empty
				if (string.IsNullOrEmpty(tipStr))
				{
					continue;
				}
				// Add to list
				LoadingTips.Add(tipStr);
			}
		}

		private static void LoadEnemies()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_Enemies);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header
			Enemies = new Dictionary<string, ItemLocalization>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var enemyId = localeData[headers["EnemyId"], i];
				// Skip empty
				if (string.IsNullOrEmpty(enemyId))
				{
					continue;
				}
				// Add to list
				var name = localeData[headers["Name" + LOCALE], i];
				var desc = localeData[headers["Description" + LOCALE], i];
				// Keys are lowercased for LocalizedEnemyName, so two ids differing only in case
				// collide here and Add throws.
				Enemies.Add(enemyId.ToLower(), new ItemLocalization { Name = name, Description = desc });
			}
		}

		private static void LoadStoryCharacters()
		{
			var localeData = CsvReader.LoadFromResources(LocFilePath_StoryCharacters);
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header
			StoryCharacters = new Dictionary<string, string>(rowsCount - 1);
			for (int i = rowsCount - 1; i >= 1; i--)
			{
				var id = localeData[headers["CharacterId"], i];
				// Skip empty
				if (string.IsNullOrEmpty(id))
				{
					continue;
				}
				// Add to dictionary
				var name = localeData[headers["Name" + LOCALE], i];
				StoryCharacters.Add(id.ToLower(), name);
			}
		}

		private static bool LoadStory(string heroName)
		{
			var path = string.Format(LocFilePath_Story, heroName);
			var localeData = CsvReader.LoadFromResources(path);
			// A missing story file counts as success: an empty table is cached, and both exits of
			// this method return true.
			if (localeData == null)
			{
				AllHeroesStories.Add(heroName, new Dictionary<string, MissionStory>());
				return true;
			}
			var headers = CsvReader.ReadHeaders(localeData);
			var rowsCount = localeData.GetLength(1); // skip header
			var allHeroMessages = new Dictionary<string, MissionStory>();
			// Unlike the other loaders this reads rows top-down, because a story's messages are
			// kept in file order.
			for (int i = 1; i < rowsCount/*skip header*/; i++)
			{
				var storyId = localeData[headers["StoryId"], i];
				var text = localeData[headers["Text" + LOCALE], i];
				// Skip empty
				if (string.IsNullOrEmpty(storyId) || string.IsNullOrEmpty(text))
				{
					continue;
				}
				// New story?
				if (!allHeroMessages.ContainsKey(storyId))
				{
					// Rows for one StoryId need not be adjacent; each row appends to that story's
					// list.
					allHeroMessages.Add(storyId, new MissionStory(storyId));
				}
				MissionStory story = allHeroMessages[storyId];
				// Add message
				if (!string.IsNullOrEmpty(text))
				{
					// MessageIndex is only checked, not used for placement: rows indexed 0, 1, 3
					// for one story warn on the third (expected 2), and it is still appended as
					// the third message.
					int msgIndex = CsvReader.csvValueToInt(localeData[headers["MessageIndex"], i], -1);
					if (story.Messages.Count != msgIndex)
					{
						Debug.LogWarning("Wrong MessageIndex=" + msgIndex + " (expected: " + story.Messages.Count + ") for StoryId='" + storyId + "' in file '" + path + "' at row #" + i + "! (Ignored)");
					}
					story.Messages.Add(new MissionStory.Message(
						localeData[headers["Character"], i],
						localeData[headers["Emotion"], i],
						text));
				}
			}

			// Cached only after the whole file is parsed, so an exception mid-file leaves the hero
			// uncached and the next request tries again.
			AllHeroesStories.Add(heroName, allHeroMessages);
			return true;
		}

		/// <summary>
		/// One story's messages in file order; the constructor argument becomes StoryId, and
		/// Messages starts empty and is filled by LoadStory.
		/// </summary>
		public class MissionStory
		{
			public readonly string StoryId;
			public readonly List<Message> Messages;

			public MissionStory(string missionId)
			{
				StoryId = missionId;
				Messages = new List<Message>();
			}

			/// <summary>
			/// One line of a story: the raw Character and Emotion cells plus the text in the
			/// current locale.
			/// </summary>
			public class Message
			{
				public readonly string Character;
				public readonly string Emotion;
				public readonly string Text;

				public Message(string character, string emotion, string text)
				{
					Character = character;
					Emotion = emotion;
					Text = text;
				}
			}
		}

		/// <summary>
		/// Name and description pair shared by the item, shop item, mission and enemy tables; being
		/// a struct, it is stored by value in each dictionary.
		/// </summary>
		private struct ItemLocalization
		{
			public string Name;
			public string Description;
		}
	}
}
