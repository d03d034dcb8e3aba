using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dungeon settings, loaded from three CSV tables on first use:
/// "Maps/Dungeons/DungeonLevels" (one row per dungeon and level, levels counted from 0),
/// "Maps/Dungeons/DungeonRooms" (the room kinds each dungeon is built from) and
/// "Maps/Dungeons/DungeonRewards" (the rewards of a room per difficulty, in the layout of the
/// mission rewards). A dungeon is also a mission of MissionsDB under the same id, which gives its
/// enemy waves.
/// </summary>
public static class DungeonsDB
{
    private const string csvLevelsFileName = "Maps/Dungeons/DungeonLevels";
    private const string csvRoomsFileName = "Maps/Dungeons/DungeonRooms";
    private const string csvRewardsFileName = "Maps/Dungeons/DungeonRewards";

    public class LevelInfo
    {
        /// <summary>
        /// Gold to start the upgrade to the next level.
        /// </summary>
        public int UpgradeCost;

        /// <summary>
        /// Crystals to finish the upgrade at once; the price falls as the upgrade goes on.
        /// </summary>
        public int UpgradeCrystalsCost;

        /// <summary>
        /// Seconds the upgrade to the next level takes.
        /// </summary>
        public int UpgradeTime;

        /// <summary>
        /// Seconds a generated dungeon lasts before it collapses.
        /// </summary>
        public int TimeToCollapse;

        /// <summary>
        /// Crystals to reset the dungeon before it collapses.
        /// </summary>
        public int EarlyResetCost;

        public int StartBranchCost;
        public int StartFinalBranchCost;
        public int RecomendedCPBase;

        /// <summary>
        /// Mission the hero must have accomplished to upgrade to this level; empty for none.
        /// </summary>
        public string RequiredMissionId;

        /// <summary>
        /// Branches of a generated dungeon, the first (entrance) branch included.
        /// </summary>
        public int BranchesCount;

        public int RoomsInBranch;
    }

    public class RoomInfo
    {
        public string RoomId;
        public int Difficulty;
        public int RecomendedCPAdd;

        /// <summary>
        /// The room plays WavesCount waves of the dungeon's mission, starting at this one.
        /// </summary>
        public int StartWaveOffset;
        public int WavesCount;
    }

    public class DungeonInfo
    {
        public string DungeonId;

        /// <summary>
        /// Indexed by dungeon level.
        /// </summary>
        public List<LevelInfo> Levels = new List<LevelInfo>();

        public Dictionary<string, RoomInfo> Rooms = new Dictionary<string, RoomInfo>();

        /// <summary>
        /// Keyed by difficulty: the dungeon level plus the room's difficulty.
        /// </summary>
        public Dictionary<int, MissionsDB.MissionRewardsData> Rewards = new Dictionary<int, MissionsDB.MissionRewardsData>();
    }

    private static Dictionary<string, DungeonInfo> dungeons;

    /// <summary>
    /// Null, with an error, for an unknown dungeon.
    /// </summary>
    public static DungeonInfo GetDungeonInfo(string dungeonId)
    {
        if (dungeons == null)
        {
            Reload();
        }

        DungeonInfo result;
        if (dungeonId == null || !dungeons.TryGetValue(dungeonId, out result))
        {
            Debug.LogError("Dungeon '" + dungeonId + "' not found!");
            return null;
        }
        return result;
    }

    /// <summary>
    /// Reads all three tables again. A dungeon needs at least one level and one room; rows of
    /// unknown dungeons are skipped.
    /// </summary>
    public static bool Reload()
    {
        dungeons = new Dictionary<string, DungeonInfo>();
        bool result = loadLevels() && loadRooms() && loadRewards();

        var incomplete = new List<string>();
        foreach (var dungeon in dungeons.Values)
        {
            if (dungeon.Levels.Count == 0 || dungeon.Rooms.Count == 0)
            {
                Debug.LogError("Dungeon '" + dungeon.DungeonId + "' has no levels or no rooms! (skipped)");
                incomplete.Add(dungeon.DungeonId);
            }
        }
        foreach (var dungeonId in incomplete)
        {
            dungeons.Remove(dungeonId);
        }
        return result;
    }

    private static string[] loadLines(string fileName, out Dictionary<string, int> headers)
    {
        var lines = CsvReader.LoadLines(fileName, out headers);
        if (lines == null || headers == null)
        {
            Debug.LogError("Failed to load dungeons settings from file '" + fileName + "'!");
            return null;
        }
        return lines;
    }

    /// <summary>
    /// The row's dungeon id, or null for a short or blank row.
    /// </summary>
    private static string readDungeonId(string[] vars, Dictionary<string, int> headers)
    {
        var colIdx = headers["DungeonId"];
        return vars.Length > colIdx && !string.IsNullOrEmpty(vars[colIdx]) ? vars[colIdx] : null;
    }

    /// <summary>
    /// The dungeon the row belongs to, or null for a blank row or an id the levels table lacks
    /// (logged).
    /// </summary>
    private static DungeonInfo readKnownDungeon(string[] vars, Dictionary<string, int> headers, string fileName, int line)
    {
        var dungeonId = readDungeonId(vars, headers);
        DungeonInfo dungeon = null;
        if (dungeonId != null && !dungeons.TryGetValue(dungeonId, out dungeon))
        {
            Debug.LogWarning("Unknown dungeon id ('" + dungeonId + "') in file '" + fileName + "' at line#" + line + " (skipped)!");
        }
        return dungeon;
    }

