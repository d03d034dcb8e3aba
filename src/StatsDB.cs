/*
 * Static store of game tables read through CsvReader from resources, loaded on first use by the
 * static constructor. ReloadAll loads the tables in order: experience and talent tables, global
 * settings, achievement ids, then every cached per-unit stat table, then per-hero special
 * coefficients. It stops at the first step that fails. The class also builds UI text for stat
 * modifiers and writes downloaded settings tables to the cache folder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


using HeroId = PlayerInfo.HeroId;
using SPECIAL_ID = HeroStats.TalantId;

public static class StatsDB
{
    /// <summary>
    /// Resource names passed to CsvReader, given without a file extension.
    /// </summary>
    const string commonStatsCsvAssetName = @"Stats/HeroStatsRaw";
    const string dbSettingsAssetName = @"Settings";
    const string dbVersionAssetName = @"Version";
    const string dbAchievementsAssetName = @"Achievements";

    /// <summary>
    /// Per-unit raw stat tables, keyed by unit name, filled lazily by GetStats and reloaded in
    /// place by ReloadAll.
    /// </summary>
    static Dictionary<string, UnitStatsRaw> units = new Dictionary<string, UnitStatsRaw>();

    /// <summary>
    /// Per-hero coefficient arrays keyed by names such as "Sp1Const", "Sp1Health" and "Sp1Atk",
    /// read by GetSpecialCp.
    /// </summary>
    static Dictionary<PlayerInfo.HeroId, Dictionary<string, float[]>> heroesSpecialsCpCoefs = new Dictionary<PlayerInfo.HeroId, Dictionary<string, float[]> >();

    /// <summary>
    /// The bool from ReloadAll is discarded here, so a failed first load shows only in the log.
    /// </summary>
    static StatsDB()
    {
        ReloadAll();
    }

    /// <summary>
    /// Each value's int is an index into UnitStats' per-stat lists, and its name is the key looked
    /// up in the raw stat tables. Reordering or renaming a value changes both.
    /// </summary>
    public enum StatId
    {
        Health,
        AttackPower,
        AttackBonus,
        MoveSpeed,
        AttackSpeed,
        Defence,
        MagicDefence,
        CritChance,
        CritRate,
        BlockChance,
        BlockAmount,
        DodgeChance,
        LifeSteal,

        DefencePierce,

        HealthRegenerate,
        GoldRateBoost,
        DropRateBoost,
        ExperienceBoost,
        AttackStun
    }
    /// <summary>
    /// Experience needed for each level, where index 0 is level 0; row i of the stats table fills
    /// index i - 1.
    /// </summary>
    public static int[] ExperienceLvl { get; private set; }

    public class UpgradeTalantInfo
    {
        public int MinLevel;
        public int Cost;
        public int Time;
        public int Cristalls;
        public int CristallsForTime;
    }
    /// <summary>
    /// One array per TalantId value, in the order of the Talant1..TalantN column groups. Each array
    /// is indexed by table row minus one and stays null when the talent has no filled rows.
    /// </summary>
    public static List<UpgradeTalantInfo[]> UpgradeTalantsInfo { get; private set; }

    /// <summary>
    /// A table that fails to load is still cached; it is only retried when ReloadAll reloads the
    /// cache.
    /// </summary>
    public static UnitStatsRaw GetStats(string unitName)
    {
        if (!units.ContainsKey(unitName))
        {
            units.Add(unitName, new UnitStatsRaw(unitName));
        }

        return units[unitName];
    }

    public static int GetExpForLevel(int level)
    {
        return level < ExperienceLvl.Length ? ExperienceLvl[level] : 0;
    }

    /// <summary>
    /// Scans from the highest threshold down and returns the first level whose threshold exp
    /// reaches. With [0, 100, 250], exp 120 gives 1 and exp 300 gives 2. An exp below every
    /// threshold returns Length, which is 3 here.
    /// </summary>
    public static int GetLevelForExperience(int exp)
    {
        for (int i = (ExperienceLvl.Length - 1); i >= 0; --i)
        {
            if (exp >= ExperienceLvl[i])
                return i;
        }
        return ExperienceLvl.Length;
    }

    /// <summary>
    /// Highest valid index of ExperienceLvl.
    /// </summary>
    public static int GetLevelCap()
    {
        return ExperienceLvl.Length - 1;
    }

    /// <summary>
    /// LifeSteal, HealthRegenerate, the boost stats and AttackStun have no case, so they get the
    /// "&lt;UNKNOWN_STAT_#...&gt;" text with the enum name.
    /// </summary>
    public static string LOCALIZED_StatId(StatId statId)
    {
        switch (statId)
        {
            case StatId.Health: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_HEALTH");
            case StatId.AttackPower: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_ATTACK");
            case StatId.AttackBonus: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_ATTACK_BONUS");
            case StatId.MoveSpeed: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_MOVE_SPEED");
            case StatId.AttackSpeed: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_ATTACK_SPEED");
            case StatId.Defence: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_DEFENCE");
            case StatId.MagicDefence: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_MAGIC_DEFENCE");
            case StatId.CritChance: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_CRIT_HIT_CHANCE");
            case StatId.CritRate: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_CRIT_HIT_MUL");
            case StatId.BlockChance: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_BLOCK_CHANCE");
            case StatId.BlockAmount: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_BLOCK_AMOUNT");
            case StatId.DodgeChance: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_DODGE_CHANCE");
            case StatId.DefencePierce: return CymeVik.Localization.LocalizedString("UI_STAT_NAME_DEFENCE_PIERCE");
        }
        return "<UNKNOWN_STAT_#" + statId.ToString() + ">";
    }
    
    /// <summary>
    /// The defaults add 0 and mul 1 leave a stat unchanged.
    /// </summary>
    public class StatModifier
    {
        public StatModifier(float add_ = 0, float mul_ = 1.0f)
        {
            add = add_;
            mul = mul_;
        }
        public float mul, add;
    }

    /// <summary>
    /// Returns null for an unchanged modifier. Otherwise it returns the localized name followed by
    /// a percentage for mul and a signed number for add. For example, Defence with mul 1.25 and add
    /// 5 gives "&lt;name&gt; +25% +5". Numbers keep at most one decimal, so 12.34 prints as "12.3".
    /// </summary>
    public static string StatModifierDescription(StatId statId, StatModifier mod)
    {
        if (mod.mul == 1.0f && mod.add == 0.0f)
            return null;

        string result = LOCALIZED_StatId(statId);

        if (mod.mul != 1.0f)
        {
            // For chance stats the sign is inverted. CritChance with mul 0.8 reads " +20%", while
            // Defence with mul 0.8 reads " -20%".
            float adj = isChanceStat(statId) ? (1.0f - mod.mul) : (mod.mul - 1.0f);
            float percent = Mathf.Abs(adj) * 100.0f;
            result += (adj > 0.0f ? " +" : " -") + percent.ToString("0.#") + "%";
        }

        if (mod.add != 0.0f)
        {
            // DefencePierce's flat add is shown as a percentage: add 0.15 reads " +15%".
            if (statId == StatId.DefencePierce)
            {
                float percent = Mathf.Abs(mod.add) * 100.0f;
                result += (mod.add > 0.0f ? " +" : " -") + percent.ToString("0.#") + "%";
            }
            else
            {
                float v = Mathf.Abs(mod.add);
                result += (mod.add > 0.0f ? " +" : " -") + v.ToString("0.#");
            }
        }
        return result;
    }

    /// <summary>
    /// Read from the first cell of the Version resource; -1 when that resource is missing.
    /// </summary>
    public static int SettingsDBVersion { get; private set; }

    // The settings archive the online connection downloads: its entry names, the text of each
    // entry, and SaveDbToCache, which writes them beside the tables CsvReader reads first. An entry
    // that the loaders read is named after the table it takes the place of.
    public const string UpdatesDatabaseName = "Version.csv";
    public const string EffectsDatabaseName = "Effects.csv";
    public const string ItemsDatabaseName = "Localization/Items.csv";
    public const string DungeonsDatabaseName = "Maps/Dungeons/DungeonLevels.csv";
    public const string HeroesDatabaseName = "Stats/HeroStatsRaw.csv";
    public const string MissionsDatabaseName = "Maps/MissionsDB.csv";
    public const string EnemiesDatabaseName = "Maps/EnemiesDB.csv";
    public const string QuestsDatabaseName = "Quests.csv";
    public const string HeroRanksDatabaseName = "HeroRanks.csv";
    public const string ReadersDatabaseName = "Readers.csv";
    public const string TalantsDatabaseName = "Talants.csv";
    public const string QuestRewardsDatabaseName = "QuestRewards.csv";
    public const string HeroSpecDatabaseName = "HeroSpec.csv";
    public const string TutorialMissionsSettingsDBName = "TutorialMissions.csv";
    public const string GlobalConstantsSettingsDBName = "Settings.csv";
    public const string AchivmentsSetingsDBName = "Achievements.csv";
    public const string MapSettingsDBName = "MapSettings.csv";
    /// <summary>
    /// Each stays null until a downloaded entry is stored in it. SaveDbFile skips null contents, so
    /// an unset entry leaves its cached file untouched.
    /// </summary>
    public static string UpdatesFileContents;
    public static string EffectsFileContents;
    public static string ItemsFileContents;
    public static string DungeonsFileContents;
    public static string HeroesFileContents;
    public static string MissionsFileContents;
    public static string EnemiesFileContents;
    public static string QuestsFileContents;
    public static string HeroRanksFileContents;
    public static string ReadersFileContents;
    public static string TalantsFileContents;
    public static string QuestRewardsFileContents;
    public static string HeroSpecFileContents;
    public static string TutorialMissionsFileContent;
    public static string GlobalConstantsFileContent;
    public static string AchivmentsFileContent;
    public static string MapSettingsFileContent;

    /// <summary>
    /// Each entry is written independently. An IO exception from File.WriteAllText propagates and
    /// stops the entries after it.
    /// </summary>
    public static void SaveDbToCache()
    {
        SaveDbFile(UpdatesDatabaseName, UpdatesFileContents);
        SaveDbFile(EffectsDatabaseName, EffectsFileContents);
        SaveDbFile(ItemsDatabaseName, ItemsFileContents);
        SaveDbFile(DungeonsDatabaseName, DungeonsFileContents);
        SaveDbFile(HeroesDatabaseName, HeroesFileContents);
        SaveDbFile(MissionsDatabaseName, MissionsFileContents);
        SaveDbFile(EnemiesDatabaseName, EnemiesFileContents);
        SaveDbFile(QuestsDatabaseName, QuestsFileContents);
        SaveDbFile(HeroRanksDatabaseName, HeroRanksFileContents);
        SaveDbFile(ReadersDatabaseName, ReadersFileContents);
        SaveDbFile(TalantsDatabaseName, TalantsFileContents);
        SaveDbFile(QuestRewardsDatabaseName, QuestRewardsFileContents);
        SaveDbFile(HeroSpecDatabaseName, HeroSpecFileContents);
        SaveDbFile(TutorialMissionsSettingsDBName, TutorialMissionsFileContent);
        SaveDbFile(GlobalConstantsSettingsDBName, GlobalConstantsFileContent);
        SaveDbFile(AchivmentsSetingsDBName, AchivmentsFileContent);
        SaveDbFile(MapSettingsDBName, MapSettingsFileContent);
    }

    static void SaveDbFile(string entryName, string contents)
    {
        if (contents == null)
            return;
        string path = System.IO.Path.Combine(CsvReader.SettingsDBPath, entryName);
        // Entry names can hold subfolders such as "Maps/Dungeons/", so the folder is created
        // first. Existing folders are left alone, and an existing file is overwritten.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        System.IO.File.WriteAllText(path, contents);
    }
    /// <summary>
    /// The properties from here to VideoAdTimeout are filled by LoadDbSettings from the Settings
    /// rows whose keys share their names.
    /// </summary>
    public static int HeroSlotCost { get; private set; }
    public static int BuyInventorySlotsCost { get; private set; }
    public static int BuyInventorySlotsCount { get; private set; }
    public static int MaxEnergyStart { get; private set; }
    public static int MaxEnergyPerLevel { get; private set; }
    public static int EnergyRefreshTime { get; private set; }
    public static string EnergyTokenFullShopItem { get; private set; }
    public static int TapjoyEnergyAmount { get; private set; }
    public static int UnityAdsEnergyAmount { get; private set; }
    public static List<string> StartMissions { get; private set; }
    /// <summary>
    /// Returns the Android store URL; there is no platform check.
    /// </summary>
    public static string RateusURL { get { return RateusAndroidStoreURL; } }
    public static string RateusAndroidStoreURL { get; private set; }
    public static string RateusIOSStoreURL { get; private set; }
    public static string RateusAmazonStoreURL { get; private set; }

    public static string UnityAdsBoostsPlacementIDProd { get; private set; }
    public static string UnityAdsEnergyPlacementIDProd { get; private set; }
    public static string UnityAdsRevivePlacementIDProd { get; private set; }
    public static string UnityAdsBoostsPlacementIDDev { get; private set; }
    public static string UnityAdsEnergyPlacementIDDev { get; private set; }
    public static string UnityAdsRevivePlacementIDDev { get; private set; }

    public static int MaxFriendsStart { get; private set; }
    public static int MaxFriendsPerLevel { get; private set; }

    public static int InheritWithGoldLevelPenalty { get; private set; }
    public static List<int> ReviveCost { get; private set; }
    public static string DailyRewardsMission { get; private set; }
    public static TimeSpan HenchmanCooldown { get; private set; }
    public static Dictionary<string, string> AndroidAchievementIds { get; private set; }
    public static string UnlockBlacksmithMissionId { get; private set; }
    public static string UnlockFriendsMissionId { get; private set; }
    public static string UnlockBoostsMissionId { get; private set; }
    public static string UnlockRateusPopupMissionId { get; private set; }
    public static int UnlockHenchmanMinLevel { get; private set; }

    public static int InterstitialFrequency { get; private set; }
    public static int InterstitialFrequencyAmazon { get; private set; }

    /// <summary>
    /// Returns the non-Amazon value only.
    /// </summary>
    public static int GetInterstitialFrequency()
    {
            return InterstitialFrequency;
    }

    public static string UnlockAdsMission { get; private set; }
    public static string UnlockAdsMissionAmazon { get; private set; }

    public static string GetUnlockAdsMission()
    {
            return UnlockAdsMission;
    }

    public static List<string> MissionStatusesForAds { get; private set; }
    public static List<string> MissionStatusesForAdsAmazon { get; private set; }
    /// <summary>
    /// Exact, case-sensitive match against the entries split on ';' from MissionStatusesForAds.
    /// </summary>
    public static bool IsMissionStatusHasAds(string status)
    {
        return MissionStatusesForAds.Contains(status);
    }

    public static float VideoAdTimeout { get; private set; }
        
    /// <summary>
    /// Each step runs only if every earlier one succeeded. Data loaded before a failure keeps its
    /// new values, and the steps after it keep their old ones.
    /// </summary>
    public static bool ReloadAll()
    {
        if (!LoadCommonResources() || !LoadDbSettings() || !LoadAchievements())
            return false;

        // Cached tables reload in place, so UnitStats objects that already hold them see the new
        // values on their next UpdateStats.
        foreach(KeyValuePair<string, UnitStatsRaw> kvp in units)
        {
            if (!kvp.Value.Reload())
                return false;
        }

        if (!ReloadHeroesSpecialsCpCoefs())
            return false;

        return true;
    }


    /// <summary>
    /// The id map is replaced before loading, so a failed load leaves it empty.
    /// </summary>
    public static bool LoadAchievements()
    {
        AndroidAchievementIds = new Dictionary<string, string>();

        Dictionary<string, int> headersMap;
        string[] lines = CsvReader.LoadLines(dbAchievementsAssetName, out headersMap);
        if (lines == null || headersMap == null)
        {
            Debug.LogError("Failed to load achievements from file '" + dbAchievementsAssetName + "'!");
            return false;
        }
        // Starts at 1 to skip the header line.
        for(int i = 1, cnt = lines.Length; i < cnt; i++)
        {
            string[] splittedLine = CsvReader.SplitCsvLine(lines[i]);
            // Rows too short to reach either column are skipped. A repeated AchievementId
            // overwrites the earlier row.
            if (splittedLine.Length <= headersMap["AchievementId"] || splittedLine.Length <= headersMap["AndroidAchievementId"])
                continue;
            
            AndroidAchievementIds[splittedLine[headersMap["AchievementId"]]] = splittedLine[headersMap["AndroidAchievementId"]];
        }

        return true;
    }

    /// <summary>
    /// In the Experience column, the last non-empty row fixes the array length. With rows 1 to 3
    /// holding 0, 100 and 250, ExperienceLvl becomes [0, 100, 250]. An empty row below the last one
    /// leaves its slot at 0.
    /// </summary>
    static bool LoadCommonResources()
    {
        string[,] _hstatscsv = CsvReader.LoadFromResources(commonStatsCsvAssetName);
        if (_hstatscsv == null)
        {
            Debug.LogError("Failed to read from file '" + commonStatsCsvAssetName + "'!");
            return false;
        }

        Dictionary<string, int> headers = CsvReader.ReadHeaders(_hstatscsv);
        ExperienceLvl = null;

        // Rows are walked bottom up so the first non-empty row met sets the size before any write.
        for (int i = _hstatscsv.GetLength(1) - 1; i >= 1; --i)
        {
            string expstr = _hstatscsv[headers["Experience"], i];
            if (string.IsNullOrEmpty(expstr))
                continue;
            
            if (ExperienceLvl == null)
                ExperienceLvl = new int[i];

            ExperienceLvl[i - 1] = CsvReader.csvValueToInt(expstr, -1);

            // A result below zero, such as the -1 given as csvValueToInt's second argument, stops
            // the load and returns false with ExperienceLvl only partly filled.
            if (ExperienceLvl[i - 1] < 0)
            {
                Debug.LogError("Wrong  missed 'Experience' value in file '" + commonStatsCsvAssetName + "' at row " + i);
                return false;
            }
        }

        // Pre-filled with nulls so each talent's slot can be assigned by index in the loop below.
        UpgradeTalantsInfo = new List<UpgradeTalantInfo[]>();
        for (int i = System.Enum.GetValues(typeof(SPECIAL_ID)).Length; i > 0; --i)
        {
            UpgradeTalantsInfo.Add(null);
        }

        // Each talent gets its own length, set the same way as ExperienceLvl. For example, if
        // Talant2Lvl is filled in rows 1 to 4, UpgradeTalantsInfo[1] has four entries, and row 1
        // lands at index 0. Rows with an empty Lvl cell leave their slot null.
        for (int i = _hstatscsv.GetLength(1) - 1; i >= 1; --i)
        {
            for(int j = System.Enum.GetValues(typeof(SPECIAL_ID)).Length; j > 0; --j)
            {
                string levelstr = _hstatscsv[headers["Talant" + j + "Lvl"], i];
                if (string.IsNullOrEmpty(levelstr))
                    continue;
                
                if (UpgradeTalantsInfo[j - 1] == null)
                    UpgradeTalantsInfo[j - 1] = new UpgradeTalantInfo[i];

                UpgradeTalantsInfo[j - 1][i - 1] = new UpgradeTalantInfo()
                {
                    MinLevel = CsvReader.csvValueToInt(levelstr, 0),
                    Cost = CsvReader.csvValueToInt(_hstatscsv[headers["Talant" + j + "Cost"], i], 0),
                    Time = CsvReader.csvValueToInt(_hstatscsv[headers["Talant" + j + "Time"], i], 0),
                    Cristalls = CsvReader.csvValueToInt(_hstatscsv[headers["Talant" + j + "Cristalls"], i], 0),
                    CristallsForTime = CsvReader.csvValueToInt(_hstatscsv[headers["Talant" + j + "CristallsForTime"], i], 0)
                };
            }
        }
        return true;
    }

    /// <summary>
    /// One setting per row: the key in column 0 and its value in column 1, no header row. A missing
    /// key, duplicate key or bad ReviveCost entry throws and is reported as failure. Properties
    /// assigned before the throw keep their new values.
    /// </summary>
    static bool LoadDbSettings()
    {
        // A missing resource makes GetLength throw inside the try, so it is reported as a failed
        // load.
        string[,] settingsmap = CsvReader.LoadFromResources(dbSettingsAssetName);

        Dictionary<string, string> dict = new Dictionary<string, string>();
        try
        {
            for (int i = 0, rowCount = settingsmap.GetLength(1); i < rowCount; ++i)
            {
                string key = settingsmap[0, i];
                string value = settingsmap[1, i];
                // Rows with an empty key are ignored, so blank lines are allowed. A repeated key
                // makes Add throw.
                if (!string.IsNullOrEmpty(key))
                    dict.Add(key, value);
            }

            VideoAdTimeout = CsvReader.csvValueToFloat(dict["VideoAdTimeout"],0);

            InterstitialFrequency = CsvReader.csvValueToInt(dict["InterstitialFrequency"], 1);
            InterstitialFrequencyAmazon = CsvReader.csvValueToInt(dict["InterstitialFrequencyAmazon"], 1);
            UnlockAdsMission = dict["UnlockAdsMission"];
            UnlockAdsMissionAmazon = dict["UnlockAdsMissionAmazon"];
            // Split keeps empty pieces, so an empty value yields a list holding one empty string.
            MissionStatusesForAds = new List<string>(dict["MissionStatusesForAds"].Split(new char[]{';'}));
            MissionStatusesForAdsAmazon = new List<string>(dict["MissionStatusesForAdsAmazon"].Split(new char[]{';'}));


            HeroSlotCost = CsvReader.csvValueToInt(dict["HeroSlotCost"], 0);
            BuyInventorySlotsCost = CsvReader.csvValueToInt(dict["BuyInventorySlotsCost"], 0);
            BuyInventorySlotsCount = CsvReader.csvValueToInt(dict["BuyInventorySlotsCount"], 0);
            MaxEnergyStart = CsvReader.csvValueToInt(dict["MaxEnergyStart"], 0);
            MaxEnergyPerLevel = CsvReader.csvValueToInt(dict["MaxEnergyPerLevel"], 0);
            EnergyRefreshTime = CsvReader.csvValueToInt(dict["EnergyRefreshTime"], 0);
            EnergyTokenFullShopItem = dict["EnergyTokenFullShopItem"];
            TapjoyEnergyAmount = CsvReader.csvValueToInt(dict["TapjoyEnergyAmount"], 0);
            UnityAdsEnergyAmount = CsvReader.csvValueToInt(dict["UnityAdsEnergyAmount"], 0);
            StartMissions = new List<string>(dict["StartMissions"].Split(new char[] { ';' }));
            RateusAndroidStoreURL = dict["RateusAndroidStoreURL"];
            RateusIOSStoreURL = dict["RateusIOSStoreURL"];
            RateusAmazonStoreURL = dict["RateusAmazonStoreURL"];
            UnityAdsBoostsPlacementIDProd = dict["UnityAdsBoostsPlacementIDProd"];
            UnityAdsEnergyPlacementIDProd = dict["UnityAdsEnergyPlacementIDProd"];
            UnityAdsRevivePlacementIDProd = dict["UnityAdsRevivePlacementIDProd"];
            UnityAdsBoostsPlacementIDDev = dict["UnityAdsBoostsPlacementIDDev"];
            UnityAdsEnergyPlacementIDDev = dict["UnityAdsEnergyPlacementIDDev"];
            UnityAdsRevivePlacementIDDev = dict["UnityAdsRevivePlacementIDDev"];

            MaxFriendsStart = CsvReader.csvValueToInt(dict["MaxFriendsStart"], 0);
            MaxFriendsPerLevel = CsvReader.csvValueToInt(dict["MaxFriendsPerLevel"], 0);
            
            InheritWithGoldLevelPenalty = CsvReader.csvValueToInt(dict["InheritWithGoldLevelPenalty"], 1);
            ReviveCost = new List<int>();
            // For example, "10,20,40" gives [10, 20, 40]. A piece Convert.ToInt32 cannot parse
            // throws and fails the whole load.
            foreach (string costPart in dict["ReviveCost"].Split(new char[] { ',' }))
                ReviveCost.Add(Convert.ToInt32(costPart));
            DailyRewardsMission = dict["DailyRewardsMission"];
            HenchmanCooldown = Utility.ParseTime(dict["HenchmanCooldown"]);
            UnlockBlacksmithMissionId = dict["UnlockBlacksmithMissionId"];
            UnlockFriendsMissionId = dict["UnlockFriendsMissionId"];
            UnlockBoostsMissionId = dict["UnlockBoostsMissionId"];
            UnlockRateusPopupMissionId = dict["UnlockRateusPopupMissionId"];
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to load game settings from file '" + dbSettingsAssetName + "'.\nException: " + e.ToString());
            return false;
        }

        // Version
        string[,] csv = CsvReader.LoadFromResources(dbVersionAssetName);
        SettingsDBVersion = (csv == null ? -1 : CsvReader.csvValueToInt(csv[0, 0], 0));

        return true;
    }

    /// <summary>
    /// The three stats whose multiplier text is sign-inverted in StatModifierDescription.
    /// </summary>
    static bool isChanceStat(StatId statId)
    {
        return statId == StatId.BlockChance || statId == StatId.CritChance || statId == StatId.DodgeChance;
    }

    /// <summary>
    /// Every HeroId other than All and None needs its own table. The first one missing or
    /// unparsable returns false and leaves the dictionary holding only the heroes read before it.
    /// </summary>
    static bool ReloadHeroesSpecialsCpCoefs()
    {
        heroesSpecialsCpCoefs = new Dictionary<PlayerInfo.HeroId, Dictionary<string, float[]>>();

        foreach (PlayerInfo.HeroId hid in System.Enum.GetValues(typeof(PlayerInfo.HeroId)))
        {
            if (hid == PlayerInfo.HeroId.All || hid == PlayerInfo.HeroId.None)
                continue;

            // For example, a hero value named X is read from "Stats/XSpecialsCp".
            string assetName = "Stats/" + hid.ToString() + "SpecialsCp";
            string data = CsvReader.ReadAsset(assetName);
            if (data == null)
            {
                Debug.LogError("Failed to load DB for hero '" + hid.ToString() + "': resource '" + assetName + "' not found!");
                return false;
            }

            Dictionary<string, float[]> arrays = CsvReader.LoadDictionary(data);
            if (arrays == null)
            {
                Debug.LogError("Failed to parse DB for hero '" + hid.ToString() + "': resource '" + assetName + "' not found!");
                return false;
            }

            heroesSpecialsCpCoefs.Add(hid, arrays);
        }

        return true;
    }

    /// <summary>
    /// Returns 0 for a hero without a table. Otherwise it adds Const[lvl] to Health[lvl] * hpFactor
    /// and Atk[lvl] * atkFactor. With Const [10, 20], Health [0.5, 1] and Atk [2, 3] at level 5,
    /// hpFactor 100 and atkFactor 10 give 20 + 100 + 30 = 150.
    /// </summary>
    public static float GetSpecialCp(PlayerInfo.HeroId heroId, SPECIAL_ID talentId, int talentLvl, float hpFactor, float atkFactor)
    {
        if (!heroesSpecialsCpCoefs.ContainsKey(heroId))
            return 0.0f;

        Dictionary<string, float[]> heroSpCoefs = heroesSpecialsCpCoefs[heroId];

        // TalantId values are zero-based while table names are one-based, so the first talent
        // reads "Sp1...". The three arrays are fetched with the indexer, so each must exist.
        string coefsNamePrefix = "Sp" + (((int)talentId) + 1).ToString();

        float[] constCoefs = heroSpCoefs[coefsNamePrefix + "Const"];
        float[] healthCoefs = heroSpCoefs[coefsNamePrefix + "Health"];
        float[] atkCoefs = heroSpCoefs[coefsNamePrefix + "Atk"];

        // A level past the end of an array uses its last entry, so each array only needs to run up
        // to the level where it stops changing.
        return
            (constCoefs.Length > talentLvl ? constCoefs[talentLvl] : constCoefs[constCoefs.Length - 1]) +
            (healthCoefs.Length > talentLvl ? healthCoefs[talentLvl] : healthCoefs[healthCoefs.Length - 1]) * hpFactor +
            (atkCoefs.Length > talentLvl ? atkCoefs[talentLvl] : atkCoefs[atkCoefs.Length - 1]) * atkFactor;
    }

}
