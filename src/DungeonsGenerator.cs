using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lays out a new set of rooms for a dungeon at its current level. The entrance branch runs up
/// from cell (0, 0); its last room is the hub checkpoint, and every other branch leaves the hub in
/// a straight line to the left, right or up, so at most four branches fit. Each branch ends in a
/// checkpoint; the last branch laid out ends in the dungeon's last room, the hardest kind of room.
/// The rooms of the hub's branches have the hub as parent checkpoint, and the entrance branch
/// comes first in the room list.
/// </summary>
public class DungeonsGenerator
{
    private const int MaxBranches = 4;

    private static DungeonsGenerator instance;

    public static DungeonsGenerator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DungeonsGenerator();
            }
            return instance;
        }
    }

    /// <summary>
    /// Gives the dungeon its new rooms; false, leaving it as it was, when its settings can't make
    /// any.
    /// </summary>
    public bool Generate(DungeonInstance dungeon)
    {
        var dungeonInfo = dungeon.DungeonInfo;
        if (dungeonInfo == null || dungeon.Level < 0 || dungeon.Level >= dungeonInfo.Levels.Count || dungeonInfo.Rooms.Count == 0)
        {
            Debug.LogError("Can't generate dungeon: no settings for its level or no rooms!");
            return false;
        }

        var levelInfo = dungeonInfo.Levels[dungeon.Level];
        int roomsInBranch = Mathf.Max(1, levelInfo.RoomsInBranch);
        int branchesCount = Mathf.Clamp(levelInfo.BranchesCount, 1, MaxBranches);
        if (branchesCount != levelInfo.BranchesCount)
        {
            Debug.LogWarning("Dungeon '" + dungeonInfo.DungeonId + "' can have 1 to " + MaxBranches + " branches, not " + levelInfo.BranchesCount + "!");
        }

        var roomKinds = dungeonInfo.Rooms.Values.ToList();
        var hardestRoom = roomKinds.OrderByDescending(room => room.Difficulty).First();

        var rooms = new List<DungeonInstance.Room>();

        // The entrance branch, ending in the hub.
        var hub = AddBranch(rooms, 0, new DungeonInstance.CellCoord(0, 0), DungeonInstance.Direction.Up, roomsInBranch, null, roomKinds);

        var exits = new List<DungeonInstance.Direction> { DungeonInstance.Direction.Left, DungeonInstance.Direction.Right, DungeonInstance.Direction.Up };
        Utility.Shuffle(exits);

        DungeonInstance.Room lastCheckpoint = hub;
        for (int branchIdx = 1; branchIdx < branchesCount; branchIdx++)
        {
            var dir = exits[branchIdx - 1];
            var firstRoomCell = hub.Coords.Move(dir);
            lastCheckpoint = AddBranch(rooms, branchIdx, firstRoomCell, dir, roomsInBranch, hub, roomKinds);
            hub.NextRooms.Add(dir, rooms.First(room => room.BranchIdx == branchIdx && room.RoomIdx == 0));
        }

        lastCheckpoint.IsLastRoom = true;
        lastCheckpoint.RoomInfo = hardestRoom;

        dungeon.HACK_SetRooms(rooms);
        return true;
    }

    /// <summary>
    /// Adds a straight branch of rooms of random kinds, each linked to the next, and returns its
    /// last room, the checkpoint.
    /// </summary>
    private static DungeonInstance.Room AddBranch(List<DungeonInstance.Room> rooms, int branchIdx, DungeonInstance.CellCoord firstCell, DungeonInstance.Direction dir, int roomsCount, DungeonInstance.Room parentCheckpoint, List<DungeonsDB.RoomInfo> roomKinds)
    {
        DungeonInstance.Room previous = null;
        var cell = firstCell;
        for (int roomIdx = 0; roomIdx < roomsCount; roomIdx++)
        {
            var room = new DungeonInstance.Room
            {
                Coords = cell,
                RoomInfo = roomKinds[Random.Range(0, roomKinds.Count)],
                IsCheckpoint = roomIdx == roomsCount - 1,
                BranchIdx = branchIdx,
                RoomIdx = roomIdx,
                ParentCheckpoint = parentCheckpoint,
                NextRooms = new Dictionary<DungeonInstance.Direction, DungeonInstance.Room>(),
            };
            if (previous != null)
            {
                previous.NextRooms.Add(dir, room);
            }
            rooms.Add(room);
            previous = room;
            cell = cell.Move(dir);
        }
        return previous;
    }
}