    /// <summary>
    /// Rows must come in level order, level 0 first, each dungeon's levels without gaps.
    /// </summary>
    private static bool loadLevels()
    {
        Dictionary<string, int> headers;
        var lines = loadLines(csvLevelsFileName, out headers);
        if (lines == null)
        {
            return false;
        }

        for (int i = 1, size = lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);
            var dungeonId = readDungeonId(vars, headers);
            if (dungeonId == null)
            {
                continue;
            }

            DungeonInfo dungeon;
            if (!dungeons.TryGetValue(dungeonId, out dungeon))
            {
                dungeon = new DungeonInfo { DungeonId = dungeonId };
                dungeons.Add(dungeonId, dungeon);
            }

            var level = CsvReader.csvValueToInt(vars[headers["Level"]], -1);
            if (level != dungeon.Levels.Count)
            {
                Debug.LogWarning("Wrong level " + level + " of dungeon '" + dungeonId + "' in file '" + csvLevelsFileName + "' at line#" + i + ", expected " + dungeon.Levels.Count + " (skipped)!");
                continue;
            }

            dungeon.Levels.Add(new LevelInfo
            {
                UpgradeCost = CsvReader.csvValueToInt(vars[headers["UpgradeCost"]]),
                UpgradeCrystalsCost = CsvReader.csvValueToInt(vars[headers["UpgradeCrystalsCost"]]),
                UpgradeTime = CsvReader.csvValueToInt(vars[headers["UpgradeTime"]]),
                TimeToCollapse = CsvReader.csvValueToInt(vars[headers["TimeToCollapse"]]),
                EarlyResetCost = CsvReader.csvValueToInt(vars[headers["EarlyResetCost"]]),
                StartBranchCost = CsvReader.csvValueToInt(vars[headers["StartBranchCost"]]),
                StartFinalBranchCost = CsvReader.csvValueToInt(vars[headers["StartFinalBranchCost"]]),
                RecomendedCPBase = CsvReader.csvValueToInt(vars[headers["RecomendedCPBase"]]),
                RequiredMissionId = vars[headers["RequiredMissionId"]],
                BranchesCount = CsvReader.csvValueToInt(vars[headers["BranchesCount"]], 1),
                RoomsInBranch = CsvReader.csvValueToInt(vars[headers["RoomsInBranch"]], 1),
            });
        }
        return true;
    }

    private static bool loadRooms()
    {
        Dictionary<string, int> headers;
        var lines = loadLines(csvRoomsFileName, out headers);
        if (lines == null)
        {
            return false;
        }

        for (int i = 1, size = lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);
            var dungeon = readKnownDungeon(vars, headers, csvRoomsFileName, i);
            if (dungeon == null)
            {
                continue;
            }

            var roomId = vars[headers["RoomId"]];
            if (string.IsNullOrEmpty(roomId) || dungeon.Rooms.ContainsKey(roomId))
            {
                Debug.LogWarning("Empty or duplicated room id ('" + roomId + "') in file '" + csvRoomsFileName + "' at line#" + i + " (skipped)!");
                continue;
            }

            dungeon.Rooms.Add(roomId, new RoomInfo
            {
                RoomId = roomId,
                Difficulty = CsvReader.csvValueToInt(vars[headers["Difficulty"]]),
                RecomendedCPAdd = CsvReader.csvValueToInt(vars[headers["RecomendedCPAdd"]]),
                StartWaveOffset = CsvReader.csvValueToInt(vars[headers["StartWaveOffset"]]),
                WavesCount = CsvReader.csvValueToInt(vars[headers["WavesCount"]], 1),
            });
        }
        return true;
    }

    /// <summary>
    /// Drop items come in groups of five cells starting at ItemId: id, min, max, weight, rarity,
    /// as in the mission rewards.
    /// </summary>
    private static bool loadRewards()
    {
        Dictionary<string, int> headers;
        var lines = loadLines(csvRewardsFileName, out headers);
        if (lines == null)
        {
            return false;
        }

        for (int i = 1, size = lines.Length; i < size; ++i)
        {
            var vars = CsvReader.SplitCsvLine(lines[i]);
            var dungeon = readKnownDungeon(vars, headers, csvRewardsFileName, i);
            if (dungeon == null)
            {
                continue;
            }

            var difficulty = CsvReader.csvValueToInt(vars[headers["Difficulty"]], -1);
            if (difficulty < 0 || dungeon.Rewards.ContainsKey(difficulty))
            {
                Debug.LogWarning("Wrong or duplicated difficulty of dungeon '" + dungeon.DungeonId + "' in file '" + csvRewardsFileName + "' at line#" + i + " (skipped)!");
                continue;
            }

            var dropItemInfos = new List<MissionsDB.MissionRewardsData.DropItemInfo>();
            for (int index = headers["ItemId"]; index + 4 < vars.Length; index += 5)
            {
                var itemId = vars[index];
                if (string.IsNullOrEmpty(itemId))
                {
                    continue;
                }
                dropItemInfos.Add(new MissionsDB.MissionRewardsData.DropItemInfo(itemId
                    , CsvReader.csvValueToFloat(vars[index + 1])
                    , CsvReader.csvValueToFloat(vars[index + 2])
                    , CsvReader.csvValueToFloat(vars[index + 3])
                    , Utility.EnumFromString(vars[index + 4], ItemsDB.Rarity.Common)));
            }

            var minItems = CsvReader.csvValueToInt(vars[headers["MinItems"]]);
            var maxItems = CsvReader.csvValueToInt(vars[headers["MaxItems"]]);
            if (minItems > maxItems || maxItems > 0 && dropItemInfos.Count == 0)
            {
                Debug.LogWarning("Wrong min or max items values in file '" + csvRewardsFileName + "' at line#" + i + " (skipped)!");
                continue;
            }

            dungeon.Rewards.Add(difficulty, new MissionsDB.MissionRewardsData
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
}
