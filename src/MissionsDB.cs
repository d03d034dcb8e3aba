/*
 * Loads mission, reward, enemy, miniboss, pack and wave tables from CSV resources and answers
 * lookups over them through a singleton created on first use. The constructor runs Reload, which
 * fills the tables in a fixed order. Missions load first, because the reward loaders drop rows
 * whose mission id is not yet in missionsDB. Reward groups, mission rewards, survival rewards,
 * enemies, daily rewards, minibosses and each hero's two reward files follow. Packs and waves are
 * loaded on request instead: callers fetch a mission's packs, which are cached per packs file,
 * then pass them to the wave loader, which checks every wave's pack ids against them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Most tables are instance fields; the miniboss table and the pack cache are static. Reload
/// rebuilds every one of them.
/// </summary>
public class MissionsDB 
{
    /// <summary>
    /// Resource paths without extension, handed to CsvReader.
    /// </summary>
    private const string csvMissionsDBFileName = "Maps/MissionsDB";
    private const string csvSurvivalRewardsFileName = "Maps/SurvivalRewards";
    
    private const string csvEnemiesDBFileName = "Maps/EnemiesDB";
    
    private const string csvRewardsFileName = "Maps/Rewards/t1_rewards";
    
    private const string csvRewardGroupsFileName = "Maps/Rewards/RewardGroups";

    private const string csvDailyRewardsFileName = "Maps/Rewards/DailyRewards";
    
    private const string csvMinibossesFileName = "Maps/Waves/minibosses";
    
    //Rewards for each hero
    private const string csvHeroRewardsFileName = "Maps/Rewards/{0}_rewards";

    /// <summary>
    /// {0} is filled with heroId.ToString(), so a hero whose enum name is Foo reads
    /// Maps/Rewards/Foo_rewards and Maps/Rewards/Foo_rewards2.
    /// </summary>
    private const string csvHeroRewards2FileName = "Maps/Rewards/{0}_rewards2";

    #region types
    /// <summary>
    /// Enemy class read from the Class column of the enemies table; LoadEnemies passes regular as
    /// the fallback value when parsing.
    /// </summary>
    public enum EnemyType
    {
        regular,
        miniboss,
        boss,
    }
    
    /// <summary>
    /// Count is not a real game type: loadMissions uses it as the not-found marker when parsing
    /// GameType and skips any mission that ends up with it.
    /// </summary>
    public enum GameType
    {
        Campaign,
        Survival,
        Dungeon,
        Count,
    }

    /// <summary>
    /// loadMissions parses this with the value -1 as its marker, which matches no declared member,
    /// and skips a mission whose type resolves to it.
    /// </summary>
    public enum MissionType
    {
        Campaign,
        CampaignMiniboss,
        CampaignBoss,
        Common,
        CommonMiniboss,
        Survival,
        Dungeon,
    }

    /// <summary>
    /// One survival milestone: reaching SurvivalPoints earns Reward. LoadSurvivalRewards keeps
    /// these in ascending point order.
    /// </summary>
    public class SurvivalRewardInfo
    {
        public int SurvivalPoints;
        public ItemsDB.RewardItemInfo Reward;
    }

    public class MinibossInfo
    {
        public enum SpawnConditionType
        {
            Health,
            Time
        }

        /// <summary>
        /// One summon: the pack named SpawnPackName, tied to a Health or Time condition and the
        /// ConditionValue read beside it in the file.
        /// </summary>
        public class SummonPackInfo
        {
            public SpawnConditionType ConditionType;
            public float ConditionValue;
            public string SpawnPackName;
        }

        public string MinibossId;
        public List<SummonPackInfo> PacksToSpawn;
    }

    /// <summary>
    /// One row of the missions table. NextMissions is not read from the file; loadMissions fills it
    /// afterwards with every mission whose ParentMissionId names this one, giving the child links.
    /// </summary>
    public class MissionInfo
    {
        //mission data
        public string MissionId;
        public int Tier;
        public string ParentMissionId;
        public string GameSceneName;
        public string GamePrefabName;
        public int MinLevel;
        public int EnergyCost;
        public int RecommendedCp;
        public string WavesFileName;
        public string PacksFileName;
        public GameType GameType;
        public MissionType MissionType;
        /// <summary>
        /// Zero or above; loadMissions rejects rows with a negative limit.
        /// </summary>
        public int TimeLimit;

        public int RegularKillGoldReward;
        public int MinibossKillGoldReward;
        public int BossKillGoldReward;

        public int SurvivalPoints;
        public int RegularKillSurvivalPoints;
        public int MinibossKillSurvivalPoints;
        public int BossKillSurvivalPoints;

        public List<MissionInfo> NextMissions = new List<MissionInfo>();
    }
    
    /// <summary>
    /// Per-mission reward row: fixed Experience and Gold, an item count range, and the candidate
    /// drops. PossibleItems may hold reward-group ids, which GetRewards expands.
    /// </summary>
    public class MissionRewardsData 
    {
        /// <summary>
        /// Immutable drop entry built from five consecutive CSV cells: id, min value, max value,
        /// drop weight, rarity.
        /// </summary>
        public struct DropItemInfo
        {
            public readonly string ItemId;
            public readonly float MinValue;
            public readonly float MaxValue;
            public readonly float DropWeight;
            public readonly ItemsDB.Rarity Rarity;

            public DropItemInfo(string itemId, float minValue, float maxValue, float dropWeight, ItemsDB.Rarity rarity)
            {
                ItemId = itemId;
                MinValue = minValue;
                MaxValue = maxValue;
                DropWeight = dropWeight;
                Rarity = rarity;
            }
        }
        public int Experience;
        public int Gold;
        public int MinItems;
        public int MaxItems;
        public List<DropItemInfo> PossibleItems;
    }

    /// <summary>
    /// One enemy in a pack. SpawnersIds comes from a ';'-separated cell, so "a;b" gives two spawner
    /// ids.
    /// </summary>
    public class PackMember
    {
        public string EnemyId;
        public int Level;
        public string SkinName;
        public string[] SpawnersIds;
        public float SpawnDelaySeconds;
    
        public string MinibossId;
    }
    
    /// <summary>
    /// One wave row. Room is stored zero-based, although the file numbers rooms from one.
    /// </summary>
    public class WaveInfo
    {
        public float MaxTime;     //in seconds
        public int MinEnemies;    //minimum left enemies for wave to run
        public int Room;
        public string[] PacksIds;
    }
    #endregion

    #region properties

    /// <summary>
    /// The constructor runs Reload but ignores its result, so the instance exists even when a table
    /// failed to load; the tables of loaders after the failed one stay null on the first load.
    /// </summary>
    public static MissionsDB Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MissionsDB();
            }
            return instance;
        }
    }

    public TimeSpan SurvivalResetTime { get; private set; }
    /// <summary>
    /// Taken from the ResetTime column of the daily rewards file. Every row with a non-empty value
    /// overwrites it, so the last such row wins.
    /// </summary>
    public TimeSpan DailyRewardsResetTime { get; private set; }

    /// <summary>
    /// Parsed with Utility.ParseDay from the first data row of the survival rewards file, together
    /// with SurvivalResetTime.
    /// </summary>
    public DayOfWeek SurvivalResetDay { get; private set; }

    #endregion

    #region private fields
    /// <summary>
    /// Backing field for Instance; LoadPacksForMisssion and LoadWavesForMission also read it
    /// directly.
    /// </summary>
    private static MissionsDB instance;

    /// <summary>
    /// Looks up the class loaded by LoadEnemies. An id missing from the enemies table is logged as
    /// an error and treated as regular instead of throwing.
    /// </summary>
    public EnemyType GetEnemyType(string enemyId)
    {
        if (!EnemyTypes.ContainsKey(enemyId))
        {
            Debug.LogError("Unknown enemy type: " + enemyId);
            return EnemyType.regular;
        }
        
        return EnemyTypes[enemyId];
    }
    #endregion

    /// <summary>
    /// Private, so the only instance is the one Instance creates.
    /// </summary>
    private MissionsDB()
    {
        Reload();
    }

    #region Survival related
    /// <summary>
    /// Sorted ascending by SurvivalPoints at the end of LoadSurvivalRewards; GetNextSurvivalReward
    /// depends on that order.
    /// </summary>
    private List<SurvivalRewardInfo> SurvivalRewards;

    /// <summary>
    /// Returns the stored list itself, so changes a caller makes to it affect later lookups.
    /// </summary>
    public List<SurvivalRewardInfo> GetSurvivalRewards()
    {
        return SurvivalRewards;
    }

    /// <summary>
    /// Scans for the first milestone strictly above currentPoints. With milestones 50, 100 and 200
    /// and 100 points, it returns the 200 entry. Returns null once every milestone has been
    /// reached.
    /// </summary>
    public SurvivalRewardInfo GetNextSurvivalReward(int currentPoints)
    {
        foreach (var surv in SurvivalRewards)
        {
            if (surv.SurvivalPoints > currentPoints)
            {
                return surv;
            }
        }

        return null;
    }
    #endregion

    #region enemies
    /// <summary>
    /// Enemy id to class; a repeated id in the file keeps its last row's class.
    /// </summary>
    private Dictionary<string, EnemyType> EnemyTypes;
    #endregion

    #region daily rewards
    /// <summary>
    /// Indexed by day through GetDailyReward. Rows without a RewardItemId add nothing, so indexes
    /// count only rows that carry an item.
    /// </summary>
    private List<ItemsDB.RewardItemInfo> DailyRewards;
    #endregion
    

    #region missions
    //key is missionId
    private Dictionary<string, MissionInfo> missionsDB;

    //each pack has list of skwad members
    private static Dictionary<string, Dictionary<string, List<PackMember>>> AllPacksCache = new Dictionary<string, Dictionary<string, List<PackMember>>>();
    
    //key is missionId
    private Dictionary<string, MissionRewardsData> rewardsDB;
    /// <summary>
    /// Group id to its drop entries. A PossibleItems entry whose ItemId matches a key here stands
    /// for the whole group.
    /// </summary>
    private Dictionary<string, List<MissionRewardsData.DropItemInfo>> rewardGroupsDB;
    
    //key is heroId, key2 is missionId
    private Dictionary<PlayerInfo.HeroId, Dictionary<string, List<ItemsDB.RewardItemInfo>>> heroRewardsDB;
    /// <summary>
    /// Same shape as heroRewardsDB, filled from each hero's second rewards file.
    /// </summary>
    private Dictionary<PlayerInfo.HeroId, Dictionary<string, List<ItemsDB.RewardItemInfo>>> heroRewards2DB;

    /// <summary>
    /// Null when the mission has no accepted row in the rewards file, including rows dropped by the
    /// load checks.
    /// </summary>
    public MissionRewardsData GetMissionRewardsData(string missionId)
    {
        return rewardsDB.ContainsKey(missionId) ? rewardsDB[missionId] : null;
    }

    /// <summary>
    /// The null check keeps ContainsKey from throwing on a null key; an unknown id gives null.
    /// </summary>
    public MissionInfo GetMissionInfo(string missionId)
    {
        return missionId != null && missionsDB.ContainsKey(missionId) ? missionsDB[missionId] : null;
    }

    /// <summary>
    /// Copies the values into a new list, so callers can reorder or trim it without touching
    /// missionsDB; the MissionInfo objects themselves are shared.
    /// </summary>
    public List<MissionInfo> GetAllMissions()
    {
        return new List<MissionInfo>(missionsDB.Values);
    }

    /// <summary>
    /// Entries whose ItemId is a group id are replaced by that group's items, which are appended
    /// after all plain items. With PossibleItems [A, G, B] and group G = [x, y], the result is [A,
    /// B, x, y]. Shuffle reorders only the group part, never A and B. Returns null when the mission
    /// has no rewards row.
    /// </summary>
    public List<MissionRewardsData.DropItemInfo> GetRewards(string missionId, bool shuffle = false)
    {
        var rewardsData = GetMissionRewardsData(missionId);
        if (rewardsData != null)
        {
            List<MissionRewardsData.DropItemInfo> all = new List<MissionRewardsData.DropItemInfo>();
            List<MissionRewardsData.DropItemInfo> groups = new List<MissionRewardsData.DropItemInfo>();
            foreach (var dropItem in rewardsData.PossibleItems)
            {
                // Only one level is resolved: an entry inside a group that is itself a group id is
                // added as it stands.
                if (rewardGroupsDB.ContainsKey(dropItem.ItemId))
                {
                    groups.AddRange(rewardGroupsDB[dropItem.ItemId]);
                }
                else
                {
                    all.Add(dropItem);    
                }
            }
            if (shuffle)
            {
                Utility.Shuffle(groups);
            }

            all.AddRange(groups);
            
            return all;
        }

        return null;
    }

    /// <summary>
    /// Returns the stored list for a known hero and mission, or a fresh empty list otherwise, so
    /// callers never get null.
    /// </summary>
    public List<ItemsDB.RewardItemInfo> GetHeroRewards(PlayerInfo.HeroId heroId, string missionId)
    {
        return heroRewardsDB.ContainsKey(heroId)
               && heroRewardsDB[heroId].ContainsKey(missionId) 
            ? heroRewardsDB[heroId][missionId] : new List<ItemsDB.RewardItemInfo>();
    }

    /// <summary>
    /// Same lookup over the table built from each hero's second rewards file.
    /// </summary>
    public List<ItemsDB.RewardItemInfo> GetHeroRewards2(PlayerInfo.HeroId heroId, string missionId)
    {
        return heroRewards2DB.ContainsKey(heroId)
               && heroRewards2DB[heroId].ContainsKey(missionId)
            ? heroRewards2DB[heroId][missionId] : new List<ItemsDB.RewardItemInfo>();
    }
    
    /// <summary>
    /// day is a zero-based index into DailyRewards; a value outside 0 to Count - 1 makes the List
    /// indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public ItemsDB.RewardItemInfo GetDailyReward(int day)
    {
        return DailyRewards[day];
    }

    #endregion

    /// <summary>
    /// Static, unlike most tables, and replaced on each Reload by LoadMinibossesInfo.
    /// </summary>
    private static Dictionary<string, MinibossInfo> MinibossesDB;
    /// <summary>
    /// Null for an unknown id.
    /// </summary>
    public MinibossInfo GetMinibossInfo(string minibossId)
    {
        return MinibossesDB.ContainsKey(minibossId) ? MinibossesDB[minibossId] : null;
    }

    /// <summary>
    /// The || chain stops at the first loader that fails. The loaders after it do not run and keep
    /// what the previous Reload left, or null on the first load. loadMissions must come before
    /// loadMissionRewards and the hero loaders, which skip rows whose mission id is not in
    /// missionsDB. Returns true only when every table loaded, including both files of each hero.
    /// </summary>
    public bool Reload()
    {
        if (!loadMissions() || !loadRewardGroups() || !loadMissionRewards() || !LoadSurvivalRewards() || !LoadEnemies() || !loadDailyRewards() || !LoadMinibossesInfo())
        {
            return false;
        }
        
        //load mission rewards for heroes
        heroRewardsDB = new Dictionary<PlayerInfo.HeroId, Dictionary<string, List<ItemsDB.RewardItemInfo>>>();
        // Both hero tables are recreated before the loop, so each hero starts with empty
        // dictionaries here.
        heroRewards2DB = new Dictionary<PlayerInfo.HeroId, Dictionary<string, List<ItemsDB.RewardItemInfo>>>();
        // The pack cache is emptied only after the loaders above succeeded; packs requested
        // afterwards are read from their files again.
        AllPacksCache = new Dictionary<string, Dictionary<string, List<PackMember>>>();
        
        foreach (PlayerInfo.HeroId heroId in Enum.GetValues(typeof(PlayerInfo.HeroId)))
        {
            // All and None are not real heroes and have no reward files. Every other HeroId
            // needs both of its files, or Reload returns false.
            if (heroId == PlayerInfo.HeroId.All || heroId == PlayerInfo.HeroId.None)
            {
                continue;
            }
            if (!loadMissionRewardsForHero(heroId))
            {
                return false;
            }
        }
        
        return true;
    }

    #region data loading

    /// <summary>
    /// Each data row may set DailyRewardsResetTime and, if it has a RewardItemId, append one
    /// reward. The loop starts at 1, skipping the header line. A missing column name makes the
    /// headers indexer throw KeyNotFoundException.
    /// </summary>
    private bool loadDailyRewards()
    {
        DailyRewards = new List<ItemsDB.RewardItemInfo>();
        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines(csvDailyRewardsFileName, out headers);

        if (lines == null || headers == null)
        {
            Debug.LogError("Failed to load mission rewards from file '" + csvDailyRewardsFileName + "'!");
            return false;
        }
        
        for (int i = 1, size= lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);

            // The length check lets a row that ends before ResetTime still add its reward.
            var colIdx = headers["ResetTime"];
            if (vars.Length > colIdx)
            {
                var strTime = vars[colIdx];
                if (!string.IsNullOrEmpty(strTime))
                {
                    DailyRewardsResetTime = Utility.ParseTime(strTime);    
                }
            }
            
            colIdx = headers["RewardItemId"];
            if (vars.Length <= colIdx)
            {
                continue;
            }
            
            var itemId = vars[colIdx];
            if (string.IsNullOrEmpty(itemId))
            {
                continue;
            }
            
            DailyRewards.Add(new ItemsDB.RewardItemInfo
            {
                ItemId = itemId,
                Count = CsvReader.csvValueToInt(vars[headers["Count"]]),
                Rarity = Utility.EnumFromString(vars[headers["Rarity"]], ItemsDB.Rarity.Common),
            });
        }
        
        return true;
    }
    
    /// <summary>
    /// Each row has a RewardGroupId followed, from the ItemId column on, by repeating five-cell
    /// drop entries.
    /// </summary>
    private bool loadRewardGroups()
    {
        rewardGroupsDB = new Dictionary<string, List<MissionRewardsData.DropItemInfo>>();
        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines(csvRewardGroupsFileName, out headers);

        if (lines == null || headers == null)
        {
            Debug.LogError("Failed to load mission rewards from file '" + csvRewardGroupsFileName + "'!");
            return false;
        }
        
        for (int i = 1, size= lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);

            var colIdx = headers["RewardGroupId"];
            if (vars.Length <= colIdx)
            {
                continue;
            }
            var grId = vars[colIdx];
            if (string.IsNullOrEmpty(grId))
            {
                continue;
            }
            var dropItemInfos = new List<MissionRewardsData.DropItemInfo>();

            // Steps five cells at a time and stops unless all five cells of an entry exist. With
            // ItemId at column 1 and 12 cells, entries start at 1 and 6, and the loop stops at 11
            // because cell 15 is missing. A blank id skips only that entry.
            for (int index = headers["ItemId"]; index + 4 < vars.Length; index += 5)
            {
                var itemId = vars[index];
                if (string.IsNullOrEmpty(itemId))
                {
                    continue;
                }
                dropItemInfos.Add(new MissionRewardsData.DropItemInfo(itemId
                    , CsvReader.csvValueToFloat(vars[index + 1])
                    , CsvReader.csvValueToFloat(vars[index + 2])
                    , CsvReader.csvValueToFloat(vars[index + 3])
                    , Utility.EnumFromString(vars[index + 4], ItemsDB.Rarity.Common)));
                
            }
            
            // Indexer assignment, so a repeated group id replaces the entries of the earlier row.
            rewardGroupsDB[grId] = dropItemInfos;
        }
        
        return true;
    }

    /// <summary>
    /// Builds missionsDB from a grid addressed as vars[column, row], then links children to
    /// parents. A row is skipped with a warning when the scene, prefab, waves or packs name is
    /// blank, the mission or game type is unknown, or the time limit is negative.
    /// </summary>
    private bool loadMissions()
    {
        missionsDB = new Dictionary<string, MissionInfo>();

        string[,] vars = CsvReader.LoadFromResources(csvMissionsDBFileName);
        if (vars == null)
        {
            Debug.LogError("Failed to read packs info from file '" + csvMissionsDBFileName + "'!");
            return false;
        }

        //retrieve headers indexes
        Dictionary<string, int> headers = CsvReader.ReadHeaders(vars);
        if (headers == null)
        {
            Debug.LogError("Failed to read headers from file '" + csvMissionsDBFileName + "'!");
            return false;
        }
        
        //parse all lines (skipping first)
        for (var i = vars.GetLength(1) - 1; i >= 1; --i)
        {
            // Rows run from the last one up to row 1, row 0 being the headers. The order matters
            // only for a duplicated id, where Dictionary.Add throws ArgumentException on the
            // second row it meets.
            string missionId = vars[headers["MissionId"], i];
            if (string.IsNullOrEmpty(missionId))
            {
                continue;
            }

            var tier = CsvReader.csvValueToInt(vars[headers["Tier"], i]);

            // May be blank for a mission with no parent; a non-blank parent is resolved after all
            // rows are read.
            string parentMissionId = vars[headers["ParentMission"], i];
            
            string gameSceneName = vars[headers["GameSceneName"], i];
            if (string.IsNullOrEmpty(gameSceneName))
            {
                Debug.LogWarning("Missed 'GameSceneName' value in mission '" + missionId + "' in file '" + csvMissionsDBFileName + "' at row " + i + "! (skipped)");
                continue;
            }
		
            string gamePrefabName = vars[headers["GamePrefabName"], i];
            if (string.IsNullOrEmpty(gamePrefabName))
            {
                Debug.LogWarning("Missed 'GamePrefabName' value in mission '" + missionId + "' in file '" + csvMissionsDBFileName + "' at row " + i + "! (skipped)");
                continue;
            }

            var minLevel = CsvReader.csvValueToInt(vars[headers["MinLevel"], i]);
            var energyCost = CsvReader.csvValueToInt(vars[headers["EnergyCost"], i]);
            var recommendedCp = CsvReader.csvValueToInt(vars[headers["RecommendedCp"], i]);

            string wavesFileName = vars[headers["WavesFileName"], i];
            string packsFileName = vars[headers["PacksFileName"], i];
            if (string.IsNullOrEmpty(wavesFileName) || string.IsNullOrEmpty(packsFileName))
            {
                Debug.LogWarning("Missed 'WavesFileName' or 'PacksFileName' string in mission '" + missionId + "' in file '" + csvMissionsDBFileName + "' at row " + i + "! (skipped)");
                continue;
            }

            string missionType = vars[headers["MissionType"], i];
            MissionType missionT = Utility.EnumFromString(missionType, (MissionType)(-1));
            if (missionT == (MissionType)(-1))
            {
                Debug.LogWarning("Unknown MissionType '" + missionType + "' in mission '" + missionId + "' in file '" + csvMissionsDBFileName + "' at row " + i + "! (skipped)");
                continue;
            }

            string gameType = vars[headers["GameType"], i];
            var gameT = Utility.EnumFromString(gameType, GameType.Count);
            if (gameT == GameType.Count)
            {
                Debug.LogWarning("Unknown GameType '" + gameType + "' in mission '" + missionId + "' in file '" + csvMissionsDBFileName + "' at row " + i + "! (skipped)");
                continue;
            }

            // With -1 passed as the extra argument, any result below zero rejects the row; a limit
            // of 0 passes the check.
            int timeLimit = CsvReader.csvValueToInt(vars[headers["TimeLimit"], i], -1);
            if (timeLimit < 0)
            {
                Debug.LogWarning("Wrong TimeLimit value (" + timeLimit + ") is set for mission '" + missionId + "' in file '" + csvMissionsDBFileName + "' at row " + i + "! (skipped)");
                continue;
            }
            
            var regularKillGoldReward = CsvReader.csvValueToInt(vars[headers["RegularKillGoldReward"], i]);
            var minibossKillGoldReward = CsvReader.csvValueToInt(vars[headers["MinibossKillGoldReward"], i]);
            var bossKillGoldReward = CsvReader.csvValueToInt(vars[headers["BossKillGoldReward"], i]);
            var survivalPoints = CsvReader.csvValueToInt(vars[headers["SurvivalPoints"], i]);
            var regularKillSurvivalPoints = CsvReader.csvValueToInt(vars[headers["RegularKillSurvivalPoints"], i]);
            var minibossKillSurvivalPoints = CsvReader.csvValueToInt(vars[headers["MinibossKillSurvivalPoints"], i]);
            var bossKillSurvivalPoints = CsvReader.csvValueToInt(vars[headers["BossKillSurvivalPoints"], i]);
            
            missionsDB.Add(missionId, new MissionInfo
            {
                MissionId = missionId,
                Tier = tier,
                ParentMissionId = parentMissionId,
                GameSceneName = gameSceneName,
                GamePrefabName = gamePrefabName,
                MinLevel = minLevel,
                EnergyCost = energyCost,
                RecommendedCp = recommendedCp,
                WavesFileName = wavesFileName,
                PacksFileName = packsFileName,
                
                MissionType = missionT,
                GameType = gameT,
                TimeLimit = timeLimit,
                     
                RegularKillGoldReward = regularKillGoldReward,
                MinibossKillGoldReward = minibossKillGoldReward,
                BossKillGoldReward = bossKillGoldReward,
                SurvivalPoints = survivalPoints,
                RegularKillSurvivalPoints = regularKillSurvivalPoints,
                MinibossKillSurvivalPoints = minibossKillSurvivalPoints,
                BossKillSurvivalPoints = bossKillSurvivalPoints,
            });
        }

        // A second pass runs after every row is in missionsDB, so a parent is found wherever it
        // sits in the file. A missing parent only logs a warning; the child stays in missionsDB
        // with no parent link.
        foreach (var mission in missionsDB.Values)
        {
            if (!string.IsNullOrEmpty(mission.ParentMissionId))
            {
                if (!missionsDB.ContainsKey(mission.ParentMissionId))
                {
                    Debug.LogWarning("Missed mission '" + mission.ParentMissionId +  "' witch is parent for '" + mission.MissionId + "'!");
                }
                else
                {
                    var parentMission = missionsDB[mission.ParentMissionId];
                    parentMission.NextMissions.Add(mission);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The first row for a mission wins. Repeats, and rows for missions absent from missionsDB, are
    /// skipped, which is why loadMissions has to run first.
    /// </summary>
    private bool loadMissionRewards()
    {
        rewardsDB = new Dictionary<string, MissionRewardsData>();

        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines(csvRewardsFileName, out headers);
        if (lines == null || headers == null)
        {
            Debug.LogError("Failed to load mission rewards from file '" + csvRewardsFileName + "'!");
            return false;
        }
        
        for (int i = 1, size= lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);

            var colIdx = headers["MissionId"];
            if (vars.Length <= colIdx)
            {
                continue;
            }
            var missionId = vars[colIdx];
            if (string.IsNullOrEmpty(missionId))
            {
                continue;
            }
            if (rewardsDB.ContainsKey(missionId))
            {
                Debug.LogError("Duplicated mission id ('" + missionId + "') in Rewards file '" + csvRewardsFileName + "' as row #" + i + "! (skipped)"  );
                continue;
            }
            if (!missionsDB.ContainsKey(missionId))
            {
                Debug.LogWarning("Unknown mission id ('" + missionId + "') in Rewards file '" + csvRewardsFileName + "' as row #" + i + "! (skipped)");
                continue;
            }

            var dropItemInfos = new List<MissionRewardsData.DropItemInfo>();
            
            // Same five-cell drop layout as reward groups. An ItemId here may be a group id, which
            // GetRewards expands later.
            for (int index = headers["ItemId"]; index + 4 < vars.Length; index += 5)
            {
                var itemId = vars[index];
                if (string.IsNullOrEmpty(itemId))
                {
                    continue;
                }
                dropItemInfos.Add(new MissionRewardsData.DropItemInfo(itemId
                                                            , CsvReader.csvValueToFloat(vars[index + 1])
                                                            , CsvReader.csvValueToFloat(vars[index + 2])
                                                            , CsvReader.csvValueToFloat(vars[index + 3])
                                                            , Utility.EnumFromString(vars[index + 4], ItemsDB.Rarity.Common)));
                
            }
            
            var minItems = CsvReader.csvValueToInt(vars[headers["MinItems"]]);
            var maxItems = CsvReader.csvValueToInt(vars[headers["MaxItems"]]);
            if (minItems > maxItems)
			{
				Debug.LogWarning("Wrong min or max items values in file '" + csvRewardsFileName + "' at line#" + i + " (skipped)!");
				continue;
			}

            // The item count and the drop list must agree: MaxItems above 0 needs at least one
            // entry, and MaxItems of 0 or less needs none. For example, MinItems 1 and MaxItems 3
            // with no entries is skipped, as is MaxItems 0 with two entries. A group id counts as
            // one entry here.
            if (maxItems > 0 && dropItemInfos.Count == 0  
                || maxItems <= 0 && dropItemInfos.Count > 0)
			{
				Debug.LogWarning("Wrong min or max items values in file '" + csvRewardsFileName + "' at line#" + i + " (skipped)!");
				continue;
			}
            
            rewardsDB.Add(
                missionId,
                new MissionRewardsData
                {
                    Experience = CsvReader.csvValueToInt(vars[headers["Experience"]]),
                    Gold = CsvReader.csvValueToInt(vars[headers["Gold"]]),
                    MinItems = minItems,
                    MaxItems = maxItems,
                    PossibleItems = dropItemInfos, 
                });
        }
        
        return true;
    }
    
    /// <summary>
    /// Gets or creates the hero's two per-mission tables and builds both file names from the enum
    /// name. The second file is loaded only if the first succeeded.
    /// </summary>
    private bool loadMissionRewardsForHero(PlayerInfo.HeroId heroId)
    {
        Dictionary<string, List<ItemsDB.RewardItemInfo>> rewards, rewards2;
        if (heroRewardsDB.ContainsKey(heroId))
        {
            rewards = heroRewardsDB[heroId];
            rewards2 = heroRewards2DB[heroId];
        }
        else
        {
            rewards = new Dictionary<string, List<ItemsDB.RewardItemInfo>>();
            heroRewardsDB[heroId] = rewards;

            rewards2 = new Dictionary<string, List<ItemsDB.RewardItemInfo>>();
            heroRewards2DB[heroId] = rewards2;
        }

        var heroRewardsFileName = string.Format(csvHeroRewardsFileName, heroId.ToString());
        var heroRewards2FileName = string.Format(csvHeroRewards2FileName, heroId.ToString());

        return loadMissionRewardsForHero(heroId, rewards, heroRewardsFileName) &&
               loadMissionRewardsForHero(heroId, rewards2, heroRewards2FileName);
    }

    /// <summary>
    /// Each row names a mission followed, from RewardItemId on, by three-cell entries of item id,
    /// count and rarity. Unknown missions are skipped. A mission repeated in the file keeps only
    /// its last row, since the assignment replaces the list.
    /// </summary>
    private bool loadMissionRewardsForHero(PlayerInfo.HeroId heroId, Dictionary<string, List<ItemsDB.RewardItemInfo>> rewards, string heroRewardsFileName)
    {
        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines(heroRewardsFileName, out headers);

        if (lines == null || headers == null)
        {
            Debug.LogError("Failed to load mission rewards from file '" + heroRewardsFileName + "'!");
            return false;
        }
        
        for (int i = 1, size= lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);

            var colIdx = headers["MissionId"];
            if (vars.Length <= colIdx)
            {
                continue;
            }
            var missionId = vars[colIdx];
            if (string.IsNullOrEmpty(missionId))
            {
                continue;
            }
            if (!missionsDB.ContainsKey(missionId))
            {
                Debug.LogWarning("Unknown mission id ('" + missionId + "') in Rewards file '" + heroRewardsFileName + "' as row #" + i + "! (skipped)");
                continue;
            }

            var rewardItems = new List<ItemsDB.RewardItemInfo>();
            
            // Stops unless all three cells of an entry exist. With RewardItemId at column 1 and 8
            // cells, entries start at 1 and 4, and index 7 ends the loop because cell 9 is
            // missing.
            for (int index = headers["RewardItemId"]; index + 2 < vars.Length; index += 3)
            {
                var itemId = vars[index];
                if (string.IsNullOrEmpty(itemId))
                {
                    continue;
                }
                rewardItems.Add(new ItemsDB.RewardItemInfo
                {
                    ItemId = itemId,
                    Count = CsvReader.csvValueToInt(vars[index + 1]),
                    Rarity = Utility.EnumFromString(vars[index + 2], ItemsDB.Rarity.Common),
                });
                
            }
            rewards[missionId] = rewardItems;
        }
        
        return true;
    }

    /// <returns>true if success</returns>
    private static bool LoadMinibossesInfo()
    {
        // Returns false only when the file cannot be read. Each miniboss keeps its first row, and
        // a miniboss whose summons are all dropped is still stored with an empty PacksToSpawn.
        MinibossesDB = new Dictionary<string, MinibossInfo>();
        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines(csvMinibossesFileName, out headers);
        if (lines == null)
        {
            return false;
        }

        //skip header and empty lines
        for (int i = 1, size = lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);

            var colIdx = headers["MinibossId"];
            if (vars.Length <= colIdx)
            {
                continue;
            }
            var minibossId = vars[colIdx];
            if (string.IsNullOrEmpty(minibossId))
            {
                continue;
            }
            if (MinibossesDB.ContainsKey(minibossId))
            {
                Debug.LogWarning("Duplicated MinibossId with id '" + minibossId + "' in file '" + csvMinibossesFileName
                                     + "' at line#" + i + " (skipped)!");
                continue;
            }
            var packs = new List<MinibossInfo.SummonPackInfo>();
            // Summons come in three cells starting at SummonConditionType: condition type, value,
            // pack name. A blank or unknown type, or a last summon short of its three cells,
            // drops only that summon.
            for (int index = headers["SummonConditionType"]; index + 2 < vars.Length; index += 3)
            {
                if (!string.IsNullOrEmpty(vars[index]))
                {
                    // Enum.IsDefined with a string compares against declared member names
                    // case-sensitively, so "health" is rejected here.
                    if (!Enum.IsDefined(typeof(MinibossInfo.SpawnConditionType), vars[index]))
                    {
                        Debug.LogError("Unknown spawn summon condition type '" + vars[index] 
                                           + "' for miniboss '" + minibossId 
                                           + "' in file '" + csvMinibossesFileName
                                           + "' at line#" + i + " (skipped)!");
                        continue;
                    }
                    packs.Add(new MinibossInfo.SummonPackInfo
                    {
                        ConditionType = Utility.EnumFromString(vars[index], MinibossInfo.SpawnConditionType.Health),
                        ConditionValue = CsvReader.csvValueToFloat(vars[index + 1]),
                        SpawnPackName = vars[index + 2]
                    });
                }
            }
            MinibossesDB.Add(minibossId, new MinibossInfo
            {
                MinibossId = minibossId,
                PacksToSpawn = packs
            });
        }
        return true;
    }

    /// <summary>
    /// Returns the mission's packs as pack id to members, reading its packs file once and then
    /// serving the cached dictionary. The cache key is the file name, so missions sharing a packs
    /// file share one dictionary object, and changes a caller makes to it are seen by all of them.
    /// Going through Instance creates and loads the singleton if needed.
    /// </summary>
    public static Dictionary<string, List<PackMember>> LoadPacksForMisssion(string missionId)
    {
        if (!Instance.missionsDB.ContainsKey(missionId))
        {
            Debug.LogError("Failed to load packs info for mission with Id '" + missionId + "'!");
            return null;
        }
        string csvPacksFileName = instance.missionsDB[missionId].PacksFileName;
        
        if (AllPacksCache.ContainsKey(csvPacksFileName))
        {
            return AllPacksCache[csvPacksFileName];
        }

        // Failed reads are not cached, so the next call tries the file again.
        string[,] vars = CsvReader.LoadFromResources(csvPacksFileName);
        if (vars == null)
        {
            Debug.LogError("Failed to read packs info from file '" + csvPacksFileName + "'!");
            return null;
        }

        //retrieve headers indexes
        Dictionary<string, int> headers = CsvReader.ReadHeaders(vars);
        if (headers == null)
        {
            Debug.LogError("Failed to read headers from file '" + csvPacksFileName + "'!");
            return null;
        }
        
        var packsInfo = new Dictionary<string, List<PackMember>>();

        // Rows are read from last to first and appended, so each pack's list holds its members in
        // reverse file order. A pack on rows 3 and 5 lists the row 5 member first.
        for (var i = vars.GetLength(1) - 1; i >= 1; --i)
        {
            string packId = vars[headers["packId"], i];
            if (packId == null)
            {
                continue;
            }

            var member = new PackMember
            {
                EnemyId = vars[headers["enemy"], i],
                Level = CsvReader.csvValueToInt(vars[headers["lvl"], i]),
                SkinName = vars[headers["skin"], i],
                SpawnersIds = vars[headers["spawners"], i].Split(new []{ ';' }),
                SpawnDelaySeconds = CsvReader.csvValueToFloat(vars[headers["time"], i]),
                MinibossId = vars[headers["MinibossId"], i],
            };
            
            // Both checks run before skipping, so a row with two problems logs both. Skipped
            // members are left out, but their pack still exists if other rows filled it.
            bool skipUnit = false;
            if (member.SpawnersIds == null || member.SpawnersIds.Length == 0)
            {
                Debug.LogWarning("No spawners assigned to unit '" + member.EnemyId + "' in pack '" + packId + "' (line #" + i + ")");
                skipUnit = true;
            }
            if (member.Level < 0)
            {
                Debug.LogWarning("Wrong level is assigned for unit '" + member.EnemyId + "' in pack '" + packId + "' (line #" + i + ")");
                skipUnit = true;
            }

            if (skipUnit)
            {
                member = null;
                continue;
            }

            if (!packsInfo.ContainsKey(packId))
            {
                packsInfo.Add(packId, new List<PackMember>());
            }
            packsInfo[packId].Add(member);
        }

        // Add is used here because reaching this line means the key was absent at the cache check
        // above.
        AllPacksCache.Add(csvPacksFileName, packsInfo);
        
        return packsInfo;
    }

    /// <summary>
    /// Reads the mission's waves file on every call without caching and returns the valid waves in
    /// file order within the requested window. Each wave's pack ids are looked up in packsInfo, so
    /// it must hold this mission's packs, as LoadPacksForMisssion returns them.
    /// </summary>
    public static List<WaveInfo> LoadWavesForMission(string missionId, int startWaveIndex, int wavesCount, Dictionary<string, List<PackMember>> packsInfo)
    {
        if (!instance.missionsDB.ContainsKey(missionId))
        {
            Debug.LogError("Failed to load packs info for mission with Id '" + missionId + "'!");
            return null;
        }
        string csvWavesFileName = instance.missionsDB[missionId].WavesFileName;

        string[,] vars = CsvReader.LoadFromResources(csvWavesFileName);
        if (vars == null)
        {
            Debug.LogError("Failed to read packs info from file '" + csvWavesFileName + "'!");
            return null;
        }

        //retrieve headers indexes
        Dictionary<string, int> headers = CsvReader.ReadHeaders(vars);
        if (headers == null)
        {
            Debug.LogError("Failed to read headers from file '" + csvWavesFileName + "'!");
            return null;
        }
        
        var waves = new List<WaveInfo>();
        // GetLength(1) counts the header row and the empty row SplitCsvGrid adds after the last
        // line, so this is the index of that last row; the spacer check below skips it.
        // Cells are addressed as vars[column, row].
        int wavesMaxCount = vars.GetLength(1) - 1;
        
        // Row 0 holds the headers, so wave index N lives at row N + 1; for example, startWaveIndex
        // 2 starts reading at row 3, and wavesCount 2 reads rows 3 and 4. A wavesCount of zero or
        // less leaves the window capped only by the number of data rows.
        for (int i = 1 + startWaveIndex, 
                 maxWave = wavesCount > 0 ? Mathf.Min(wavesMaxCount, startWaveIndex + wavesCount) : wavesMaxCount; i <= maxWave; ++i)
        {
            // Rows whose first column is empty are spacers. They still use up a slot of the
            // window, so wavesCount counts rows, not valid waves.
            if (vars[0, i] == null || vars[0, i].Length == 0)
            {
                continue;
            }
            var wave = new WaveInfo
            {
                MaxTime = CsvReader.csvValueToFloat(vars[headers["maxTime"], i], 0),
                MinEnemies = CsvReader.csvValueToInt(vars[headers["minUnits"], i], 0),
                PacksIds = vars[headers["packs"], i].Split(new []{ ';' }),
                Room = CsvReader.csvValueToInt(vars[headers["room"], i], 0) - 1, //start from 0
            };
            
            // Every check runs before skipping, so all problems of a wave are logged. Wave numbers
            // in these messages are row indexes, one above the wave index.
            bool skipWave = false;
            if (wave.MaxTime < 0)
            {
                Debug.LogWarning("Wrong 'maxTime' is assigned for wave #" + i);
                skipWave = true;
            }
            if (wave.MinEnemies < 0)
            {
                Debug.LogWarning("Wrong 'minEnemies' is assigned for wave #" + i);
                skipWave = true;
            }

            if (wave.PacksIds == null || wave.PacksIds.Length == 0)
            {
                Debug.LogWarning("No packs assigned for wave #" + i);
                skipWave = true;
            }
            if (wave.Room < 0)
            {
                Debug.LogWarning("Wrong room assigned for wave #" + i);
                skipWave = true;
            }
            foreach (var p in wave.PacksIds)
            {
                if (!packsInfo.ContainsKey(p))
                {
                    Debug.LogWarning("Pack '" + p + "' is included into 'packs' for wave #" + i + " can't be found in pack's file");
                    skipWave = true;
                }
            }

            if (skipWave)
            {
                continue;
            }

            waves.Add(wave);
        }
        
        return waves;
    }

    /// <summary>
    /// The first data row must also carry ResetTime and ResetDay, or the whole load fails. Rows too
    /// short to reach SurvivalPoints are skipped, and the list is sorted by points at the end.
    /// </summary>
    public bool LoadSurvivalRewards()
    {
        SurvivalRewards = new List<SurvivalRewardInfo>();
        
        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines(csvSurvivalRewardsFileName, out headers);
        if (lines == null || headers == null)
        {
            Debug.LogError("Failed to load survival rewards from file '" + csvSurvivalRewardsFileName + "'!");
            return false;
        }
        
        for (int i = 1, size= lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);
            // Only row 1 is read for the reset schedule; those columns on later rows are ignored.
            if (i == 1)
            {
                //get reset info from first line
                if (vars.Length <= headers["ResetTime"]
                    || vars.Length <= headers["ResetDay"])
                {
                    Debug.LogWarning("No time found for survival reset!");
                    return false;
                }

                SurvivalResetTime = Utility.ParseTime(vars[headers["ResetTime"]]);
                SurvivalResetDay = Utility.ParseDay(vars[headers["ResetDay"]]);
            }

            if (vars.Length <= headers["SurvivalPoints"])
            {
                continue;
            }

            var points = CsvReader.csvValueToInt(vars[headers["SurvivalPoints"]]);
            SurvivalRewards.Add(new SurvivalRewardInfo
            {
                SurvivalPoints = points,
                Reward = new ItemsDB.RewardItemInfo
                {
                    ItemId = vars[headers["RewardItemId"]],
                    Count = CsvReader.csvValueToInt(vars[headers["Count"]]),
                    Rarity = Utility.EnumFromString(vars[headers["Rarity"]], ItemsDB.Rarity.Common),
                }
            });
        }
        
        // List.Sort is not stable, so milestones with equal points may come out in any order.
        SurvivalRewards.Sort((a,b) => a.SurvivalPoints.CompareTo(b.SurvivalPoints));
        
        return true;
    }

    /// <summary>
    /// Maps each enemy id to its Class column, skipping rows that do not reach both columns.
    /// </summary>
    public bool LoadEnemies()
    {
        EnemyTypes = new Dictionary<string, EnemyType>();
        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines(csvEnemiesDBFileName, out headers);
        if (lines == null || headers == null)
        {
            Debug.LogError("Failed to load survival rewards from file '" + csvSurvivalRewardsFileName + "'!");
            return false;
        }
        
        for (int i = 1, size= lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);
            if (vars.Length <= headers["EnemyId"] || vars.Length <= headers["Class"])
            {
                continue;
            }
            EnemyTypes[vars[headers["EnemyId"]]] = Utility.EnumFromString(vars[headers["Class"]], EnemyType.regular);
        }

        return true;
    }
    #endregion

}
